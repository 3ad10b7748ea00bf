/// <summary>
/// Announcer clips: countdown, go, win lines and finishing places second to sixth.
/// </summary>
public enum eVoices
{
	Three,
	Two,
	One,
	Go,
	Congratulations,
	You_Win,
	Second,
	Third,
	Fourth,
	Fifth,
	Sixth
}

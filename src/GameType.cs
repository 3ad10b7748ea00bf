/// <summary>
/// Quick race or career; a career loads its event's map.
/// </summary>
public enum GameType
{
	QUickRace,
	Career
}

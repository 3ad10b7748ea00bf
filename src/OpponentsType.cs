/// <summary>
/// How opponents are chosen: Random, the default in GameSettings, or Same.
/// </summary>
public enum OpponentsType
{
	Random,
	Same
}

/// <summary>
/// Race phases; several modes and the input act only while Racing.
/// </summary>
public enum GameState
{
	Starting,
	Racing,
	Ending,
	Ended,
	Paused,
	ItemShopping
}

/// <summary>
/// The game modes. Race, ABRace and Knockout are the ones where drivers travel along a spline.
/// </summary>
public enum GameMode
{
	Race,
	Knockout,
	ABRace,
	Jam,
	Collector,
	Freeride
}

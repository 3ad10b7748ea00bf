/// <summary>
/// The player's quality level, which SetupQuality maps onto the render settings.
/// </summary>
public enum QualityGame
{
	Low,
	Normal,
	High
}

/// <summary>
/// Sandstorm levels; only Low quality turns it off, the others use Simple.
/// </summary>
public enum QualitySandstorm
{
	QS_None,
	QS_Simple
}

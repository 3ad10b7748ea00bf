/// <summary>
/// Post effect levels; Normal quality picks WithoutFlare, High picks Full.
/// </summary>
public enum QualityPosteffect
{
	QP_None,
	QP_WithoutFlare,
	QP_Full
}

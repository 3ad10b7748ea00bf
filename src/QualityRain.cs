/// <summary>
/// Rain levels: Low turns rain off, Normal simple, High complex.
/// </summary>
public enum QualityRain
{
	QR_None,
	QR_Simple,
	QR_Complex
}

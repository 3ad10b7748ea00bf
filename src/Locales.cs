/// <summary>
/// Languages offered, named by their two-letter codes: English and Hungarian.
/// </summary>
public enum Locales
{
	en,
	hu
}

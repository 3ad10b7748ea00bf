/// <summary>
/// Shader levels; Low quality picks Simple, every other level Complex.
/// </summary>
public enum QualityShader
{
	Simple,
	Complex
}

/// <summary>
/// Terrain mesh detail; SetupQuality picks Half for Low, else Default.
/// </summary>
public enum TerrainMeshResolution
{
	Default,
	Half,
	Quarter
}

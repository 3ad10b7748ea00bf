/// <summary>
/// States of the in-app purchase manager, from starting to ready or failed.
/// </summary>
public enum InAppManagerState
{
	None,
	Starting,
	Ready_W_SKU,
	Ready_WO_SKU,
	Fail
}

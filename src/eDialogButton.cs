/// <summary>
/// Dialog button layouts: a single Ok, or Cancel with Ok.
/// </summary>
public enum eDialogButton
{
	Ok,
	Cancel_Ok
}

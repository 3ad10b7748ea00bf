/// <summary>
/// Kind of driver reported by getType: player, computer, or the default Unknown.
/// </summary>
public enum DriverType
{
	Unknown,
	Player,
	Computer
}

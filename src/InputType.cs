/// <summary>
/// Control schemes; TouchAutoGas turns non-negative throttle input into full gas.
/// </summary>
public enum InputType
{
	TouchAutoGas,
	Touch,
	Tilt
}

/*
 * A paint option: paint and thumbnail resource paths and unlock price.
 */
using System;

[Serializable]
public class VehiclePaintInfo
{
	public string Paint;
	public string Thumb;
	public int UnlockPrice;
}

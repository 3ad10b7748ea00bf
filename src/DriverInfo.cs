/*
 * Serializable record holding only a driver's name.
 */
using System;

[Serializable]
public class DriverInfo
{
	public string Name;
}

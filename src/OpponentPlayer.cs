/*
 * A serialized opponent entry with a Car string and AI difficulty; GetCar returns Car.
 */
using System;

[Serializable]
public class OpponentPlayer
{
	public string Car;
	public float AIDifficulty;

	public string GetCar()
	{
		return Car;
	}
}

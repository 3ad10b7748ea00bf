/*
 * Knocks out a driver finishing a lap with no racer behind it in laps, if others still race. Ends
 * once the player is out, one racer remains or the player exceeds the lap count, then scores
 * everyone by race position.
 */
using UnityEngine;

public class GameModeKnockout : GameModeCircuitRace
{
	protected override void OnLap(Driver driver)
	{
		int racing = 0;
		bool last = true;
		foreach (Driver other in GameLogic.Instance.vehicles)
		{
			if (other.isRacing)
			{
				racing++;
				if (other != driver && other.currentLap <= driver.currentLap)
				{
					last = false;
				}
			}
		}
		driver.currentLap++;
		if (last && racing > 1)
		{
			driver.KnockedOut = true;
			driver.isRacing = false;
			// With four cars the first one out scores 1 and the second 2.
			driver.Score = GameLogic.Instance.vehicles.Count + 1 - racing;
			racing--;
		}
		else if (driver.currentLap <= GameSettings.Instance.laps)
		{
			ShowLap(driver);
		}

		Driver player = GameLogic.Instance.PlayerVehicle;
		if (player.KnockedOut || racing == 1 || player.currentLap > GameSettings.Instance.laps)
		{
			UpdatePositions();
			foreach (Driver other in GameLogic.Instance.vehicles)
			{
				other.Score = GameLogic.Instance.vehicles.Count + 1 - other.RacePosition;
			}
			GameLogic.Instance.GameOver();
		}
	}

	protected override float Progress(Driver driver)
	{
		return driver.KnockedOut ? driver.Score - 1000 : base.Progress(driver);
	}
}

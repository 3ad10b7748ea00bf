/*
 * Checkpoint-driven lap race. Every checkpoint's handler routes hits to OnCheckpoint, which
 * accepts only the next checkpoint in order, counts laps at LapIndex and aims the driver at the
 * previous, current and next checkpoints. Passing the set number of laps stops the driver and
 * records its finish order, and the game ends when that driver is the player. Finished drivers
 * rank by finish order ahead of those still driving.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameModeCircuitRace : GameModeBase
{
	public List<CheckPoint> Checkpoints;

	void Start()
	{
		foreach (CheckPoint checkpoint in Checkpoints)
		{
			checkpoint.checkpointHandler += OnCheckpoint;
		}
	}

	protected override void Begin()
	{
		catchUp.trackLength = GameLogic.Instance.trackLength;
		foreach (Driver driver in GameLogic.Instance.vehicles)
		{
			driver.LastCheckpointIndex = -1;
			driver.KnockedOut = false;
			SetTargets(driver);
		}
	}

	protected virtual int LapIndex
	{
		get { return 0; }
	}

	protected virtual Transform CheckpointAt(int index)
	{
		// Indices wrap: -1 gives the last checkpoint and Count gives the first.
		return Checkpoints[(index + Checkpoints.Count) % Checkpoints.Count].transform;
	}

	void SetTargets(Driver driver)
	{
		// Right after Begin, LastCheckpointIndex is -1, so the targets are the last, first and
		// second checkpoints.
		int next = driver.LastCheckpointIndex + 1;
		driver.prevTarget = CheckpointAt(next - 1);
		driver.Target = CheckpointAt(next);
		driver.nextTarget = CheckpointAt(next + 1);
	}

	void OnCheckpoint(CheckPoint checkpoint, Driver driver)
	{
		if (!driver.isRacing)
		{
			return;
		}
		int index = Checkpoints.IndexOf(checkpoint);
		// Out-of-order hits are ignored, and the player also sees a warning. After checkpoint 7 of
		// 8, only index 0 is accepted.
		if (index != (driver.LastCheckpointIndex + 1) % Checkpoints.Count)
		{
			if (driver == GameLogic.Instance.PlayerVehicle)
			{
				GameLogic.Instance.StartCoroutine(GameLogic.Instance.WrongcheckpointShow());
			}
			return;
		}
		driver.LastCheckpointIndex = index;
		// The first accepted crossing starts lap 1 rather than completing one.
		if (driver.currentLap == 0)
		{
			driver.currentLap = 1;
		}
		else if (index == LapIndex)
		{
			OnLap(driver);
		}
		if (driver.isRacing)
		{
			SetTargets(driver);
		}
	}

	protected virtual void OnLap(Driver driver)
	{
		driver.currentLap++;
		// With 3 laps set, the driver finishes when currentLap becomes 4.
		if (driver.currentLap > GameSettings.Instance.laps)
		{
			driver.isRacing = false;
			GameLogic.Instance.finished.Add(driver);
			UpdatePositions();
			if (driver == GameLogic.Instance.PlayerVehicle)
			{
				GameLogic.Instance.GameOver();
			}
		}
		else
		{
			ShowLap(driver);
		}
	}

	protected void ShowLap(Driver driver)
	{
		if (driver == GameLogic.Instance.PlayerVehicle)
		{
			string text = driver.currentLap == GameSettings.Instance.laps ? "Final lap" : "Lap " + driver.currentLap + "/" + GameSettings.Instance.laps;
			GameLogic.Instance.StartCoroutine(GameLogic.Instance.IngameTextShow(text));
		}
	}

	protected override float Progress(Driver driver)
	{
		int place = GameLogic.Instance.finished.IndexOf(driver);
		// Finished drivers score 1000 minus their finish place (1000, 999, ...), ranking above
		// racers whose DistanceTraveled is lower.
		return place < 0 ? driver.DistanceTraveled : 1000 - place;
	}
}

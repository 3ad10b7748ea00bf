/*
 * Drives free ride laps: on Starting every driver is reset to just before checkpoint 0, and while
 * racing a driver within 10 units of its target, measured flat, moves on to the next checkpoint,
 * wrapping around.
 */
using UnityEngine;

public class GameModeFreeRide : MonoBehaviour
{
	public Transform[] Checkpoints;

	public void OnGameStateChanged(GameState state)
	{
		if (state == GameState.Starting)
		{
			foreach (Driver driver in GameLogic.Instance.vehicles)
			{
				driver.LastCheckpointIndex = -1;
				SetTargets(driver);
			}
		}
	}

	void SetTargets(Driver driver)
	{
		int next = driver.LastCheckpointIndex + 1;
		// Adding Checkpoints.Length keeps the modulo non-negative: at the start next is 0, so
		// prevTarget is the last checkpoint.
		driver.prevTarget = Checkpoints[(next + Checkpoints.Length - 1) % Checkpoints.Length];
		driver.Target = Checkpoints[next % Checkpoints.Length];
		driver.nextTarget = Checkpoints[(next + 1) % Checkpoints.Length];
	}

	void Update()
	{
		if (GameLogic.Instance.GameState != GameState.Racing)
		{
			return;
		}
		foreach (Driver driver in GameLogic.Instance.vehicles)
		{
			Vector3 toTarget = driver.Target.position - driver.transform.position;
			toTarget.y = 0;
			if (toTarget.magnitude < 10.0f)
			{
				driver.LastCheckpointIndex = (driver.LastCheckpointIndex + 1) % Checkpoints.Length;
				SetTargets(driver);
			}
		}
	}
}

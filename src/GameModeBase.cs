/*
 * Shared ranking and scoring for game modes. On Starting it adds CatchUp once, gathers the AIs,
 * clears pickup times, calls the subclass's Begin and ranks the drivers. While starting or racing
 * it re-ranks every frame, and during racing it also refreshes catch-up. Ranking sorts by
 * Progress, highest first, then publishes 1-based RacePosition values and the sorted list to
 * GameLogic.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class GameModeBase : MonoBehaviour
{
	protected CatchUp catchUp;
	List<KeyValuePair<Driver, float>> positions = new List<KeyValuePair<Driver, float>>();

	public void OnGameStateChanged(GameState state)
	{
		if (state == GameState.Starting)
		{
			if (catchUp == null)
			{
				catchUp = gameObject.AddComponent<CatchUp>();
			}
			catchUp.GatherAIs();
			foreach (Driver driver in GameLogic.Instance.vehicles)
			{
				driver.lastPickupTime = 0;
			}
			Begin();
			UpdatePositions();
		}
	}

	protected abstract void Begin();

	protected virtual float Progress(Driver driver)
	{
		return driver.Score;
	}

	protected void UpdatePositions()
	{
		positions.Clear();
		foreach (Driver driver in GameLogic.Instance.vehicles)
		{
			positions.Add(new KeyValuePair<Driver, float>(driver, Progress(driver)));
		}
		positions.Sort(delegate(KeyValuePair<Driver, float> first, KeyValuePair<Driver, float> next)
		{
			// Ties on progress go to the smaller lastPickupTime, so a driver who reached the score
			// earlier ranks higher.
			return first.Value == next.Value ? first.Key.lastPickupTime.CompareTo(next.Key.lastPickupTime) : next.Value.CompareTo(first.Value);
		});
		for (int i = 0; i < positions.Count; i++)
		{
			positions[i].Key.RacePosition = i + 1;
		}
		// GameLogic holds this same list instance, which is cleared and refilled on every call.
		GameLogic.Instance.Positions = positions;
	}

	/// <summary>
	/// Stamps the pickup time for tie-breaks and re-ranks. Reaching the target score ends the game.
	/// </summary>
	protected void AddScore(Driver driver, int score, int target)
	{
		driver.Score += score;
		driver.lastPickupTime = driver.time;
		UpdatePositions();
		if (driver.Score >= target)
		{
			GameLogic.Instance.GameOver();
		}
	}

	/// <summary>
	/// Picks a random index in 0..count-1 that is not in used. At least one such index must exist.
	/// </summary>
	protected static int FreeIndex(int count, List<int> used)
	{
		List<int> free = new List<int>();
		for (int i = 0; i < count; i++)
		{
			if (!used.Contains(i))
			{
				free.Add(i);
			}
		}
		return free[Random.Range(0, free.Count)];
	}

	protected virtual void Update()
	{
		GameState state = GameLogic.Instance.GameState;
		if (state == GameState.Racing)
		{
			// catchUp is created only on Starting, so Racing must follow a Starting state.
			catchUp.Refresh();
		}
		if (state == GameState.Starting || state == GameState.Racing)
		{
			UpdatePositions();
		}
	}
}

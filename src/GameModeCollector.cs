/*
 * Runs the collecting mode: collectibles sit on checkpoint positions, and one picked up while
 * racing moves to another position and scores itemScore for its driver toward itemAmmount. Begin
 * hooks the collectibles once, gives each a checkpoint slot and aims every driver at its nearest
 * one. Update then re-aims only the player each frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameModeCollector : GameModeBase
{
	public Vector3[] Checkpoints;
	public int itemAmmount;
	public int itemScore;

	public List<Collectible> Collectibles = new List<Collectible>();
	/// <summary>
	/// slots[i] is the Checkpoints index where Collectibles[i] sits, so both lists share indexes.
	/// </summary>
	List<int> slots = new List<int>();

	protected override void Begin()
	{
		catchUp.TargetScore = itemAmmount;
		if (Collectibles.Count == 0)
		{
			Collectibles.AddRange(FindObjectsOfType<Collectible>());
			foreach (Collectible item in Collectibles)
			{
				item.CollectibleHandler += OnCollect;
			}
		}
		slots.Clear();
		for (int i = 0; i < Collectibles.Count; i++)
		{
			// Each new slot is chosen with the earlier slots passed in.
			slots.Add(FreeIndex(Checkpoints.Length, slots));
			Place(i);
		}
		foreach (Driver driver in GameLogic.Instance.vehicles)
		{
			driver.prevTarget = null;
			driver.Target = Nearest(driver);
			driver.nextTarget = null;
		}
	}

	void Place(int index)
	{
		Collectibles[index].transform.position = Checkpoints[slots[index]];
		Collectibles[index].Refresh();
	}

	void OnCollect(Collectible item, Driver driver)
	{
		if (GameLogic.Instance.GameState != GameState.Racing)
		{
			return;
		}
		int index = Collectibles.IndexOf(item);
		slots[index] = FreeIndex(Checkpoints.Length, slots);
		Place(index);
		AddScore(driver, itemScore, itemAmmount);
	}

	Transform Nearest(Driver driver)
	{
		Transform nearest = null;
		float best = float.MaxValue;
		foreach (Collectible item in Collectibles)
		{
			float distance = (item.transform.position - driver.transform.position).sqrMagnitude;
			if (distance < best)
			{
				best = distance;
				nearest = item.transform;
			}
		}
		return nearest;
	}

	protected override void Update()
	{
		base.Update();
		Driver player = GameLogic.Instance.PlayerVehicle;
		Transform nearest = Nearest(player);
		if (player.Target != nearest)
		{
			player.Target = nearest;
		}
	}
}

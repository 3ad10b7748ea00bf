/*
 * Runs the gate mode: one CheckPoint gate hops among checkpoint transforms, and each driver
 * passing it moves it and scores gateScore toward gateAmmount, doubled for the player in a career
 * with JamLuckyGates. Every driver aims at the gate transform itself, so their targets follow it
 * as it moves.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameModeJam : GameModeBase
{
	public Transform[] Checkpoints;
	public int gateAmmount;
	public int gateScore;

	CheckPoint gate;
	int gateIndex = -1;

	protected override void Begin()
	{
		catchUp.TargetScore = gateAmmount;
		if (gate == null)
		{
			gate = (CheckPoint)FindObjectOfType(typeof(CheckPoint));
			gate.checkpointHandler += OnGate;
		}
		MoveGate();
		foreach (Driver driver in GameLogic.Instance.vehicles)
		{
			driver.prevTarget = null;
			driver.Target = gate.transform;
			driver.nextTarget = null;
		}
	}

	void MoveGate()
	{
		// Passing only the current index to FreeIndex lets the gate leave its spot; on the first
		// call that index is -1.
		gateIndex = FreeIndex(Checkpoints.Length, new List<int> { gateIndex });
		gate.transform.position = Checkpoints[gateIndex].position;
		gate.transform.rotation = Checkpoints[gateIndex].rotation;
	}

	void OnGate(CheckPoint checkpoint, Driver driver)
	{
		bool lucky = driver == GameLogic.Instance.PlayerVehicle
			&& GameSettings.Instance.GameType == GameType.Career
			&& (GameSettings.Instance.UsedGameItems & GameItems.JamLuckyGates) == GameItems.JamLuckyGates;
		MoveGate();
		AddScore(driver, lucky ? 2 * gateScore : gateScore, gateAmmount);
	}

	protected override void Update()
	{
		base.Update();
		// the gate has moved away from whoever hit it, so it counts again for them
		foreach (Driver driver in GameLogic.Instance.vehicles)
		{
			driver.lastGate = null;
		}
	}
}

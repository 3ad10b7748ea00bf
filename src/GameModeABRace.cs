/*
 * Point-to-point circuit race: checkpoint lookups do not wrap, and the last checkpoint completes
 * the lap.
 */
using UnityEngine;

public class GameModeABRace : GameModeCircuitRace
{
	protected override int LapIndex
	{
		get { return Checkpoints.Count - 1; }
	}

	protected override Transform CheckpointAt(int index)
	{
		return index >= 0 && index < Checkpoints.Count ? Checkpoints[index].transform : null;
	}
}

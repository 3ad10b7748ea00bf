/*
 * Raises or lowers each AI driver's skill level by how far the player leads or trails it.
 * GatherAIs must run first, because Refresh only walks the list it fills.
 */
using UnityEngine;
using System.Collections.Generic;

public class CatchUp : MonoBehaviour
{
	public int TargetScore;
	public float trackLength = 0.0f;
	float catchupFactor = 12.0f;
	
	List<DriverAI> AIs = new List<DriverAI>();
	
	void Awake()
	{
	}
	
	private void Start()
	{
		catchupFactor = GameLogic.Instance.GetCatchupFactor();
	}
	
	public void GatherAIs()
	{
		AIs.Clear();
		for (int i = 0; i < GameLogic.Instance.vehicles.Count; i++)
		{
			if (GameLogic.Instance.vehicles[i] != GameLogic.Instance.PlayerVehicle)
			{
				// The as-cast stores null for any vehicle that is not a DriverAI.
				AIs.Add(GameLogic.Instance.vehicles[i] as DriverAI);
			}
		}
	}
	
	public void Refresh()
	{
		if (AIs.Count == 0)
		{
			return;
		}
		
		float p_val = GameLogic.Instance.PlayerVehicle.Score;
		float target = TargetScore;
		// A nonzero trackLength switches from comparing scores to comparing distance traveled,
		// measured against the lap count.
		if (trackLength != 0)
		{
			p_val = GameLogic.Instance.PlayerVehicle.DistanceTraveled - 0.1f;
			target = GameSettings.Instance.laps;
		}
		
		for (int i = 0; i < AIs.Count; i++)
		{
			float a_level = AIs[i].baseLevel;
            
            float a_val = AIs[i].Score;
            if (trackLength != 0)
            {
                a_val = AIs[i].DistanceTraveled;
            }
						
			// For example, a player score of 30 against an AI's 20, with factor 12 and target 100,
			// gives 1.2, so a base level of 2 becomes 3.2.
			float p = ((p_val - a_val) * catchupFactor) / target;
			a_level = Mathf.Clamp(p + AIs[i].baseLevel, 0f, 6f);

			
			AIs[i].SetLevel(a_level);
		}
	}
}

/*
 * A track gate that reports a driver's first entry through a handler event, and can tint and
 * toggle its particles.
 */
using UnityEngine;

public delegate void CheckpointHitHandler(CheckPoint gate, Driver vehicle);

public class CheckPoint : Gate 
{
	public bool isFinishLine;
	public Color color;
    public event CheckpointHitHandler checkpointHandler;
	
	void Start()
	{
		if (isFinishLine)
		{
			for (int i = 0; i < particles.Length; i++)
			{
				particles[i].startColor = color;
			}
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		if (GameLogic.Instance.GameState != GameState.Racing) return;
		
		// The collider's name must parse as the driver's index in the vehicle list, or int.Parse
		// throws.
		Driver vehicle = GameLogic.Instance.vehicles[int.Parse(other.name)];
		
		// Entering the same gate twice in a row only logs, so the handler fires once per pass.
		if (transform != vehicle.lastGate)
		{
            if (checkpointHandler != null)
            {
                checkpointHandler(this, vehicle);
            }
			vehicle.lastGate = transform;
			LastDriver = vehicle;
		}
		else
		{
			Debug.Log(LastDriver.name + " hit the gate again");
		}
		
		LastDriver = vehicle;
	}
	
	public void ParticlesEnabled(bool state)
	{
		for (int i = 0; i < particles.Length; i++)
		{
			particles[i].emissionRate = state ? 10 : 0 ;
		}
	}
}

/*
 * Holds a single engine torque factor, defaulting to 1.0.
 */
using UnityEngine;

public class Powertrain : MonoBehaviour
{
	public float EngineTorqueMod = 1.0f;
}

/*
 * Moves a car each physics step without gravity. Throttle, steering and handbrake set a target
 * speed. The current speed eases toward that target, and the car yaws by an amount that grows with
 * speed. Its height is snapped to the terrain plus GroundOffset, and the rigidbody's velocity is
 * set along its forward axis.
 */
using UnityEngine;

public class CarControl : MonoBehaviour
{
	public float TopSpeed = 30.0f;
	public float Acceleration = 8.0f;
	public float Deceleration = 20.0f;
	public float TurnRate = 90.0f;
	public float GroundOffset = 0.5f;

	// -1..1, negative brakes and then reverses
	public float ActualThrottle;
	// -1..1
	public float SteerRatioGoal;
	public float Handbrake;
	public float brakeOnSteer;
	public bool force_stop;
	public bool checkWater;

	float speed;
	Rigidbody body;
	Powertrain powertrain;

	void Awake()
	{
		body = GetComponent<Rigidbody>();
		// the car keeps itself on the terrain
		body.useGravity = false;
		powertrain = GetComponent<Powertrain>();
	}

	public void reset()
	{
		speed = 0.0f;
		ActualThrottle = 0.0f;
		SteerRatioGoal = 0.0f;
		Handbrake = 0.0f;
		body.velocity = Vector3.zero;
	}

	public void MenuMode(bool on)
	{
		// Disabling the component stops FixedUpdate, and reset clears the inputs and any leftover
		// velocity.
		enabled = !on;
		reset();
	}

	void FixedUpdate()
	{
		float dt = Time.deltaTime;

		// Forward throttle is scaled by the powertrain's torque modifier, and reverse is capped at
		// 30%. For example, with TopSpeed 30 and modifier 1, throttle 1 gives 30 and throttle -1
		// gives -9.
		float goal = ActualThrottle * TopSpeed * (ActualThrottle > 0.0f ? powertrain.EngineTorqueMod : 0.3f);
		// With brakeOnSteer 1 and full steering, the target drops by 30%.
		goal *= 1.0f - brakeOnSteer * Mathf.Abs(SteerRatioGoal) * 0.3f;
		goal *= 1.0f - Mathf.Clamp01(Handbrake);
		if (checkWater && transform.position.y < GameLogic.Instance.WaterLevel)
		{
			goal *= 0.5f;
		}
		if (Vector3.Dot(transform.up, Vector3.up) < 0.5f)
		{
			// on its side or roof: no grip
			goal = 0.0f;
		}
		if (force_stop)
		{
			goal = 0.0f;
			speed = 0.0f;
		}

		// Deceleration applies when the target is smaller in size or points the other way, so
		// braking and reversing use the stronger rate.
		bool slowing = Mathf.Abs(goal) < Mathf.Abs(speed) || goal * speed < 0.0f;
		speed = Mathf.MoveTowards(speed, goal, (slowing ? Deceleration : Acceleration) * dt);

		// The yaw rate is speed times 10 degrees per second, capped at TurnRate. Speed 5 gives
		// 50°/s, and a negative speed reverses the turn.
		float yaw = SteerRatioGoal * Mathf.Clamp(speed * 10.0f, -TurnRate, TurnRate) * dt;
		transform.rotation = Quaternion.Euler(0.0f, yaw, 0.0f) * transform.rotation;

		if (TerrainManager.Instance != null)
		{
			Vector3 pos = transform.position;
			transform.position = new Vector3(pos.x, TerrainManager.Instance.GetHeight(pos.x, pos.z) + GroundOffset, pos.z);
		}
		body.velocity = transform.forward * speed;
	}
}

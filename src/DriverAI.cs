/*
 * Computer driver that steers toward its Target each late frame. It advances spline progress in
 * the race modes and claims the nearest unclaimed collectible in Collector. It rescues itself when
 * needed, then aims a set distance ahead along the segment from the previous waypoint to the
 * target. It swerves from the first close opponent ahead and sets throttle from its level, with
 * slowdowns for sharp angles and near corners.
 */
using UnityEngine;
using System.Collections.Generic;

public class DriverAI : Driver
{
	const float LOOK_AHEAD = 15.0f;
	const float CORNER_DISTANCE = 20.0f;
	const float AVOID_FORWARD = 12.0f;
	const float AVOID_SIDE = 3.0f;

	/// <summary>
	/// Forward and side offsets are refreshed every frame before sorting with OpponentComparer.
	/// Avoidance acts on the first qualifying opponent in that order.
	/// </summary>
	List<Opponent> opponents = new List<Opponent>();
	OpponentComparer opponentComparer = new OpponentComparer();

	// prevTarget -> Target -> nextTarget
	List<NavPoint> navPoints = new List<NavPoint>();
	Transform navTarget;
	Vector3 navTargetPosition;

	/// <summary>
	/// The collectible this driver claimed through its nearestAI field.
	/// </summary>
	Collectible takenCollectible;

	public override DriverType getType()
	{
		return DriverType.Computer;
	}

	public void SetLevel(float level)
	{
		currentLevel = level;
	}

	public void AddOpponent(Transform vehicle)
	{
		opponents.Add(new Opponent(vehicle));
	}

	protected override void Start()
	{
		base.Start();
		collector = GameLogic.Instance.GetComponent<GameModeCollector>();
	}

	protected override void Reset()
	{
		base.Reset();
		navTarget = null;
		// The claim is released only if this driver still holds it, so another AI's claim is left
		// alone.
		if (takenCollectible != null && takenCollectible.nearestAI == this)
		{
			takenCollectible.nearestAI = null;
		}
		takenCollectible = null;
		hasCollectibleTarget = false;
	}

	void LateUpdate()
	{
		if (!drive)
		{
			return;
		}

		GameMode mode = GameLogic.Instance.GameMode;
		if (spline != null && (mode == GameMode.Race || mode == GameMode.ABRace || mode == GameMode.Knockout))
		{
			StepSplineTravel();
		}

		if (collector != null)
		{
			TakeNearestCollectible();
		}

		if (NeedRescue())
		{
			Rescue();
		}

		if (Target == null || !isRacing)
		{
			Throttle(0.0f);
			return;
		}

		// The segments are rebuilt when the target changes and also when the same target has
		// moved, so the aim stays anchored to its current place.
		if (Target != navTarget || Target.position != navTargetPosition)
		{
			BuildNavPoints();
		}

		// a point LOOK_AHEAD along the way from the previous nav point to the target
		NavPoint from = navPoints[0];
		float length = Vector3.Distance(from.position, navTargetPosition);
		float along = Vector3.Dot(transform.position - from.position, from.tangent);
		// The car's position is projected onto the segment, and the aim is LOOK_AHEAD further on,
		// clamped so it never passes the target. On a 50 m segment with the car 10 m along, the
		// aim lies at 25 m.
		Vector3 aim = from.position + from.tangent * Mathf.Clamp(along + LOOK_AHEAD, 0.0f, length);

		Vector3 forward = new Vector3(transform.forward.x, 0.0f, transform.forward.z);
		Vector3 toAim = new Vector3(aim.x - transform.position.x, 0.0f, aim.z - transform.position.z);
		// The angle is signed: it is positive when the aim lies to the car's right.
		float angle = Vector3.Angle(forward, toAim) * Mathf.Sign(Vector3.Dot(toAim, transform.right));
		// An angle of 30° or more gives full steering, and 15° gives 0.5.
		float steer = Mathf.Clamp(angle / 30.0f, -1.0f, 1.0f);

		// keep off the nearest opponent ahead
		for (int i = 0; i < opponents.Count; i++)
		{
			Vector3 rel = opponents[i].vehicle.position - transform.position;
			opponents[i].fwd = Vector3.Dot(rel, transform.forward);
			opponents[i].side = Vector3.Dot(rel, transform.right);
		}
		opponents.Sort(opponentComparer);
		for (int i = 0; i < opponents.Count; i++)
		{
			if (opponents[i].fwd > 0.0f && opponents[i].fwd < AVOID_FORWARD && Mathf.Abs(opponents[i].side) < AVOID_SIDE)
			{
				// The push is away from the opponent's side and stronger the closer it is to the
				// centre line. An opponent 1 m to the right subtracts 0.67. One dead ahead counts
				// as right, because Mathf.Sign(0) is 1.
				steer = Mathf.Clamp(steer - Mathf.Sign(opponents[i].side) * (1.0f - Mathf.Abs(opponents[i].side) / AVOID_SIDE), -1.0f, 1.0f);
				break;
			}
		}

		// level 0..6 between the slowest and the fastest speed
		float throttle = Mathf.Lerp(CareerSettings.Instance.min_speed_limit, CareerSettings.Instance.max_speed_limit, currentLevel / 6.0f);
		if (Mathf.Abs(angle) > 60.0f)
		{
			throttle *= 0.4f;
		}
		else if (navPoints.Count > 1 && length - along < CORNER_DISTANCE)
		{
			// Within 20 m of the target, throttle falls by the bend angle over 360, so a 90° bend
			// leaves 75%.
			throttle *= 1.0f - Vector3.Angle(from.tangent, navPoints[1].tangent) / 360.0f;
		}

		Steer(steer);
		Throttle(throttle);
	}

	void BuildNavPoints()
	{
		navTarget = Target;
		navTargetPosition = Target.position;

		// While chasing a collectible, the single segment starts at the car itself, not at the
		// previous checkpoint, and no following segment is added.
		Vector3 a = prevTarget != null && !hasCollectibleTarget ? prevTarget.position : transform.position;
		Vector3 b = Target.position;

		navPoints.Clear();
		navPoints.Add(new NavPoint(ref a, ref b));
		if (nextTarget != null && !hasCollectibleTarget)
		{
			Vector3 c = nextTarget.position;
			navPoints.Add(new NavPoint(ref b, ref c));
		}
	}

	// Collector: the nearest collectible no other AI goes for
	void TakeNearestCollectible()
	{
		// A claim stays valid only while the collectible's nearestAI still points to this driver.
		hasCollectibleTarget = takenCollectible != null && takenCollectible.nearestAI == this;
		if (hasCollectibleTarget)
		{
			return;
		}

		Collectible nearest = null;
		float best = float.MaxValue;
		foreach (Collectible c in collector.Collectibles)
		{
			float d = (c.transform.position - transform.position).sqrMagnitude;
			if (c.nearestAI == null && d < best)
			{
				best = d;
				nearest = c;
			}
		}

		// If every collectible is claimed, Target is left unchanged and hasCollectibleTarget stays
		// false.
		if (nearest != null)
		{
			takenCollectible = nearest;
			nearest.nearestAI = this;
			Target = nearest.transform;
			hasCollectibleTarget = true;
		}
	}
}

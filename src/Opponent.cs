/*
 * Pairs a vehicle transform with rel_vel, side and fwd values. OpponentComparer orders them by
 * absolute fwd, breaking ties by absolute side, smallest magnitude first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


class Opponent
{
	public Transform vehicle = null;
	public Vector3 rel_vel;
	public float side;
	public float fwd;
	
	public Opponent(Transform v)
	{
		vehicle = v;
	}
}

class OpponentComparer : IComparer<Opponent>
{
	public int Compare(Opponent a, Opponent b)
	{
		if (Mathf.Abs(a.fwd) > Mathf.Abs(b.fwd))
			return 1;
		else if (Mathf.Abs(a.fwd) < Mathf.Abs(b.fwd))
			return -1;
		else
		{
			if (Mathf.Abs(a.side) > Mathf.Abs(b.side))
				return 1;
			else if (Mathf.Abs(a.side) < Mathf.Abs(b.side))
				return -1;
			else
				return 0;
		}
    }
}

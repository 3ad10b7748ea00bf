/*
 * A position with a unit tangent; the ref constructor points the tangent from a toward b.
 */
using UnityEngine;

class NavPoint
{
	public Vector3 position;
	public Vector3 tangent;
	
	public NavPoint (ref Vector3 a, ref Vector3 b)
	{
		position = a;
		tangent = (b - a).normalized;
	}
	
	
	public NavPoint(Vector3 pos, Vector3 tan)
	{
		position = pos;
		tangent = tan;
	}
}

// Stand-in for the Curvy spline asset: a polyline through the spline's child transforms, in order.
// tf is measured along its length, from 0 at the first point to 1 at the last.
using UnityEngine;

public class CurvySpline : MonoBehaviour
{
	public Vector3 InterpolateFast(float tf)
	{
		int count = transform.childCount;
		if (count == 0)
			return transform.position;
		float rest = Mathf.Clamp01(tf) * Length();
		for (int i = 1; i < count; i++)
		{
			Vector3 a = transform.GetChild(i - 1).position;
			Vector3 b = transform.GetChild(i).position;
			float l = Vector3.Distance(a, b);
			if (rest <= l && l > 0f)
				return Vector3.Lerp(a, b, rest / l);
			rest -= l;
		}
		return transform.GetChild(count - 1).position;
	}

	public float GetNearestPointTF(Vector3 pos)
	{
		float total = Length();
		if (total <= 0f)
			return 0f;
		float nearest = float.MaxValue;
		float nearestAt = 0f;
		float walked = 0f;
		for (int i = 1; i < transform.childCount; i++)
		{
			Vector3 a = transform.GetChild(i - 1).position;
			Vector3 ab = transform.GetChild(i).position - a;
			float l = ab.magnitude;
			float t = l > 0f ? Mathf.Clamp01(Vector3.Dot(pos - a, ab) / (l * l)) : 0f;
			float d = (a + ab * t - pos).sqrMagnitude;
			if (d < nearest)
			{
				nearest = d;
				nearestAt = walked + t * l;
			}
			walked += l;
		}
		return nearestAt / total;
	}

	private float Length()
	{
		float length = 0f;
		for (int i = 1; i < transform.childCount; i++)
			length += Vector3.Distance(transform.GetChild(i - 1).position, transform.GetChild(i).position);
		return length;
	}
}

/*
 * Places the main camera each late frame relative to the car it is parented under, in chase, top
 * or inside view. A flattened, smoothed heading lags behind the car's forward direction, so the
 * chase and top views swing round gradually; Reset snaps that heading to the car's current facing.
 */
using UnityEngine;

public class CarCamera : MonoBehaviour
{
	public enum CameraType
	{
		Chase,
		Top,
		Inside
	}

	public CameraType Type { get; set; }

	Transform car;
	Vector3 direction;

	void Awake()
	{
		car = transform.parent;
		Reset();
	}

	public void Reset()
	{
		direction = Flat(car.forward);
	}

	Vector3 Flat(Vector3 v)
	{
		return new Vector3(v.x, 0.0f, v.z).normalized;
	}

	void LateUpdate()
	{
		Transform cam = Camera.main.transform;
		// The blend factor is 3 times the frame time, so at 60 fps the heading closes about 5% of
		// the remaining gap each frame.
		direction = Flat(Vector3.Lerp(direction, Flat(car.forward), Time.deltaTime * 3.0f));

		switch (Type)
		{
		case CameraType.Chase:
			cam.position = car.position - direction * 7.0f + Vector3.up * 3.0f;
			cam.LookAt(car.position + Vector3.up);
			break;
		case CameraType.Top:
			cam.position = car.position - direction * 12.0f + Vector3.up * 12.0f;
			cam.LookAt(car.position);
			break;
		default:
			cam.position = car.position + Vector3.up * 1.2f;
			cam.rotation = car.rotation;
			break;
		}
	}
}

using UnityEngine;
using System.Collections;

public class DriverPlayer : Driver
{
	public override DriverType getType()
	{
		return DriverType.Player;
	}

	// started by GameLogic on every start: the camera settles behind the spawned car
	public IEnumerator StartCamera()
	{
		CarCamera carCamera = GetComponentInChildren<CarCamera>();
		carCamera.Reset();
		yield return null;
		carCamera.Reset();
	}

	void LateUpdate()
	{
		if (GameLogic.Instance.GameState == GameState.Racing && spline != null &&
			(GameLogic.Instance.GameMode == GameMode.Race ||
			 GameLogic.Instance.GameMode == GameMode.ABRace ||
			 GameLogic.Instance.GameMode == GameMode.Knockout))
		{
			StepSplineTravel();
		}
	}
}

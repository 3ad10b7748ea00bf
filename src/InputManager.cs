/*
 * Feeds the player's car each frame while racing: the vertical axis goes to the throttle, the
 * horizontal axis to steering and jump to the handbrake. With TouchAutoGas, any non-negative
 * throttle input becomes full gas, while negative input passes through unchanged.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
	public static InputManager Instance { get; private set; }

	// the touch controls
	public GameObject InputHolder;

	void Awake()
	{
		Instance = this;
	}

	void Update()
	{
		if (GameLogic.Instance.GameState != GameState.Racing)
		{
			return;
		}

		Driver player = GameLogic.Instance.PlayerVehicle;

		float gas = Input.GetAxis("Vertical");
		if (PlayerProfile.Instance.InputType == InputType.TouchAutoGas && gas >= 0.0f)
		{
			gas = 1.0f;
		}
		player.Throttle(gas);
		player.Steer(Input.GetAxis("Horizontal"));
		player.HandBrake(Input.GetAxis("Jump"));
	}

	// the rescue button
	public void Rescue(bool pressed)
	{
		GameLogic.Instance.PlayerVehicle.Rescue(pressed);
	}
}

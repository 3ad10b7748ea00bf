/*
 * Handles a career event being chosen. It copies the event's mode and its driver count (opponents
 * plus the player) into the game settings, then opens the garage menu.
 */
using UnityEngine;

public class Career : MonoBehaviour
{
	public void OnSelect(int careerEvent)
	{
		CareerSettings.sCareerEvent selected = CareerSettings.Instance.Career[careerEvent];
		GameSettings.Instance.GameType = GameType.Career;
		GameSettings.Instance.currentCareerEvent = careerEvent;
		GameSettings.Instance.GameMode = selected._GameMode;
		GameSettings.Instance.NumberOfDrivers = selected._Opponents.Length + 1;
		MenuLogic.Instance.OnShowMenu(MenuLogic.Instance.GarageMenu);
	}
}

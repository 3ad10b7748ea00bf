using UnityEngine;

/// <summary>
/// The scene between the menu and a race: loads the menu after a race, else the race scene of the career event or
/// of the quick race.
/// </summary>
public class LoadingScene : MonoBehaviour
{
	void Start()
	{
		if (GameSettings.Instance.loadmenu)
		{
			GameSettings.Instance.loadmenu = false;
			Application.LoadLevel("Menu");
		}
		else if (GameSettings.Instance.GameType == GameType.Career)
		{
			Application.LoadLevel(CareerSettings.Instance.GetMap(GameSettings.Instance.currentCareerEvent));
		}
		else
		{
			Application.LoadLevel(GameSettings.Instance.AllMaps[PlayerProfile.Instance.LastTrackIndex].Id);
		}
	}
}

/*
 * Plays the GUI sound event with its GUI_Event parameter set to the given value at the player's
 * SFX volume, releasing the previous instance first, and keeps the sound positioned at the main
 * camera every frame.
 */
using UnityEngine;

using FMOD;
using FMOD.Studio;

public class MenuSound : MonoBehaviour
{

	private EventInstance GUIEvent;



	public void PlayEvent(float value)
	{
		if (GUIEvent != null)
		{
			GUIEvent.release();
		}

		GUIEvent = SoundManager.Instance.GetEvent("event:/GUI");
		if (GUIEvent != null)
		{
			FMOD.Studio.ATTRIBUTES_3D att3d = FMOD.Studio.UnityUtil.to3DAttributes(Camera.main.gameObject, null);
			GUIEvent.set3DAttributes(att3d);

			ParameterInstance param = null;
			GUIEvent.getParameter("GUI_Event", out param);
			param.setValue(value);

			GUIEvent.setVolume(PlayerProfile.Instance.SFXVolume);

			GUIEvent.start();
		}

	}


	// Update is called once per frame
	void Update()
	{
		if (GUIEvent != null)
		{
			FMOD.Studio.ATTRIBUTES_3D att3d = FMOD.Studio.UnityUtil.to3DAttributes(Camera.main.gameObject, null);
			GUIEvent.set3DAttributes(att3d);
		}
	}
}

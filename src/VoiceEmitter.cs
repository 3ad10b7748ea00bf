/*
 * Plays a voice-over sound event after a delay, choosing the line through the event's Voice
 * parameter, and moves the event to the main camera each frame. Only one event is held at a time;
 * starting a new one releases the previous one.
 */
using UnityEngine;
using System.Collections;

public class VoiceEmitter : MonoBehaviour 
{
    FMOD.Studio.EventInstance GUIEvent = null;
	
	public void PlayEvent(eVoices value, float lag = 0.1f)
	{
		StartCoroutine(Play(value, lag));
	}
	
	IEnumerator Play( eVoices value, float lag )
	{
		yield return new WaitForSeconds( lag );
		
		if(GUIEvent != null)
            GUIEvent.release();        
		
        GUIEvent = SoundManager.Instance.GetEvent("event:/VoiceOver");

        if(GUIEvent != null)
        {
            FMOD.Studio.ATTRIBUTES_3D attributes = FMOD.Studio.UnityUtil.to3DAttributes(Camera.main.gameObject);
            GUIEvent.set3DAttributes( attributes );

			FMOD.Studio.ParameterInstance param = null;
            GUIEvent.getParameter("Voice", out param);
			// Sets Voice to the enum's number plus 0.5, e.g. 3.5 for value 3.
			param.setValue( (float)value + 0.5f );

            GUIEvent.setVolume( PlayerProfile.Instance.VoiceVolume );
            
			GUIEvent.start();
        }
	}
	
	/// <summary>
	/// Releases the held event when this component is destroyed.
	/// </summary>
	void OnDestroy()
	{
		if(GUIEvent != null)
            GUIEvent.release();
	}

	void Update()
    {
        if( GUIEvent != null )
        {
            FMOD.Studio.ATTRIBUTES_3D attributes = FMOD.Studio.UnityUtil.to3DAttributes(Camera.main.gameObject);
            GUIEvent.set3DAttributes( attributes );
        }
    }
}

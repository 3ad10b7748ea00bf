/*
 * Plays one FMOD Studio event for as long as the object lives. It starts the event in Start, then
 * each frame refreshes its parameter, 3D position and volume, and stops and releases it on
 * destroy. Volume is state shared by Update and UpdateSounds: it fades down while the game is
 * paused or ended and back up otherwise, never above the profile's SFX volume.
 */
using UnityEngine;


public class AmbientSondEmitter : MonoBehaviour
{   
    /// <summary>
    /// When true the sound sits at this object; otherwise it is placed on the main camera every
    /// frame, so it plays at the listener.
    /// </summary>
    public bool Static;

    public string FMOD_event = string.Empty;
    public string FMOD_event_parameter = string.Empty;
    public float FMOD_event_parameter_value = 1.0f;

    public FMOD.Studio.EventInstance AmbientEvent;
    FMOD.Studio.ParameterInstance eventParameter;

    /// <summary>
    /// Begins at the SFX volume, and the fade moves it 0.5 per second, so from 0.8 it reaches
    /// silence in 1.6 seconds.
    /// </summary>
    float volume = 1f;

    void Start()
    {   
        volume = PlayerProfile.Instance.SFXVolume;
        InitSounds();
    }


    void Update()
    {
        if (GameLogic.Instance.GameState == GameState.Paused || GameLogic.Instance.GameState == GameState.Ended)
        {
            // Unscaled time keeps the fade running even when the time scale is zero.
            volume = Mathf.Clamp(volume - Time.unscaledDeltaTime / 2f, 0f, PlayerProfile.Instance.SFXVolume);
        }
        else
        {
            volume = Mathf.Clamp(volume + Time.deltaTime / 2f, 0f, PlayerProfile.Instance.SFXVolume);
        }
        UpdateSounds();
    }


    void OnDestroy()
    {
        DestroySounds();
    }


    void InitSounds()
    {
        if (FMOD_event != string.Empty)
        {
            if (AmbientEvent == null)
            {
                AmbientEvent = SoundManager.Instance.GetEvent(FMOD_event);
            }

            // GetEvent may give null; then nothing starts and UpdateSounds does nothing.
            if (AmbientEvent != null)
            {   
                AmbientEvent.start();

                if (FMOD_event_parameter != string.Empty)
                {
                    AmbientEvent.getParameter(FMOD_event_parameter, out eventParameter);
                }
            }
        }
    }


    void DestroySounds()
    {
        if (AmbientEvent != null)
        {
            AmbientEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            AmbientEvent.release();
            AmbientEvent = null;
        }
    }


    void UpdateSounds()
    {
        if (AmbientEvent != null)
        {
            if (eventParameter != null)
            {
                eventParameter.setValue(FMOD_event_parameter_value);
            }

            // Static / Dynamic sounds
            FMOD.Studio.ATTRIBUTES_3D attributes;
            if (Static)
            {
                attributes = FMOD.Studio.UnityUtil.to3DAttributes(gameObject, null);
            }
            else
            {
            	attributes = FMOD.Studio.UnityUtil.to3DAttributes(Camera.main.gameObject, null);
            }
            AmbientEvent.set3DAttributes(attributes);

            AmbientEvent.setVolume(volume);
        }
    }
}

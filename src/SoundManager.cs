using UnityEngine;
using FMOD.Studio;

/// <summary>
/// On the persistent "soundmanager" object: hands out FMOD events and plays the race music.
/// </summary>
public class SoundManager : MonoBehaviour
{
	public static SoundManager Instance { get; private set; }

	public string[] MusicPool;

	EventInstance music;

	void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public EventInstance GetEvent(string path)
	{
		return StudioSystem.GetEvent(path);
	}

	public void PlayRandomMusicFromPool()
	{
		if (music != null)
		{
			music.stop(STOP_MODE.IMMEDIATE);
			music.release();
		}

		music = GetEvent(MusicPool[Random.Range(0, MusicPool.Length)]);
		music.setVolume(PlayerProfile.Instance.MusicVolume);
		music.start();
	}
}

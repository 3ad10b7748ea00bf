using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Example;
using FMOD.Studio;
using Protection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts as after a restart of the app: a profile of its own (its own PlayerPrefs file, the
// language chosen and today's reward taken), the quick-race settings, time running, the "Menu" loaded.
public abstract class GameTest : IDisposable
{
	static readonly FieldInfo[] settings = typeof(GameSettings).GetFields(BindingFlags.Public | BindingFlags.Instance);
	static object[] defaults;
	readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");

	protected static GameSettings S { get { return GameSettings.Instance; } }
	protected static PlayerProfile P { get { return PlayerProfile.Instance; } }
	protected static GameLogic G { get { return GameLogic.Instance; } }
	protected static MenuLogic M { get { return MenuLogic.Instance; } }

	protected GameTest()
	{
		GameConsole.Boot();
		if (defaults == null) defaults = Array.ConvertAll(settings, f => f.GetValue(S));
		for (int i = 0; i < settings.Length; i++) settings[i].SetValue(S, defaults[i]);
		S.lastMenuImage = 0;
		GoogleIAB.paid = false;
		EngineHost.QuitRequested = false;
		Time.timeScale = 1;
		EngineHost.Seed(5);
		EngineHost.SetAxis("Horizontal", 0);
		EngineHost.SetAxis("Vertical", 0);
		EngineHost.PlayerPrefsPath = prefs;
		PlayerPrefs.SetString("Locale", "en");
		ProtectedPlayerPrefs.SetInt("Day", DateTime.Now.Day);
		Restart();
	}

	/// <summary>A first start: no saved profile.</summary>
	protected void NewProfile()
	{
		File.Delete(prefs);
		EngineHost.PlayerPrefsPath = prefs;
		Restart();
	}

	public void Dispose()
	{
		GoogleIAB.paid = false;
		File.Delete(prefs);
	}

	/// <summary>Runs console lines; returns what they printed (log lines included).</summary>
	protected static string Run(params string[] lines)
	{
		StringBuilder sb = new StringBuilder(GameConsole.Execute(""));
		foreach (string line in lines) sb.Append(GameConsole.Execute(line));
		return sb.ToString();
	}

	/// <summary>As closing and starting the app: the profile loads afresh from PlayerPrefs, then the scene loads.</summary>
	protected static void Restart()
	{
		GameObject profile = EngineHost.Find("ProfileManager");
		if (profile != null) UnityEngine.Object.DestroyImmediate(profile);
		Application.LoadLevel("Menu");
		Run("wait 0.2");
	}

	/// <summary>Loads the race of the quick race (or of the career event) through LoadingScene.</summary>
	protected static void Race(GameMode mode, int drivers = 2, int careerEvent = -1)
	{
		S.GameMode = mode;
		S.NumberOfDrivers = drivers;
		if (careerEvent >= 0)
		{
			S.GameType = GameType.Career;
			S.currentCareerEvent = careerEvent;
		}
		Application.LoadLevel("LoadingScene");
		Run("wait 0.1");
	}

	/// <summary>Runs frames until the condition holds (false if it never does within the time).</summary>
	protected static bool Until(Func<bool> done, float seconds = 60, bool drive = false)
	{
		for (float t = 0; t < seconds; t += EngineHost.FrameLength)
		{
			if (done()) return true;
			if (drive) Steer();
			EngineHost.Frame();
		}
		return done();
	}

	/// <summary>Drives as a player following the compass: steers for the player's target, brakes for sharp turns.</summary>
	protected static bool Drive(Func<bool> done, float seconds = 60)
	{
		return Until(done, seconds, true);
	}

	static void Steer()
	{
		Driver player = G.PlayerVehicle;
		if (player == null || player.Target == null) return;
		Vector3 to = player.Target.position - player.transform.position;
		Vector3 forward = player.transform.forward;
		float angle = Vector3.Angle(new Vector3(forward.x, 0, forward.z), new Vector3(to.x, 0, to.z));
		if (Vector3.Dot(to, player.transform.right) < 0) angle = -angle;
		EngineHost.SetAxis("Horizontal", Mathf.Clamp(angle / 30, -1, 1));
		EngineHost.SetAxis("Vertical", Mathf.Abs(angle) > 45 && player.rigidbody.velocity.magnitude > 12 ? -1 : 0);
	}

	/// <summary>Runs frames for that long; returns the voice-overs started meanwhile.</summary>
	protected static List<eVoices> Voices(float seconds, Action eachFrame = null)
	{
		List<EventInstance> seen = new List<EventInstance>(StudioSystem.Events);
		List<eVoices> heard = new List<eVoices>();
		for (float t = 0; t < seconds; t += EngineHost.FrameLength)
		{
			EngineHost.Frame();
			if (eachFrame != null) eachFrame();
			foreach (EventInstance e in StudioSystem.Events)
				if (e.path == "event:/VoiceOver" && !seen.Contains(e))
				{
					seen.Add(e);
					heard.Add((eVoices)(int)e.parameters["Voice"].value);
				}
		}
		return heard;
	}

	protected static bool Racing() { return G.GameState == GameState.Racing; }
	protected static bool Ended() { return G.GameState == GameState.Ended; }

	protected static GameObject Find(string path) { return EngineHost.Find(path); }
	protected static bool Active(string path) { GameObject go = Find(path); return go != null && go.activeInHierarchy; }
	protected static string Text(string path) { return Find(path).GetComponent<UnityEngine.UI.Text>().text; }
}

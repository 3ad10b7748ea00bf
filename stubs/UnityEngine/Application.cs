// Part of the stand-in for the Unity engine: Application (levels, quit), Time (simulated), Screen and SleepTimeout.
namespace UnityEngine
{
	public static class Application
	{
		public static int targetFrameRate = -1;

		// During a frame the load happens at the end of that frame; from the host, at once.
		public static void LoadLevel(string name) { EngineHost.LoadLevel(name); }

		public static void Quit()
		{
			if (EngineHost.QuitRequested) return;
			EngineHost.QuitRequested = true;
			EngineHost.SendQuit();
		}
	}

	public static class Time
	{
		internal static double timeD, fixedTimeD, realtimeD;
		internal static bool inFixedStep;
		static float m_DeltaTime, m_UnscaledDeltaTime;

		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static int frameCount { get; private set; }
		public static float time { get { return (float)timeD; } }
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : m_DeltaTime; } }
		public static float unscaledDeltaTime { get { return m_UnscaledDeltaTime; } }
		public static float realtimeSinceStartup { get { return (float)realtimeD; } }

		internal static void BeginFrame(float frameLength)
		{
			frameCount++;
			m_UnscaledDeltaTime = frameLength;
			m_DeltaTime = frameLength * timeScale;
			realtimeD += frameLength;
			timeD += m_DeltaTime;
		}
	}

	public static class Screen
	{
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}
}

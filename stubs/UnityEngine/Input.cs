// Part of the stand-in for the Unity engine: Input, fed by the host (keys held for the next frame, axes).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Escape = 27, Space = 32 }

	public static class Input
	{
		internal static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public static bool multiTouchEnabled = true;

		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKey(KeyCode key) { return down.Contains(key); }
		public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }

		internal static void BeginFrame()
		{
			down.Clear();
			down.UnionWith(pending);
			pending.Clear();
		}

		internal static void EndFrame() { down.Clear(); }
	}
}

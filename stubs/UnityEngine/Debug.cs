// Part of the stand-in for the Unity engine: Debug logging, handed to EngineHost.LogHandler.
namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		static string Text(object message) { return message == null ? "Null" : message.ToString(); }
		public static void Log(object message) { EngineHost.Log(LogType.Log, Text(message)); }
		public static void LogWarning(object message) { EngineHost.Log(LogType.Warning, Text(message)); }
		public static void LogError(object message) { EngineHost.Log(LogType.Error, Text(message)); }
	}
}

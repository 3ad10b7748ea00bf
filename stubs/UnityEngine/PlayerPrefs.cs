// Part of the stand-in for the Unity engine: PlayerPrefs, kept in a file so values survive a restart.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static string path;
		static Dictionary<string, object> values;

		internal static string Path { get { return path ?? System.IO.Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json"); } }

		// Each key is kept as [type, value]: "i" int, "f" float, "s" string.
		internal static void Open(string file)
		{
			path = file;
			values = new Dictionary<string, object>();
			if (!File.Exists(Path)) return;
			Dictionary<string, string[]> stored = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(Path));
			foreach (KeyValuePair<string, string[]> kv in stored)
			{
				string v = kv.Value[1];
				if (kv.Value[0] == "i") values[kv.Key] = int.Parse(v, CultureInfo.InvariantCulture);
				else if (kv.Value[0] == "f") values[kv.Key] = float.Parse(v, CultureInfo.InvariantCulture);
				else values[kv.Key] = v;
			}
		}

		static Dictionary<string, object> Values { get { if (values == null) Open(path); return values; } }

		public static void Save()
		{
			Dictionary<string, string[]> stored = new Dictionary<string, string[]>();
			foreach (KeyValuePair<string, object> kv in Values)
			{
				object v = kv.Value;
				stored[kv.Key] = v is int ? new[] { "i", ((int)v).ToString(CultureInfo.InvariantCulture) }
					: v is float ? new[] { "f", ((float)v).ToString("R", CultureInfo.InvariantCulture) }
					: new[] { "s", (string)v };
			}
			string dir = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(Path));
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path, JsonSerializer.Serialize(stored));
		}

		/// <summary>
		/// Writes the whole file on every Set in this stub, unlike Unity, which keeps changes in
		/// memory until Save or application quit.
		/// </summary>
		static void Set(string key, object value) { Values[key] = value; Save(); }
		static object Get(string key) { object v; return Values.TryGetValue(key, out v) ? v : null; }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v = Get(key); return v is int ? (int)v : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { object v = Get(key); return v is float ? (float)v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { object v = Get(key); return v is string ? (string)v : defaultValue; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
	}
}

using System.Globalization;
using UnityEngine;

namespace Protection
{
	/// <summary>
	/// PlayerPrefs kept under keys of their own (apart from the plain keys of the same name), each value stored with
	/// a check value; a value whose check does not match (edited by hand) reads as missing.
	/// </summary>
	public static class ProtectedPlayerPrefs
	{
		private const string Prefix = "protected.";
		private const string Salt = "b5e1c0a7";

		public static bool HasKey(string key)
		{
			string value;
			return TryRead(key, out value);
		}

		public static int GetInt(string key, int defaultValue)
		{
			string value;
			int result;
			if (TryRead(key, out value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
				return result;
			return defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			SetString(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public static string GetString(string key, string defaultValue)
		{
			string value;
			return TryRead(key, out value) ? value : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			PlayerPrefs.SetString(Prefix + key, Check(key, value) + ":" + value);
		}

		private static bool TryRead(string key, out string value)
		{
			value = null;
			if (!PlayerPrefs.HasKey(Prefix + key))
				return false;

			string stored = PlayerPrefs.GetString(Prefix + key, string.Empty);
			int separator = stored.IndexOf(':');
			if (separator < 0)
				return false;

			string v = stored.Substring(separator + 1);
			if (stored.Substring(0, separator) != Check(key, v))
				return false;

			value = v;
			return true;
		}

		// FNV-1a over the salt, the key and the value.
		private static string Check(string key, string value)
		{
			uint hash = 2166136261;
			string s = Salt + "\n" + key + "\n" + value;
			for (int i = 0; i < s.Length; i++)
			{
				hash ^= s[i];
				hash *= 16777619;
			}
			return hash.ToString("x8");
		}
	}
}

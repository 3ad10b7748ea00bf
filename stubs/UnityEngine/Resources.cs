// Part of the stand-in for the Unity engine: Resources (registered prefabs, text files beside the binaries, placeholder art) and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		string m_Text;
		public TextAsset(string text) { m_Text = text; }
		public string text { get { return m_Text; } }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type type)
		{
			if (type.IsAssignableFrom(typeof(GameObject)) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = EngineHost.LoadPrefab(path);
				if (go != null) return type.IsInstanceOfType(go) ? (Object)go : go.GetComponent(type);
			}
			string key = type.FullName + ":" + path;
			Object o;
			if (loaded.TryGetValue(key, out o)) return o;
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				string file = FindFile(path);
				if (file != null) o = new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
			}
			// Missing sprites or textures give a blank Sprite or 1x1 Texture2D named after the
			// path in this stub, where Unity returns null.
			if (o == null && (type == typeof(Sprite) || type == typeof(Texture) || type == typeof(Texture2D)))
			{
				o = type == typeof(Sprite) ? (Object)new Sprite() : new Texture2D(1, 1);
				o.name = path;
			}
			if (o != null) loaded[key] = o;
			return o;
		}

		static string FindFile(string path)
		{
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			if (File.Exists(full)) return full;
			foreach (string f in Directory.GetFiles(dir, Path.GetFileName(full) + ".*")) return f;
			return null;
		}

		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			return EngineHost.AllObjectsOfType(typeof(T)).ConvertAll(o => (T)o).ToArray();
		}

		/// <summary>
		/// Both do nothing in this stub, while Unity's UnloadAsset frees the asset.
		/// </summary>
		public static void UnloadUnusedAssets() { }
		public static void UnloadAsset(Object assetToUnload) { }
	}
}

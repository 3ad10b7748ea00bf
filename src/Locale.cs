/*
 * Loads a language file from Resources into a key-to-text dictionary and answers lookups. A later
 * item with a repeated id overwrites the earlier one. Before any load, Has returns false and Get
 * returns the key itself.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// The texts of the loaded language (Resources/Languages/&lt;locale&gt;: a Language element of LangItem id/value pairs).
/// </summary>
public static class Locale
{
	static Language language;

	public static void Load(string locale)
	{
		TextAsset asset = Resources.Load<TextAsset>("Languages/" + locale);
		XmlSerializer serializer = new XmlSerializer(typeof(LangItem[]), new XmlRootAttribute("Language"));
		LangItem[] items = (LangItem[])serializer.Deserialize(new StringReader(asset.text));

		language = new Language();
		language.dictionary = new Dictionary<string, string>();
		foreach (LangItem item in items)
		{
			language.dictionary[item.id] = item.value;
		}
	}

	public static bool Has(string key)
	{
		return language != null && language.dictionary.ContainsKey(key);
	}

	public static string Get(string key)
	{
		string value;
		if (language != null && language.dictionary.TryGetValue(key, out value))
		{
			return value;
		}
		// A missing key comes back unchanged, so untranslated text shows its key.
		return key;
	}
}

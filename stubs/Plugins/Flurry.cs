// Stand-in for the Flurry analytics plugin: there is no analytics service here, so each event and its
// parameters are written to the log.
using System.Collections.Generic;
using UnityEngine;

namespace Analytics
{
	public class Flurry : MonoSingleton<Flurry>
	{
		public void LogEvent(string eventName)
		{
			Debug.Log("Flurry event: " + eventName);
		}

		public void LogEvent(string eventName, Dictionary<string, string> parameters)
		{
			List<string> pairs = new List<string>();
			foreach (KeyValuePair<string, string> pair in parameters)
				pairs.Add(pair.Key + "=" + pair.Value);
			Debug.Log("Flurry event: " + eventName + " {" + string.Join(", ", pairs.ToArray()) + "}");
		}
	}
}

using UnityEngine;

public static class GameObjectExtensions
{
	/// <summary>
	/// The T on the GameObject so named among go and its descendants, inactive ones included; null if none.
	/// </summary>
	public static T GetComponentInChildren<T>(this GameObject go, string name) where T : Component
	{
		foreach (T component in go.GetComponentsInChildren<T>(true))
		{
			if (component.gameObject.name == name)
			{
				return component;
			}
		}
		return null;
	}
}

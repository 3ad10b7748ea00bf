using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Gives every Text named after a key of the loaded language (inactive ones too) its translation.
/// </summary>
public class Localizer : MonoBehaviour
{
	void Start()
	{
		RunOnScene();
	}

	public void RunOnScene()
	{
		foreach (Text text in Resources.FindObjectsOfTypeAll<Text>())
		{
			if (Locale.Has(text.gameObject.name))
			{
				text.text = Locale.Get(text.gameObject.name);
			}
		}
	}
}

/*
 * Lets the player pick a UI language: the choice moves a highlight over the matching button,
 * reloads the string table and reapplies it to the scene, and is saved on leaving.
 */
using UnityEngine;




using System;

using UnityEngine.UI;

public class LanguageSelector : MonoBehaviour
{

	public Image selector;

	public Button[] languageButtons;

	// Use this for initialization
	void Start()
	{
		// A Locale of "undefined" marks a first run, where the back button stays hidden and
		// English is chosen.
		Transform t = transform.Find("BottomLeftButton");
		t.gameObject.SetActive(PlayerProfile.Instance.Locale.Equals("undefined") == false);

		if (PlayerProfile.Instance.Locale.Equals("undefined"))
		{
			PlayerProfile.Instance.Locale = "en";
		}

		Locale.Load(PlayerProfile.Instance.Locale);
		// The stored string must match a Locales member name, and each enum value doubles as the
		// index into languageButtons.
		Locales locale = (Locales)Enum.Parse(typeof(Locales), PlayerProfile.Instance.Locale);

		RefreshLanguage(locale);
	}

    // Update is called once per frame
    void Update()
    {
    }

	public void SwitchLanguage(int loc)
	{
		RefreshLanguage((Locales)loc);

		PlayerProfile.Instance.Locale = ((Locales)loc).ToString();
		Locale.Load(PlayerProfile.Instance.Locale);
		Localizer l = Resources.FindObjectsOfTypeAll<Localizer>()[0];
		l.RunOnScene();
	}

	void RefreshLanguage(Locales loc)
	{
		selector.rectTransform.position = languageButtons[(int)loc].image.rectTransform.position;
	}

	public void OnSelect()
	{
		Transform t = transform.Find("BottomLeftButton");
		t.gameObject.SetActive(true);

		PlayerProfile.Instance.Save();
	}


	public void OnBack()
	{
		PlayerProfile.Instance.Save();
	}

}

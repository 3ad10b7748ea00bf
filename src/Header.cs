/*
 * Keeps the top bar's coin and fuel readouts in step with PlayerProfile by polling it every frame
 * and replaying a readout's Change animation when its value moves. The same bar serves the menu
 * scene, where MenuLogic.Instance exists, and the race scene, where the shop buttons route through
 * GameLogic.Instance instead.
 */
using UnityEngine;

using UnityEngine.UI;

using Analytics;

public class Header : MonoBehaviour
{
	public Button GCButton;
	public Button GPButton;
	public Text Coins;

	[Space(8)]
	public Image FuelImage;

	public Text FuelAmmount;
	public Text FuelText;

	public Animator FuelChangeAnimator;

	string FuelDesc;

	// Use this for initialization
	void Start()
	{

		// The GP button is shown only in the menu scene; the GC button is hidden in both.
		if (MenuLogic.Instance != null)
		{
			if (GPButton)
			{
				Text txt = GPButton.gameObject.GetComponentInChildren<Text>("Text.GP");
				if (txt != null)
				{
					txt.text = Locale.Get("Text.GP");
				}

				GPButton.gameObject.SetActive(true);
			}
			if (GCButton)
			{
				GCButton.gameObject.SetActive(false);
			}
		}
		else
		{
			if (GPButton)
			{
				GPButton.gameObject.SetActive(false);
			}
			if (GCButton)
			{
				GCButton.gameObject.SetActive(false);
			}
		}

		CoinsAnimator = Coins.gameObject.GetComponent<Animator>();
		coins = (int)PlayerProfile.Instance.Coins;
		// Seeding the previous values here keeps the first updates from playing the change
		// animations.
		prevFuel = (int)PlayerProfile.Instance.Fuel;
		// Pads to seven digits: 1234 coins display as 0001234.
		Coins.text = string.Format("{0:0000000}", coins);

		FuelDesc = Locale.Get("mm.fuel.desc");
		FuelProgressUpdate();
	}


	void FuelProgressUpdate()
	{
		int f = (int)PlayerProfile.Instance.Fuel;
		FuelAmmount.text = f + "/" + PlayerProfile.MAX_FUEL;
		if (prevFuel != f)
		{
			prevFuel = f;

			FuelChangeAnimator.Play("Change", -1, 0);
		}

		if (f >= (int)PlayerProfile.MAX_FUEL)
		{
			if (FuelText != null)
			{
				FuelText.text = string.Empty;
			}
		}
		else
		{
			if (FuelText != null)
			{
				// Countdown to the next fuel unit with seconds padded to two digits: 2 minutes 5
				// seconds shows as 2:05; blank at full fuel.
				FuelText.text = PlayerProfile.Instance.NextFuelLevel.Minutes + ":" + PlayerProfile.Instance.NextFuelLevel.Seconds.ToString("d2");
			}
		}
	}

	Animator CoinsAnimator;

	int prevFuel;
	int coins;

	// Update is called once per frame
	void Update()
	{

		if (coins != (int)PlayerProfile.Instance.Coins)
		{
			coins = (int)PlayerProfile.Instance.Coins;
			Coins.text = string.Format("{0:0000000}", coins);

			CoinsAnimator.Play("Change", -1, 0);
		}



		FuelProgressUpdate();
	}

	public void OnSocialButton()
	{
		SocialHelper.Instance.ShowAchievementsUI((bool success) =>
			{
				if (success == false)
				{
					string dialog_title = Locale.Get("dialog.title.getmore");
					string dialog_message = Locale.Get("dialog.message.getmore");
					Dialog.Instance.ShowDialog(dialog_title, dialog_message, eDialogButton.Ok, null);
				}
			});
	}

	public void OnShop()
	{
		if (MenuLogic.Instance)
		{
			MenuLogic.Instance.OnShowMenu(MenuLogic.Instance.CashShop);
		}
		else if (GameLogic.Instance)
		{
			// In a race, the first active panel among fuel, item and results is handed to
			// ShowCashPanel; with none active nothing happens.
			if (GameLogic.Instance.FuelPanel.isActiveAndEnabled)
			{
				GameLogic.Instance.ShowCashPanel(GameLogic.Instance.FuelPanel.gameObject);
			}
			else if (GameLogic.Instance.ItemPanel.isActiveAndEnabled)
			{
				GameLogic.Instance.ShowCashPanel(GameLogic.Instance.ItemPanel.gameObject);
			}
			else if (GameLogic.Instance.ResultsPanel.isActiveAndEnabled)
			{
				GameLogic.Instance.ShowCashPanel(GameLogic.Instance.ResultsPanel.gameObject);
			}
		}
	}

	public void OnFuelShop()
	{
		if (MenuLogic.Instance)
		{
			MenuLogic.Instance.OnShowMenu(MenuLogic.Instance.FuelShop);
		}
		else if (GameLogic.Instance)
		{

			// During a race the fuel panel opens only from the results panel.
			if (GameLogic.Instance.ResultsPanel.isActiveAndEnabled)
				GameLogic.Instance.ShowFuelPanel();
		}

	}
}

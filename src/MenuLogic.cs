/*
 * Controls the main-menu scene as a singleton: menu panels are stacked so Escape and back buttons
 * return to the previous panel, with the main menu as the floor. The opening panel is chosen from
 * GameSettings.Instance.lastEvent, so returning from a race reopens the career or quick-race menu,
 * and a first run shows the language selector. Panel changes also set whether the fuel indicator
 * is visible. Starting a race records the mode, spends career fuel, saves the profile and loads
 * the loading scene.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;


using UnityEngine.UI;

using Analytics;
using Random = UnityEngine.Random;

public class MenuLogic : MonoBehaviour
{

	public Image FuelImage;

	[Space(8)]
	public float animTime = 0.5f;

	bool animating;

	public GameObject MainMenu;
	public GameObject LanguageSelectorMenu;
	public GameObject OptionsMenu;
	public GameObject CarrerMenu;
	public GameObject QuickRaceMenu;
	public GameObject GarageMenu;
	public GameObject CreditsMenu;
	public GameObject FuelShop;
	public GameObject CashShop;
	public GameObject DailyRewards;

	/// <summary>
	/// The top of the stack is the visible panel; reopening a panel from a different one pushes it
	/// again.
	/// </summary>
	private Stack<GameObject> MenuStack = new Stack<GameObject>();

	public GameObject center;
	public GameObject map;

	[Space(8)]
	public float CameraRotationSpeed = 10;
	public float CameraHeight = 40;
	public float shakeAmount = 1;

	public Image BG_Image;
	public Sprite[] BG_Images;

	public Image MainMenuMask;

	public GameObject CurrentMenu
	{
		get
		{
			return MenuStack.Count > 0 ? MenuStack.Peek() : null;
		}
	}

	// Singleton instance.
	private static MenuLogic _instance;

	ZalderexMoreGames.MoreGamesPanelController moreGamesController = null;
	bool wasCareer;

	// Instance getter.
	public static MenuLogic Instance
	{
		get
		{
			return _instance;
		}
	}

	bool sceneEnded = false;
	bool shouldstartWithLanguageSelector;

	// Use this for initialization
	void Awake()
	{
		// Header checks this to tell the menu scene from the race scene.
		_instance = this;

		InAppManager.Instance.Init(ref Shop.SkusAndroid);

		Input.multiTouchEnabled = false;

		Time.timeScale = 1.0f;

		string loaded = PlayerProfile.Instance.Locale;
		shouldstartWithLanguageSelector = loaded.Equals("undefined");
		if (!shouldstartWithLanguageSelector)
		{
			Locale.Load(PlayerProfile.Instance.Locale);
		}

		gameObject.AddComponent<Localizer>();


		// Every panel is activated once so its components run Awake, then Start hides them all
		// again.
		MainMenu.SetActive(true);
		LanguageSelectorMenu.SetActive(true);
		OptionsMenu.SetActive(true);
		CarrerMenu.SetActive(true);
		QuickRaceMenu.SetActive(true);
		GarageMenu.SetActive(true);
		CreditsMenu.SetActive(true);
		CashShop.SetActive(false);
		FuelShop.SetActive(false);


		Resources.UnloadUnusedAssets();
		System.GC.Collect();

		Application.targetFrameRate = 30;
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
	} //Awake

	// Use this for initialization
	void Start()
	{
		MainMenu.SetActive(false);
		LanguageSelectorMenu.SetActive(false);
		OptionsMenu.SetActive(false);
		CarrerMenu.SetActive(false);
		QuickRaceMenu.SetActive(false);
		GarageMenu.SetActive(false);
		CreditsMenu.SetActive(false);

		wasCareer = GameSettings.Instance.lastEvent == GameSettings.LastEvent.Career;

		switch (GameSettings.Instance.lastEvent)
		{
			// A first run shows the language selector; otherwise daily rewards take precedence
			// over the main menu when due.
			case GameSettings.LastEvent.Menu: 
				if (shouldstartWithLanguageSelector)
					OnShowMenu(LanguageSelectorMenu);
				else if(!PlayerProfile.Instance.ShowDailyRewards)
				{
						OnShowMenu(MainMenu);
				}
				else
				{
					OnShowMenu(DailyRewards);
				}
				
				break;
			case GameSettings.LastEvent.Career: OnShowMenu(CarrerMenu); break;
			case GameSettings.LastEvent.QuickRace: OnShowMenu(QuickRaceMenu); break;
			case GameSettings.LastEvent.Credits: OnShowMenu(CreditsMenu); break;
		}
		Resources.UnloadUnusedAssets();

		MainMenu.GetComponent<Animator>().SetTrigger("fadeinstart");

		// Cycles the background: with 3 images a stored index of 3 wraps to 0, and the increment
		// makes the next visit show the following image.
		if (GameSettings.Instance.lastMenuImage >= BG_Images.Length)
			GameSettings.Instance.lastMenuImage = 0;

		BG_Image.sprite = BG_Images[GameSettings.Instance.lastMenuImage];
		GameSettings.Instance.lastMenuImage++;
	}

	void ShowFuel(GameObject menu)
	{
		// Fuel is shown for career and fuel-shop panels, and for the panel named Garage only in
		// career mode.
		if (menu.GetComponent<Career>() != null || menu.GetComponent<FuelShop>() != null)
		{
			if (FuelImage != null)
			{
				FuelImage.gameObject.SetActive(true);
			}
		}
		else if (menu.name == "Garage" && GameSettings.Instance.GameType == GameType.Career)
		{
			if (FuelImage != null)
			{
				FuelImage.gameObject.SetActive(true);
			}
		}
		else
		{
			if (FuelImage != null)
			{
				FuelImage.gameObject.SetActive(false);
			}
		}
	}

	public void OnShowMenu(GameObject nextMenu)
	{
		if (nextMenu == null) return;

		if (MenuStack.Count > 0)
		{
			GameObject currentMenu = MenuStack.Peek();
			if (currentMenu != null)
			{
				// Reopening the panel already on top pushes nothing, so the stack never holds the
				// same panel twice in a row.
				if (currentMenu != nextMenu)
				{
					currentMenu.SetActive(false);
					nextMenu.SetActive(true);
					MenuStack.Push(nextMenu);
				}
			}
		}
		else
		{
			nextMenu.SetActive(true);
			MenuStack.Push(nextMenu);
		}

		ShowFuel(nextMenu);
	}

	public void OnBackMenu()
	{
		int cc = MenuStack.Count;
		// With two or more entries the top is popped and the one below re-shown; a lone non-main
		// panel is replaced by MainMenu; an empty stack is left as is.
		if (cc > 1)
		{
			GameObject currentMenu = MenuStack.Pop();

			GameObject nextMenu = MenuStack.Peek();
			if (nextMenu != null)
			{
				currentMenu.SetActive(false);
				nextMenu.SetActive(true);
				ShowFuel(nextMenu);
			}
		}
		else if (cc == 1)
		{
			if (MainMenu != MenuStack.Peek())
			{
				GameObject currentMenu = MenuStack.Pop();

				currentMenu.SetActive(false);
				MainMenu.SetActive(true);
				ShowFuel(MainMenu);
				MenuStack.Push(MainMenu);
			}
		}
	}

	void Update()
	{

		if (sceneEnded) return;

		// Escape is ignored while a dialog is open; on the main menu it quits unless the
		// more-games panel is showing, elsewhere it acts as back.
		if (!Dialog.Instance.DialogPanel.IsActive() && Input.GetKeyDown(KeyCode.Escape))
		{
			if (MainMenu.active)
			{
				if (moreGamesController == null)
				{
					moreGamesController = FindObjectOfType<ZalderexMoreGames.MoreGamesPanelController>();
				}

				if (moreGamesController == null || (moreGamesController != null && moreGamesController.rootPanel.active == false))
				{
					Application.Quit();
				}
			}
			else
			{
				OnBackMenu();
			}
		}

		// At the 30 fps target set in Awake this collects roughly once per second.
		if (Time.frameCount % 30 == 0)
		{
			System.GC.Collect();
		}
	}


	public void OnGetMore()
	{
		StartCoroutine(ShowMoreGames());
	}

	private IEnumerator ShowMoreGames()
	{

		Flurry.Instance.LogEvent("Show More Games");
		// Short delay before the panel is queried; if it still is not showing after Show, a
		// fallback dialog appears.
		yield return new WaitForSeconds(0.1f);

		if (!ZalderexMoreGames.MoreGamesPanelController.Instance.isSuccessDataDonloaded())
		{
			ZalderexMoreGames.MoreGamesPanelController.Instance.StartDataDownload();
		}
		ZalderexMoreGames.MoreGamesPanelController.Instance.Show();

		if (ZalderexMoreGames.MoreGamesPanelController.Instance.IsShowPanel() == false)
		{

			string dialog_title = Locale.Get("dialog.title.getmore");
			string dialog_message = Locale.Get("dialog.message.getmore");

			Dialog.Instance.ShowDialog(dialog_title, dialog_message, eDialogButton.Ok, null);
		}

	}

	public void OnHelp()
	{

	}

	public void OnStartGame()
	{
		StartCoroutine(StartGame());
	}

	IEnumerator StartGame()
	{
		// The animating flag drops repeated start requests made during the wait.
		if (!animating)
		{
            animating = true;
            yield return new WaitForSeconds(animTime);

			// Stops Update handling Escape while the scene is being left.
			sceneEnded = true;
			// Recorded so the next menu scene's Start reopens the matching menu.
			GameSettings.Instance.lastEvent = GameSettings.Instance.GameType == GameType.Career ? GameSettings.LastEvent.Career : GameSettings.LastEvent.QuickRace;


			if (GameSettings.Instance.GameType == GameType.Career)
			{
				PlayerProfile.Instance.DecreaseFuel(false);
			}

			PlayerProfile.Instance.Save();

			Resources.UnloadUnusedAssets();
			System.GC.Collect();

			animating = false;
			Application.LoadLevel("LoadingScene");
		}
	}

}

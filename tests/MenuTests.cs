/*
 * Tests the menu scene by sending clicks, key presses and waits as console lines through
 * GameTest's Run, then checking the current menu, the texts and sprites found by path, or
 * PlayerProfile values. Many checks come after Restart, which reloads the profile from
 * PlayerPrefs, so they prove that a value was saved. Some tests assert on the log text that Run
 * returns.
 */
using System.Collections.Generic;
using Analytics;
using Protection;
using UnityEngine;
using Xunit;

// The menu scene.
public class MenuTests : GameTest
{
	/// <summary>
	/// Looked up on MenuLogic's object at each use, so it follows the scene loaded after a Restart.
	/// </summary>
	static Garage Garage { get { return M.GetComponent<Garage>(); } }

	[Fact]
	public void Start_LanguageScreenFirst_ThenSavedLanguageDailyRewardAndNextBackground()
	{
		// With the prefs file gone, the language screen comes first with bg_02. The next two
		// starts show bg_03 and then bg_01, one step per start with a wrap.
		NewProfile();
		Assert.Equal(InAppManagerState.Ready_W_SKU, InAppManager.Instance.State);
		Assert.Same(M.LanguageSelectorMenu, M.CurrentMenu);
		Assert.Equal("Menu/bg_02", M.BG_Image.sprite.name);
		P.Locale = "hu";
		P.Save();
		Restart();
		Assert.Equal("FŐMENÜ", Text("MainMenu/mm.title.main"));
		// The reward screen shows because NewProfile removed the saved Day. The next start goes to
		// MainMenu although nothing was claimed.
		Assert.Same(M.DailyRewards, M.CurrentMenu);
		Assert.Equal("Menu/bg_03", M.BG_Image.sprite.name);
		Restart();
		Assert.Same(M.MainMenu, M.CurrentMenu);
		Assert.Equal("Menu/bg_01", M.BG_Image.sprite.name);
	}

	[Fact]
	public void MenuNavigation_ScreensStack_EscapeGoesBackAndQuitsFromMain()
	{
		// Garage opens on top of Options, so Escape pops back to Options. OnBackMenu then reaches
		// MainMenu, where Escape asks to quit.
		Run("click MenuLogic MenuLogic.OnShowMenu Options", "click MenuLogic MenuLogic.OnShowMenu Garage");
		Assert.True(Active("Garage"));
		Assert.False(Active("Options"));
		Run("key Escape");
		Assert.True(Active("Options"));
		Assert.False(Active("Garage"));
		Run("click MenuLogic MenuLogic.OnBackMenu");
		Assert.True(Active("MainMenu"));
		Assert.False(EngineHost.QuitRequested);
		Run("key Escape");
		Assert.True(EngineHost.QuitRequested);
	}

	[Fact]
	public void Language_SwitchTranslatesOnTheSpot_AndTheChoiceIsSaved()
	{
		// SwitchLanguage 1 retitles the screen at once. After OnSelect and Restart, the profile
		// holds "hu".
		Run("click MenuLogic MenuLogic.OnShowMenu LanguageSelector", "click LanguageSelector LanguageSelector.SwitchLanguage 1");
		Assert.Equal("NYELV", Text("LanguageSelector/mm.title.language"));
		Run("click LanguageSelector LanguageSelector.OnSelect");
		Restart();
		Assert.Equal("hu", P.Locale);
		Assert.Equal("BEÁLLÍTÁSOK", Text("Options/mm.title.options"));
	}

	[Fact]
	public void DailyReward_TodayAndNextThree_ClaimAddsSavesAndGoesBack()
	{
		// Today's day of the month is never -1, so the reward screen opens. The Restart after the
		// claim proves that the 200 coins were saved.
		ProtectedPlayerPrefs.SetInt("Day", -1);
		Restart();
		DailyRewards d = M.DailyRewards.GetComponent<DailyRewards>();
		Assert.Same(M.DailyRewards, M.CurrentMenu);
		Assert.Equal("200", d.TodayQuantity.text);
		Assert.Equal("COINS", d.TodayName.text);
		Assert.Equal(new[] { "Items/Fuel", "Items/EnginePerformance", "Items/Coins" },
			new[] { d.TomorrowImage.sprite.name, d.DayAfterTomorrowImage.sprite.name, d.AfterTomorrowImage.sprite.name });
		Run("click DailyRewards DailyRewards.ClaimReward");
		Assert.Same(M.MainMenu, M.CurrentMenu);
		Restart();
		Assert.Equal(200, (int)P.Coins);
	}

	[Fact]
	public void Garage_CarsWrap_LockedCarShowsPrice_LockedPaintShownNotRemembered()
	{
		// +1 gives the locked Buggy priced 5000, with Next hidden. Two steps back pass Beetle to
		// Truck, and one step forward returns to Beetle, so the list wraps.
		Run("click MenuLogic MenuLogic.OnShowMenu Garage", "click MenuLogic Garage.OnChangeCar 1");
		Assert.Equal("Buggy", Garage.TopLabel.text);
		Assert.True(Garage.Lock.gameObject.activeSelf);
		Assert.Equal("5000", Garage.LockText.text);
		Assert.False(Garage.Next.gameObject.activeSelf);
		Run("click MenuLogic Garage.OnChangeCar -1", "click MenuLogic Garage.OnChangeCar -1");
		Assert.Equal("Truck", Garage.TopLabel.text);
		Run("click MenuLogic Garage.OnChangeCar 1", "click MenuLogic Garage.OnChangePaint 2");
		Assert.Equal("Beetle", Garage.TopLabel.text);
		// Paint 2 shows chassis_03 on the model, yet LastPainted for car 0 stays 0.
		Assert.Equal("Vehicles/Beetle/chassis_03", Garage.CarHolder.GetComponentInChildren<TextureChanger>().CurrentPaint);
		Assert.Equal(0, P.LastPainted[0]);
	}

	[Fact]
	public void GaragePurchase_DialogThenOkPaysUnlocksAndLogs()
	{
		P.Coins = 6000;
		// OnBuyCar only opens the dialog: coins stay at 6000 until OnOk takes the 5000 price,
		// leaving 1000.
		Run("click MenuLogic MenuLogic.OnShowMenu Garage", "click MenuLogic Garage.OnChangeCar 1", "click MenuLogic Garage.OnBuyCar");
		Assert.True(Active("DialogPanel"));
		Assert.True(Active("CancelButton"));
		Assert.Equal(6000, (int)P.Coins);
		string log = Run("click Dialog Dialog.OnOk");
		Assert.Equal(1000, (int)P.Coins);
		Assert.True(Garage.Next.gameObject.activeSelf);
		Assert.Contains("Flurry event: Buy Car {Car=Buggy", log);
		Restart();
		Assert.True(P.IsCarUnlocked(1));
	}

	[Fact]
	public void StartRace_CareerWithoutFuelOpensFuelShop_ElseSpendsSavesAndLoadsTheMap()
	{
		// Ten DecreaseFuel calls empty the tank (the header shows 10 as the most), so starting
		// career event 2 opens FuelShop.
		for (int i = 0; i < 10; i++) P.DecreaseFuel();
		Run("click Career Career.OnSelect 2", "click MenuLogic Garage.OnStart");
		Assert.Same(M.FuelShop, M.CurrentMenu);
		P.IncreaseFuel(1);
		// The one added unit is spent: the map loads with six vehicles, and the saved Fuel is 0.
		Run("click MenuLogic Garage.OnStart", "wait 1");
		Assert.Equal("SandDunes", G.referenceTerrain.name);
		Assert.Equal(GameMode.Jam, G.GameMode);
		Assert.Equal(6, G.vehicles.Count);
		Assert.Equal(0, ProtectedPlayerPrefs.GetInt("Fuel", -1));
		S.GameType = GameType.QUickRace;
		Restart();
		// The quick race on track 1 loads Hawaii, and Fuel is still 0 afterwards.
		P.LastTrackIndex = 1;
		Run("click MenuLogic MenuLogic.OnShowMenu Garage", "click MenuLogic Garage.OnStart", "wait 1");
		Assert.Equal("Hawaii", G.referenceTerrain.name);
		Assert.Equal(0, (int)P.Fuel);
	}

	[Fact]
	public void MoreGames_DialogWhenThePanelCannotShow()
	{
		Run("click MenuLogic MenuLogic.OnGetMore", "wait 0.2");
		Assert.True(Active("DialogPanel"));
		Assert.Equal("NOT AVAILABLE", Text("DialogTitle"));
	}

	[Fact]
	public void Header_CoinsFuelCountdownAndItsButtons()
	{
		P.Coins = 1234;
		P.DecreaseFuel();
		Run("wait 0.1");
		// Coins are zero-padded to seven digits (1234 gives 0001234). One spent unit leaves 9/10
		// and a FuelText between 19:50 and 19:59.
		Assert.Equal("0001234", Text("Header/Coins"));
		Assert.Equal("Change", Find("Header/Coins").GetComponent<Animator>().LastState);
		Assert.Equal("9/10", Text("FuelAmmount"));
		Assert.Matches("^19:5\\d$", Text("FuelText"));
		Run("click Header Header.OnShop");
		Assert.Same(M.CashShop, M.CurrentMenu);
		Run("click Header Header.OnFuelShop");
		Assert.Same(M.FuelShop, M.CurrentMenu);
		Run("click Header Header.OnSocialButton");
		Assert.True(Active("DialogPanel"));
	}

	[Fact]
	public void Ads_InterstitialAndRewardedVideoLoadAndShow()
	{
		List<string> answers = new List<string>();
		AdvertManager ads = AdvertManager.Instance;
		ads.LoadInterstitial(ok => answers.Add("interstitial " + ok));
		ads.ShowInterstitial();
		ads.LoadRewardVideo(ok => answers.Add("video " + ok));
		ads.ShowRewardVideo(ok => answers.Add("watched " + ok));
		// All three callbacks have fired in order, each with true, before any frame runs.
		Assert.Equal(new[] { "interstitial True", "video True", "watched True" }, answers);
	}

	[Fact]
	public void Analytics_MoreGamesPurchasesAndCareerStartLoggedThroughOneFlurry()
	{
		Assert.Contains("Flurry event: Show More Games", Run("click MenuLogic MenuLogic.OnGetMore", "wait 0.2"));
		P.Coins = 1000;
		string log = Run("click MenuLogic MenuLogic.OnShowMenu Garage", "click MenuLogic Garage.OnBuyPaintJob 1", "click Dialog Dialog.OnOk");
		Assert.Contains("Flurry event: Buy Paintjob {Paintjob=Vehicles/Beetle/chassis_02}", log);
		S.GameType = GameType.Career;
		log = Run("click MenuLogic Garage.OnStart", "wait 1");
		Assert.Contains("Flurry event: Start Career Event {Career Event=Green Cup, GameMode=Race, Player Car=Beetle}", log);
		// Events from both the menu and the loaded map go through a single Flurry object.
		Assert.Single(Object.FindObjectsOfType<Flurry>());
	}
}

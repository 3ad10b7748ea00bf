/*
 * Plays career and quick races to the end, then checks the results, rewards, restarts and the way
 * back to the menu. WinCareerEvent runs a career event against one opponent, leaves the item shop
 * and drives until the race ends. It then returns the voices heard over the next 3.2 seconds, and
 * several facts continue from the state it leaves. Items takes a snapshot of the six item, fuel
 * and coin counts in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Protection;
using UnityEngine;
using Xunit;

// Results, rewards, restart and the way back to the menu.
public class ResultsTests : GameTest
{
	// The player wins the career event against one opponent; returns the voices until the results show.
	static List<eVoices> WinCareerEvent(int careerEvent)
	{
		// The career event's own game mode picks the race type, and a count of 2 means the player
		// plus one opponent.
		Race(CareerSettings.Instance.Career[careerEvent]._GameMode, 2, careerEvent);
		Run("click GameLogic GameLogic.BackFromItemShop");
		Assert.True(Drive(Ended, 90));
		return Voices(3.2f);
	}

	static int[] Items()
	{
		// This order must match the names array in the reward card fact, which indexes both arrays
		// the same way.
		return new int[] { P.ItemPerformanceCount, P.ItemRaceCount, P.ItemJamCount, P.ItemCollectorCount, P.Fuel, P.Coins };
	}

	[Fact]
	public void Results_TableStarsVoicesCareerCoinsStarsUnlocksMapRewardAndCounters()
	{
		List<eVoices> voices = WinCareerEvent(0);
		// The empty Run is used only for the log it returns.
		string log = Run("");
		Assert.Equal(new[] { eVoices.Congratulations, eVoices.You_Win }, voices);
		Assert.Equal("Player", Text("ResultsPanel/Row1/Name"));
		Assert.True(G.ResultsStars[2].gameObject.activeSelf);
		// Winning event 0 gives 1000 coins, three stars, career stage 1 and the Hawaii unlock, and
		// counts one race won.
		Assert.Equal(new object[] { 1000, 3, 1, true, 1 },
			new object[] { (int)P.Coins, P.GetRewardForCareerEvent(0), P.CareerStageUnlocked, P.UnlockedContent.Contains("Hawaii"), P.RacesWon });
		Assert.Contains("Flurry event: Finish Career Event {Career Event=Green Cup, GameMode=Race, Player Car=Beetle, pos=1}", log);
		Assert.True(Active("RewardPanel"));
		Assert.Equal("Hawaii", G.RewardText.text);
		Run("click GameLogic GameLogic.OnRewardNextButton", "wait 0.6");
		Assert.False(Active("RewardPanel"));
		S.GameType = GameType.QUickRace;
		S.laps = 1;
		Race(GameMode.Race, 2);
		// The player reverses until the opponent finishes and only then drives to the end, so this
		// lost quick race leaves RacesWon at 1.
		EngineHost.SetAxis("Vertical", -1);
		Assert.True(Until(() => !G.vehicles[0].isRacing, 90));
		EngineHost.SetAxis("Vertical", 0);
		Assert.True(Drive(Ended, 90));
		Assert.Equal(1, P.RacesWon);
	}

	[Fact]
	public void DoubleReward_ARewardedVideoDoublesTheCareerCoins()
	{
		WinCareerEvent(0);
		Assert.True(G.ResultsCareerRewardDoubler.gameObject.activeSelf);
		Run("click GameLogic GameLogic.OnDoubleReward");
		Assert.Equal(2000, (int)P.Coins);
		// The doubled amount is also stored in protected prefs, not only held in memory.
		Assert.Equal(2000, ProtectedPlayerPrefs.GetInt("Coins", 0));
		Assert.Equal("$2000", G.ResultsCareerRewardText.text);
		Assert.False(G.ResultsCareerRewardDoubler.gameObject.activeSelf);
	}

	[Fact]
	public void RewardCards_APodiumCardGivesItsItem_ThenTheResults()
	{
		WinCareerEvent(0);
		Run("click GameLogic GameLogic.OnRewardNextButton", "wait 0.6");
		Assert.True(Active("RewardCardsPanel"));
		int[] items = Items();
		Run("click RewardCardsPanel Rewardcards.OnCardClick 2");
		// The card text is a count and an item name, split at the first space. The name is looked
		// up among the localized names to find which counter should rise by that count.
		string[] won = G.RewardCardsPanel.GetComponent<Rewardcards>().itemName.text.Split(' ', 2);
		string[] names = new[] { "engine", "race", "jam", "collector", "fuel", "coins" }.Select(n => Locale.Get("item." + n + ".name")).ToArray();
		items[Array.IndexOf(names, won[1])] += int.Parse(won[0]);
		Assert.Equal(items, Items());
		Assert.True(Active("RewardCardsPanel/NextButton"));
		Run("click GameLogic GameLogic.OnReawrdCardNextButton");
		Assert.False(Active("RewardCardsPanel"));
		Assert.True(Active("ResultsPanel") && Active("Header"));
	}

	[Fact]
	public void Restart_QuickRaceFree_CareerCostsFuel_FuelPanelWithoutIt()
	{
		Race(GameMode.Race);
		Until(Racing, 5);
		// Restarting a quick race costs no fuel, so fuel stays at 10.
		Run("click GameLogic GameLogic.OnRestart true", "wait 0.6");
		Assert.Equal(GameState.Starting, G.GameState);
		Assert.Equal(10, (int)P.Fuel);
		Race(GameMode.Race, 2, 0);
		Run("click GameLogic GameLogic.BackFromItemShop");
		Until(Racing, 5);
		// Restarting a career race costs one fuel, 10 → 9, and returns to the item shop.
		Run("click GameLogic GameLogic.OnPause", "click GameLogic GameLogic.OnRestart true", "wait 0.6");
		Assert.Equal(9, (int)P.Fuel);
		Assert.Equal(GameState.ItemShopping, G.GameState);
		// Nine more spends empty the tank, so the restart opens the fuel panel and the game stays
		// in the shop.
		for (int i = 0; i < 9; i++) P.DecreaseFuel();
		Run("click GameLogic GameLogic.OnRestart true");
		Assert.True(Active("FuelPanel"));
		Assert.Equal(GameState.ItemShopping, G.GameState);
	}

	[Fact]
	public void BackToMenu_ThroughLoadingScene_CreditsAfterTheLastCareerEvent()
	{
		for (int i = 0; i < 4; i++) P.SetRewardForCareerEvent(i, 1);
		Run("click Career Career.OnSelect 4", "click MenuLogic Garage.OnStart", "wait 1", "click GameLogic GameLogic.BackFromItemShop");
		Assert.True(Drive(Ended, 90));
		// After event 4 the menu opens on the credits with loadmenu false. After event 0 it opens
		// on the career menu, and after a quick race on the quick race menu.
		Run("click GameLogic GameLogic.OnMenu", "wait 1");
		Assert.NotNull(M);
		Assert.False(S.loadmenu);
		Assert.Same(M.CreditsMenu, M.CurrentMenu);
		Run("click Career Career.OnSelect 0", "click MenuLogic Garage.OnStart", "wait 1", "click GameLogic GameLogic.OnMenu", "wait 1");
		Assert.Same(M.CarrerMenu, M.CurrentMenu);
		Run("set GameSettings GameSettings.GameType QUickRace", "click MenuLogic Garage.OnStart", "wait 1", "click GameLogic GameLogic.OnMenu", "wait 1");
		Assert.Same(M.QuickRaceMenu, M.CurrentMenu);
	}
}

/*
 * Checks the profile and billing through xunit facts that set stored values or buy products, then
 * assert what survives a restart or what the purchase callbacks report. Profile values are written
 * through properties, persisted with Save and read back after Restart. Some facts write
 * PlayerPrefs or ProtectedPlayerPrefs directly to set up state before the restart loads it.
 * Billing facts go through InAppManager.Instance, with GoogleIAB.paid switching between failed and
 * successful purchases. They collect every callback result in one list, so the assertion checks
 * the order of the results as well as their values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Protection;
using UnityEngine;
using Xunit;

// The profile and in-app purchases, and the rules of the profile: fuel, protected prefs, career stars and unlocks,
// purchases, daily rewards and billing.
public class ProfileTests : GameTest
{
	[Fact]
	public void Profile_RestartKeepsEverything_UnitsFollowTheChoice_ResetControls()
	{
		P.Coins = 777;
		P.DecreaseFuel();
		P.ItemJamCount = 4;
		P.UnlockedContent.Add("Hawaii");
		P.SetRewardForCareerEvent(0, 2);
		P.MetricSystem = false;
		P.MusicVolume = 0.3f;
		P.LastPainted[0] = 1;
		P.RacesWon = 3;
		P.GatesCollected = 12;
		P.PinsCollected = 7;
		P.Save();
		Restart();
		// One DecreaseFuel leaves 9, so fuel starts full at 10 here; every listed value must come
		// back unchanged after Save and Restart.
		Assert.Equal(new object[] { 777, 9, 4, true, 2, false, 0.3f, 1, 3, 12, 7 },
			new object[] { (int)P.Coins, (int)P.Fuel, (int)P.ItemJamCount, P.UnlockedContent.Contains("Hawaii"), P.GetRewardForCareerEvent(0), P.MetricSystem, P.MusicVolume, P.LastPainted[0], P.RacesWon, P.GatesCollected, P.PinsCollected });
		// With metric off, 10 reads "22 MPH" and 100 reads "328ft"; metric gives 36 km/h and 100m.
		// These match 10 × 3.6 = 36 and 10 × 2.237 ≈ 22, and 100 m ≈ 328 ft.
		Assert.Equal("22 MPH", P.GetSpeed(10));
		Assert.Equal("328ft", P.GetDistance(100));
		// ResetControls brings back metric units and a music volume of 0.8, and the second Restart
		// shows that this reset was saved.
		P.ResetControls();
		Restart();
		Assert.Equal("36 km/h", P.GetSpeed(10));
		Assert.Equal("100m", P.GetDistance(100));
		Assert.Equal(0.8f, P.MusicVolume);
	}

	[Fact]
	public void InAppPurchase_InitThenPaidPurchaseAndConsume()
	{
		InAppManager iap = InAppManager.Instance;
		Assert.Equal(InAppManagerState.Ready_W_SKU, iap.State);
		Assert.Equal(Shop.SkusAndroid, iap.Skus.ConvertAll(s => s.productId));
		// paid has to be set before PurchaseProduct, or the purchase fails as in the billing rules
		// fact.
		GoogleIAB.paid = true;
		List<object> answers = new List<object>();
		iap.PurchaseProduct("coins_small", r => answers.Add(r));
		iap.ConsumeProduct("coins_small", ok => answers.Add(ok));
		// The list is checked right after both calls, so each callback must already have run, in
		// call order.
		Assert.Equal(new object[] { PurchaseResponse.RESULT_OK, true }, answers);
	}

	[Fact]
	public void Rules_Billing_UnpaidFails_UnownedConsumeFails_SecondPurchaseAlreadyOwned()
	{
		InAppManager iap = InAppManager.Instance;
		List<object> answers = new List<object>();
		// Without paid the purchase fails and nothing is owned, so the consume that follows
		// reports false.
		iap.PurchaseProduct("coins_large", r => answers.Add(r));
		iap.ConsumeProduct("coins_large", ok => answers.Add(ok));
		GoogleIAB.paid = true;
		iap.PurchaseProduct("coins_large", r => answers.Add(r));
		// Buying the same product again before consuming it gives ITEM_ALREADY_OWNED; the consume
		// afterwards still succeeds.
		iap.PurchaseProduct("coins_large", r => answers.Add(r));
		iap.ConsumeProduct("coins_large", ok => answers.Add(ok));
		Assert.Equal(new object[] { PurchaseResponse.RESULT_FAIL, false, PurchaseResponse.RESULT_OK, PurchaseResponse.RESULT_ITEM_ALREADY_OWNED, true }, answers);
	}

	[Fact]
	public void Rules_Fuel_EachSpendQueuesAReload20MinutesAfterThePrevious_NoneBelowZero()
	{
		// Eleven spends from a full 10: the eleventh leaves fuel at 0 and queues no eleventh
		// reload, which is why there are only ten entries.
		for (int i = 0; i < 11; i++) P.DecreaseFuel();
		Assert.Equal(0, (int)P.Fuel);
		P.Save();
		// Save writes the reload queue as comma-separated DateTime ticks under FuelReloadTimes.
		long[] ticks = PlayerPrefs.GetString("FuelReloadTimes").Split(',').Select(long.Parse).ToArray();
		Assert.Equal(10, ticks.Length);
		// The first reload is due 20 minutes after the first spend, and each later one 20 minutes
		// after the one before it, not after its own spend.
		Assert.InRange((new DateTime(ticks[0]) - DateTime.Now).TotalMinutes, 19.9, 20);
		for (int i = 1; i < ticks.Length; i++) Assert.Equal(TimeSpan.FromMinutes(20).Ticks, ticks[i] - ticks[i - 1]);
	}

	[Fact]
	public void Rules_Fuel_ReloadTimesPassedWhileAwayRefillOnLoad()
	{
		ProtectedPlayerPrefs.SetInt("Fuel", 6);
		DateTime now = DateTime.Now;
		// Three of the four reload times are already past, so loading gives 6 + 3 = 9. The
		// remaining time, 10 minutes ahead, becomes NextFuelLevel, and the label shows 9/10.
		PlayerPrefs.SetString("FuelReloadTimes", string.Join(",", new[] { -50, -30, -10, 10 }.Select(m => now.AddMinutes(m).Ticks)));
		Restart();
		Assert.Equal(9, (int)P.Fuel);
		Assert.InRange(P.NextFuelLevel.TotalMinutes, 9.8, 10);
		Assert.Equal("9/10", Text("FuelAmmount"));
	}

	[Fact]
	public void Rules_ProtectedPrefs_PlainValueReadOnceThenKeptProtected_HandEditReadsAsMissing()
	{
		// A plain int under the key is read once on load and then kept in protected form.
		PlayerPrefs.SetInt("Coins", 500);
		Restart();
		Assert.Equal(500, (int)P.Coins);
		P.ItemJamCount = 3;
		P.Save();
		// Once the value is stored protected, a hand-written plain Coins is ignored, so coins stay
		// at 500.
		PlayerPrefs.SetInt("Coins", 9999);
		Restart();
		Assert.Equal(500, (int)P.Coins);
		Assert.Equal(3, (int)P.ItemJamCount);
		string file = EngineHost.PlayerPrefsPath;
		Dictionary<string, string[]> stored = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(file));
		// The protected entry is the one whose key contains ItemJamCount without being equal to
		// it. Changing the end of its second string makes the stored value read as missing, so the
		// count comes back as 0.
		string key = stored.Keys.Single(k => k != "ItemJamCount" && k.Contains("ItemJamCount"));
		stored[key][1] = stored[key][1].Substring(0, stored[key][1].Length - 1) + "30";
		File.WriteAllText(file, JsonSerializer.Serialize(stored));
		EngineHost.PlayerPrefsPath = file;
		Restart();
		Assert.Equal(0, (int)P.ItemJamCount);
	}

	[Fact]
	public void Rules_CareerStars_KeepTheBest_UnlocksFollowEachMapsUnlockEvent()
	{
		// A lower star count does not replace a higher one: 3, then 1, keeps 3. The total is 3 + 2
		// = 5.
		P.SetRewardForCareerEvent(0, 3);
		P.SetRewardForCareerEvent(0, 1);
		P.LastPlayedCareerLevel = 3;
		P.SetRewardForCareerEvent(3, 2);
		Assert.Equal(new[] { 3, 0, 0, 2 }, Enumerable.Range(0, 4).Select(P.GetRewardForCareerEvent));
		Assert.Equal(5, P.GetStars());
		// The unlocks for an event are handed out once, so asking a second time returns none.
		Assert.Equal(new[] { "Hawaii", "SandDunes" }, P.UnlockItemsForCareerEvent(1).Select(u => u.Value));
		Assert.Empty(P.UnlockItemsForCareerEvent(1));
		Assert.Equal("RedRock3", P.UnlockItemsForCareerEvent(2).Single().Value);
	}

	[Fact]
	public void Rules_Purchase_TooFewCoins_NothingBought_GarageGivesOnlyADialog()
	{
		P.Coins = 100;
		// With 100 coins both unlocks return false, and coins and lock state stay untouched.
		Assert.False(P.UnlockCar(1));
		Assert.False(P.UnlockPaintJob(0, 1));
		Assert.Equal(100, (int)P.Coins);
		Assert.False(P.IsCarUnlocked(1));
		Run("click MenuLogic MenuLogic.OnShowMenu Garage", "click MenuLogic Garage.OnBuyPaintJob 1");
		Assert.Equal("You do not have enough coins.", Text("DialogMessage"));
		// The not-enough-coins dialog offers OK only, and after OK the paint job is still locked.
		Assert.False(Active("CancelButton"));
		Run("click Dialog Dialog.OnOk");
		Assert.Equal(100, (int)P.Coins);
		Assert.True(M.GetComponent<Garage>().Paint[1].Locked);
	}

	[Fact]
	public void Rules_DailyReward_WeekMultiplierGrowsToThreeAndItemsWrap()
	{
		// Each pass stores a day count, sets Day to -1 and restarts. Today's quantity then reads
		// 400 on day 7 and 3 on day 27.
		foreach ((int day, string quantity) in new[] { (7, "400"), (27, "3") })
		{
			ProtectedPlayerPrefs.SetInt("DayCount", day);
			ProtectedPlayerPrefs.SetInt("Day", -1);
			Restart();
			Assert.Equal(quantity, M.DailyRewards.GetComponent<DailyRewards>().TodayQuantity.text);
		}
		DailyRewards d = M.DailyRewards.GetComponent<DailyRewards>();
		Assert.Equal(new[] { "Items/Coins", "Items/Fuel", "Items/EnginePerformance" },
			new[] { d.TomorrowImage.sprite.name, d.DayAfterTomorrowImage.sprite.name, d.AfterTomorrowImage.sprite.name });
		// Claiming on day 27 adds the shown quantity, 3, to the collector item count.
		Run("click DailyRewards DailyRewards.ClaimReward");
		Assert.Equal(3, (int)P.ItemCollectorCount);
	}
}

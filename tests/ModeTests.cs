/*
 * Tests the game modes by loading a race through GameTest's Race, driving the player with Drive
 * (which steers toward the current target) or with a fixed axis, then checking scores, labels and
 * game state. Results-panel texts are read four seconds after the race ends. A career event number
 * picks the map, and an item count set beforehand makes the item usable in the item shop.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// The game modes, result ties and spline travel.
public class ModeTests : GameTest
{
	/// <summary>
	/// Used only where row 1 holds a number. Knockout's WINNER text would not parse.
	/// </summary>
	static int Row1Score() { return int.Parse(Text("ResultsPanel/Row1/Score")); }

	[Fact]
	public void Knockout_TheLastOfALapIsOut_WinnerAndKoInResults()
	{
		Race(GameMode.Knockout, 2);
		Assert.True(Drive(Ended));
		// vehicles[0] is the opponent here: it is knocked out, and the player heads the results.
		Assert.True(G.vehicles[0].KnockedOut);
		Run("wait 4");
		Assert.Equal(new[] { "Player", "WINNER", "KO" }, new[] { Text("ResultsPanel/Row1/Name"), Text("ResultsPanel/Row1/Score"), Text("ResultsPanel/Row2/Score") });
		Assert.Equal(1, P.RacesWon);
		Race(GameMode.Knockout, 2);
		// Holding Vertical at -1 keeps the player back until the opponent reaches lap 2. The
		// player is then knocked out, and RacesWon stays 1.
		EngineHost.SetAxis("Vertical", -1);
		Assert.True(Until(() => G.vehicles[0].currentLap == 2, 90));
		EngineHost.SetAxis("Vertical", 0);
		Assert.True(Drive(Ended));
		Assert.True(G.PlayerVehicle.KnockedOut);
		Assert.Equal(1, P.RacesWon);
	}

	[Fact]
	public void AToB_PercentageOfTheWay_FinishAndResults()
	{
		Race(GameMode.ABRace, 2);
		Until(Racing, 5);
		Assert.True(Drive(() => G.PlayerVehicle.DistanceTraveled > 0.5f));
		// Past half the way, the label reads about 50%, checked as 49 to 55.
		Assert.InRange(int.Parse(G.TopInfoLabel.text.TrimEnd('%')), 49, 55);
		Assert.True(Drive(Ended));
		Run("wait 4");
		Assert.Equal("100%", G.TopInfoLabel.text);
		Assert.True(Active("ResultsPanel"));
		Assert.Equal("Player", Text("ResultsPanel/Row1/Name"));
	}

	[Fact]
	public void Jam_GatesScore_LuckyGatesCountTwice_FirstToTheTargetWins()
	{
		P.ItemJamCount = 1;
		Race(GameMode.Jam, 2, 2);
		Run("click ItemPanel ItemShop.OnButtonClick item3/UseButton", "click GameLogic GameLogic.BackFromItemShop");
		Until(Racing, 5);
		Transform gate = G.PlayerVehicle.Target;
		Vector3 spot = gate.position;
		// The used item makes the first gate worth 2. The same gate Transform then moves to a new
		// spot.
		Assert.True(Drive(() => G.PlayerVehicle.Score > 0, 30));
		Assert.Equal(2, G.PlayerVehicle.Score);
		Assert.NotEqual(spot, gate.position);
		Assert.True(Drive(Ended, 120));
		Run("wait 4");
		Assert.True(Row1Score() >= 5);
		Assert.Equal(G.vehicles.Count, G.Positions.Count);
	}

	[Fact]
	public void Collector_PickupsScore_MagnetPullsThem_FirstToTheTargetWins()
	{
		P.ItemCollectorCount = 1;
		Race(GameMode.Collector, 2, 3);
		Run("click ItemPanel ItemShop.OnButtonClick item3/UseButton", "click GameLogic GameLogic.BackFromItemShop");
		GameModeCollector mode = G.GetComponent<GameModeCollector>();
		bool pulled = false;
		Assert.True(Drive(() =>
		{
			// A pickup more than 0.5 from every checkpoint has left its spawn spot, which counts
			// as pulled.
			pulled |= mode.Collectibles.Any(c => mode.Checkpoints.Min(s => Vector3.Distance(s, c.transform.position)) > 0.5f);
			return Ended();
		}, 120));
		Assert.True(pulled);
		Assert.True(G.PlayerVehicle.Score > 0);
		Run("wait 4");
		Assert.True(Row1Score() >= 5);
	}

	[Fact]
	public void Freeride_NoScoreNoEnd_CompassPointsAtTheNextSpot()
	{
		Race(GameMode.Freeride, 1);
		Until(Racing, 5);
		Transform[] spots = G.GetComponent<GameModeFreeRide>().Checkpoints;
		Assert.Same(spots[0], G.PlayerVehicle.Target);
		Assert.False(Active("TopInfo") || Active("Position1"));
		// Reaching the first spot moves the target to the next one, and the arrow then points at
		// it within one degree.
		Assert.True(Drive(() => G.PlayerVehicle.Target == spots[1], 20));
		Run("wait 0.1");
		Assert.InRange(Vector3.Angle(G.WorldArrow.transform.forward, spots[1].position - G.WorldArrow.transform.position), 0, 1);
		Drive(() => false, 30);
		Assert.True(Racing());
		Assert.Equal(0, G.PlayerVehicle.Score);
	}

	[Fact]
	public void Rules_Results_EqualScoresRankedByTheEarlierLastPickup()
	{
		// A target of 50 keeps the race going while scores are set by hand. With equal scores of
		// 2, the earlier lastPickupTime (3) ranks above the later one (5).
		S.targetScore = 50;
		Race(GameMode.Jam, 3);
		Until(Racing, 5);
		Driver late = G.vehicles[0], early = G.vehicles[1];
		late.Score = early.Score = 2;
		late.lastPickupTime = 5;
		early.lastPickupTime = 3;
		G.PlayerVehicle.Score = 1;
		Run("wait 0.1");
		Assert.Equal(new[] { early.identifier, late.identifier }, new[] { Text("Position1/Name"), Text("Position2/Name") });
		G.GameOver();
		Run("wait 4");
		Assert.Equal(new[] { early.identifier, late.identifier, "Player" },
			new[] { Text("ResultsPanel/Row1/Name"), Text("ResultsPanel/Row2/Name"), Text("ResultsPanel/Row3/Name") });
	}

	[Fact]
	public void Rules_SplineTravel_DistanceGrowsAlongTheTrack_OneLapIsOne()
	{
		Race(GameMode.Race, 2);
		Until(Racing, 5);
		Driver player = G.PlayerVehicle;
		Drive(() => false, 1);
		// Each second of driving must add more than 0.02 to DistanceTraveled. When lap 2 begins,
		// it is near 1, so one lap counts as 1.
		for (int i = 0; i < 12; i++)
		{
			float before = player.DistanceTraveled;
			Drive(() => false, 1);
			Assert.True(player.DistanceTraveled > before + 0.02f);
		}
		Assert.True(Drive(() => player.currentLap == 2));
		Assert.InRange(player.DistanceTraveled, 0.93f, 1.03f);
		Assert.InRange(G.vehicles[0].DistanceTraveled, 0.5f, 1);
	}
}

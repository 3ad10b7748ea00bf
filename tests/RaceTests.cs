/*
 * Plays race scenes through xunit facts that start a race with Race, advance it with Run commands,
 * Until, Drive and Voices, and then check scene objects, vehicles and game state. Race takes a
 * game mode and optionally a vehicle count and a career event. When a career event is given, the
 * race first stops in the item shop; otherwise it goes straight to the countdown. Run takes text
 * commands such as click, key, focus and wait, while Active and Text read scene objects by path.
 * Flat drops the height so that positions and directions compare on the ground plane only.
 */
using System.Collections.Generic;
using System.Linq;
using FMOD.Studio;
using UnityEngine;
using Xunit;

// The race scene.
public class RaceTests : GameTest
{
	static Vector3 Flat(Vector3 v) { return new Vector3(v.x, 0, v.z); }

	[Fact]
	public void RaceStart_QualityTilesVehiclesSpawnPointsModeAndCountdown()
	{
		// Low quality is set in prefs before Restart, so the race loads with bloom, rain and
		// camera effects off.
		PlayerPrefs.SetInt("Quality", (int)QualityGame.Low);
		Restart();
		S.opponents = OpponentsType.Same;
		Race(GameMode.Race, 4);
		Assert.False(Camera.main.GetComponent<Bloom>().enabled);
		Assert.False(Active("Rain") || Active("Rain_coll") || Active("Camera_Effects"));
		for (int i = 0; i < 9; i++)
		{
			// Each of the nine tiles, GreenFields0 to GreenFields8, needs a mesh and at least one
			// Tree_Slice_ child.
			GameObject tile = Find("GameLogic/GreenFields" + i);
			Assert.NotNull(tile.GetComponent<MeshFilter>());
			Assert.Contains(tile.transform.Cast<Transform>(), t => t.name.StartsWith("Tree_Slice_"));
		}
		List<Driver> cars = G.vehicles;
		Assert.Equal(4, cars.Count);
		// The player is added last, so with 4 vehicles it is at index 3. The first three are
		// opponents whose identifiers come from the driver name list.
		Assert.Same(G.PlayerVehicle, cars[3]);
		Assert.Equal(4, cars.Select(c => c.identifier).Distinct().Count());
		Assert.All(cars.Take(3), c => Assert.Contains(c.identifier, S.AllDirverNames.Select(n => n.Name)));
		string paint = cars[3].GetComponentInChildren<TextureChanger>().CurrentPaint;
		// No opponent may share the player's paint.
		Assert.DoesNotContain(paint, cars.Take(3).Select(c => c.GetComponentInChildren<TextureChanger>().CurrentPaint));
		Transform grid = G.referenceTerrain.transform.Find("Race/0/SpawnPoints/Grid");
		for (int i = 0; i < 4; i++)
			Assert.True(Vector3.Distance(grid.GetChild(i).position - new Vector3(250, 0, 250), cars[i].transform.position) < 2);
		Assert.NotNull(G.GetComponent<GameModeCircuitRace>());
		Assert.Equal(GameState.Starting, G.GameState);
		Assert.True(Active("CountDownPanel"));
	}

	[Fact]
	public void ItemShop_BuyOneOrTen_CashPanelWhenShort_UseReturn_LeaveAppliesEngineAndCountsDown()
	{
		P.Coins = 2000;
		// Career event 0 sends the race into the item shop before the countdown.
		Race(GameMode.Race, 2, 0);
		Assert.Equal(GameState.ItemShopping, G.GameState);
		Run("click ItemPanel ItemShop.OnBuyItem1 false", "click ItemPanel ItemShop.OnBuyItem1 true");
		// One item costs 200, as the label shows, so buying one and then ten leaves 2000 − 200 −
		// 1600 = 200, and the counter reads 1 + 10 = 11.
		Assert.Equal(200, (int)P.Coins);
		Assert.Equal("11", Text("item1/CounterBg/Counter"));
		Assert.Equal("BUY 1\n$200", Text("item1/Buy1/mm.buy1"));
		// 200 coins are not enough for ten of item 3, so the cash panel replaces the item panel
		// until BackFromCashPanel.
		Run("click ItemPanel ItemShop.OnBuyItem3 true");
		Assert.True(Active("CashPanel"));
		Assert.False(Active("ItemPanel"));
		Run("click GameLogic GameLogic.BackFromCashPanel");
		// The use button toggles: two clicks select and unselect, so the count stays 11. The third
		// click selects, and the count drops to 10.
		Run("click ItemPanel ItemShop.OnButtonClick item1/UseButton", "click ItemPanel ItemShop.OnButtonClick item1/UseButton");
		Assert.Equal(11, (int)P.ItemPerformanceCount);
		Run("click ItemPanel ItemShop.OnButtonClick item1/UseButton");
		Assert.Equal(10, (int)P.ItemPerformanceCount);
		// Leaving the shop applies the selected engine item as a torque modifier of 1.5 and starts
		// the countdown.
		Run("click GameLogic GameLogic.BackFromItemShop");
		Assert.Equal(1.5f, G.PlayerVehicle.GetComponent<Powertrain>().EngineTorqueMod);
		Assert.Equal(GameState.Starting, G.GameState);
		Assert.True(Active("CountDownPanel"));
	}

	[Fact]
	public void Countdown_ThreeTwoOneGoWithVoices_ThenTheRaceHud()
	{
		Race(GameMode.Race);
		List<string> shown = new List<string>();
		List<eVoices> voices = Voices(4, () =>
		{
			// A label is recorded only when it differs from the last one recorded, so a digit
			// shown over many frames counts once.
			if (G.CountDownPanel.gameObject.activeSelf && (shown.Count == 0 || shown[shown.Count - 1] != G.CountDownLabel.text)) shown.Add(G.CountDownLabel.text);
		});
		Assert.Equal(new[] { "3", "2", "1", "GO!" }, shown);
		Assert.Equal(new[] { eVoices.Three, eVoices.Two, eVoices.One, eVoices.Go }, voices);
		Assert.True(Racing());
		Assert.False(Active("CountDownPanel"));
		Assert.True(Active("PauseButton") && Active("RescueButton") && Active("SpeedPanel") && Active("CompassPanel"));
	}

	[Fact]
	public void Race_WrongCheckpoint_CheckpointsInOrder_LapsGapsFinishAndResults()
	{
		// With two laps, the final-lap message follows once lap one is complete.
		S.laps = 2;
		Race(GameMode.Race, 3);
		Until(Racing, 5);
		Driver player = G.PlayerVehicle;
		// Full reverse shows the wrong-checkpoint sign while no checkpoint is counted yet (-1).
		EngineHost.SetAxis("Vertical", -1);
		Assert.True(Until(() => Active("WrongCheckpoint"), 5));
		Assert.Equal(-1, player.LastCheckpointIndex);
		EngineHost.SetAxis("Vertical", 0);
		Assert.True(Drive(() => player.LastCheckpointIndex == 3));
		Assert.Equal(1, player.currentLap);
		// The leader's gap column shows ---, and the car behind shows its distance back as +Nm.
		Assert.Equal("---", Text("PositionsLabel/Position1/Score"));
		Assert.Matches("^\\+\\d+m$", Text("PositionsLabel/Position2/Score"));
		Assert.True(Drive(() => Active("IngameMessage")));
		Assert.Equal("Final lap", G.IngameMessageText.text);
		Assert.True(Drive(Ended));
		// The log returned by the wait must contain the analytics line for finishing first in a
		// quick race.
		string log = Run("wait 4");
		Assert.True(Active("ResultsPanel"));
		Assert.Equal("Player", Text("ResultsPanel/Row1/Name"));
		// Result times have the form 00:ss.fff.
		Assert.Matches("^00:\\d\\d\\.\\d{3}$", Text("ResultsPanel/Row3/Score"));
		Assert.Contains("Flurry event: Finish Quick Race {GameMode=Race, Player Car=Beetle, pos=1}", log);
	}

	[Fact]
	public void PauseAndResume_ButtonEscapeAndLosingFocus()
	{
		Race(GameMode.Race);
		Until(Racing, 5);
		Run("click GameLogic GameLogic.OnPause");
		// Time and position are read right after pausing and must stay the same through a
		// one-second wait.
		float time = G.PlayerVehicle.time;
		Vector3 at = G.PlayerVehicle.transform.position;
		Run("wait 1");
		Assert.Equal(GameState.Paused, G.GameState);
		Assert.Equal(time, G.PlayerVehicle.time);
		Assert.Equal(at, G.PlayerVehicle.transform.position);
		Assert.True(Active("PausePanel"));
		Assert.False(Active("InputHolder"));
		// Escape resumes the race with time scale back at 1, and losing focus pauses it again.
		Run("key Escape", "wait 0.6");
		Assert.True(Racing());
		Assert.Equal(1, Time.timeScale);
		Assert.False(Active("PausePanel"));
		Run("focus false");
		Assert.Equal(GameState.Paused, G.GameState);
	}

	[Fact]
	public void Camera_TheButtonCyclesThreeCameras()
	{
		Race(GameMode.Race, 1);
		Until(Racing, 5);
		CarCamera camera = G.PlayerVehicle.GetComponentInChildren<CarCamera>();
		List<object> seen = new List<object>();
		for (int i = 0; i < 3; i++)
		{
			Run("click GameLogic GameLogic.OnCameraChange");
			seen.Add(camera.Type);
			// The camera height over the car, rounded to one decimal, tells the views apart: 12
			// for Top, 1.2 for Inside and 3 for Chase, in that order from the first click.
			seen.Add((float)System.Math.Round(Camera.main.transform.position.y - G.PlayerVehicle.transform.position.y, 1));
		}
		Assert.Equal(new object[] { CarCamera.CameraType.Top, 12f, CarCamera.CameraType.Inside, 1.2f, CarCamera.CameraType.Chase, 3f }, seen);
	}

	[Fact]
	public void RacePanels_CashAndFuelPanelsOpenAndClose_EscapeClosesThem()
	{
		Race(GameMode.Race, 2, 0);
		// The cash panel hides the item panel and Escape brings it back. Closing the fuel panel
		// leaves the results panel showing, and the header's fuel shop opens the fuel panel over
		// it.
		Run("click Header Header.OnShop");
		Assert.True(Active("CashPanel"));
		Assert.False(Active("ItemPanel"));
		Run("key Escape");
		Assert.False(Active("CashPanel"));
		Assert.True(Active("ItemPanel"));
		Run("click GameLogic GameLogic.ShowFuelPanel");
		Assert.True(Active("FuelPanel") && Active("Header"));
		Run("key Escape");
		Assert.False(Active("FuelPanel"));
		Assert.True(Active("ResultsPanel"));
		Run("click Header Header.OnFuelShop");
		Assert.True(Active("FuelPanel"));
		Assert.False(Active("ResultsPanel"));
	}

	[Fact]
	public void Rescue_ButtonPutsTheCarOnTheRoadFacingItsCheckpoint_StuckOpponentRescuesItself()
	{
		Race(GameMode.Race);
		Until(Racing, 5);
		Run("wait 3");
		Driver player = G.PlayerVehicle;
		Run("click InputManager InputManager.Rescue true");
		// a and b are the previous and next targets. The car's distance from line a→b is its
		// offset from a minus the projection along the line, and it must be at most 0.5.
		Vector3 a = Flat(player.prevTarget.position), b = Flat(player.Target.position), car = Flat(player.transform.position);
		Vector3 along = (b - a).normalized;
		Assert.InRange((car - a - along * Vector3.Dot(car - a, along)).magnitude, 0, 0.5f);
		// The rescued car also has to face the next target within 2 degrees.
		Assert.InRange(Vector3.Angle(Flat(player.transform.forward), b - car), 0, 2);
		Driver opponent = G.vehicles[0];
		// Rolling an opponent 180 degrees puts it on its roof; within 5 seconds it must be upright
		// again, with up.y above 0.9.
		opponent.transform.rotation = Quaternion.Euler(0, 0, 180);
		Assert.True(Until(() => opponent.transform.up.y > 0.9f, 5));
	}

	[Fact]
	public void CatchUp_OpponentsLevelsFollowTheirGapToThePlayer()
	{
		Race(GameMode.Race, 3);
		Until(Racing, 5);
		List<Driver> opponents = G.vehicles.Take(2).ToList();
		Drive(() => false, 1);
		// One second in, both opponents lead, and each has dropped below its base level.
		Assert.All(opponents, opponent => Assert.True(opponent.DistanceTraveled > G.PlayerVehicle.DistanceTraveled && opponent.currentLevel < opponent.baseLevel));
		// After 14 more seconds the player leads both. The opponent furthest behind gets the
		// higher level, and even the nearer one sits above its base.
		Drive(() => false, 14);
		opponents = opponents.OrderBy(d => d.DistanceTraveled).ToList();
		Assert.True(G.PlayerVehicle.DistanceTraveled > opponents[1].DistanceTraveled + 0.1f);
		Assert.True(opponents[0].currentLevel > opponents[1].currentLevel);
		Assert.True(opponents[1].currentLevel > opponents[1].baseLevel);
	}

	[Fact]
	public void SoundAndScenery_MusicAmbientFadeGuiSoundTurbineAndLookAtCamera()
	{
		Race(GameMode.Race, 1);
		EventInstance music = StudioSystem.Events.Last(e => e.path.StartsWith("event:/Music/"));
		Assert.True(music.playing);
		// Music plays at 0.8, the default volume that ResetControls restores in the profile facts.
		Assert.Equal(0.8f, music.volume);
		EventInstance wind = StudioSystem.Events.Last(e => e.path == "event:/Ambient/Wind");
		Assert.True(wind.playing);
		Assert.Equal(0.6f, wind.parameters["Strength"].value);
		Until(Racing, 5);
		Run("click GameLogic GameLogic.OnPause", "wait 1");
		// Pausing fades the wind to between 0.25 and 0.35.
		Assert.InRange(wind.volume, 0.25f, 0.35f);
		Run("click GUISounds MenuSound.PlayEvent 2");
		EventInstance gui = StudioSystem.Events.Last(e => e.path == "event:/GUI");
		Assert.True(gui.playing);
		// The number passed to PlayEvent becomes the GUI_Event parameter.
		Assert.Equal(2f, gui.parameters["GUI_Event"].value);
		// A turbine animation time inside 0.001 to 1.5 shows that the animation has started.
		Assert.InRange(Find("WindTurbine").GetComponent<Animation>()["Take 001"].time, 0.001f, 1.5f);
		Transform look = Find("StartCamera").transform;
		// The start camera aims at the start line within half a degree.
		Assert.InRange(Vector3.Angle(look.forward, Find("StartLine").transform.position - look.position), 0, 0.5f);
	}
}

/*
 * Builds one race scene around the terrain that Track.Build returns for the map name, and wires
 * its parts into public fields of GameLogic. The HUD, the result and shop panels, the sounds and a
 * Dialog are children of the GameLogic object. Input, the cameras, the compass rig and the scenery
 * are separate root objects. Most panels start inactive through Make.Off and stay hidden until
 * something turns them on. BuildHud, BuildPanels and BuildItemShop each fill their share of those
 * fields.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// A race scene (GreenFields, Hawaii, RedRock3, SandDunes): the game logic with its UI, the input, the
	/// camera, the sound and scenery objects, and the reference terrain named after the map, which holds each
	/// mode's checkpoints, objects, spawn points and spline (Knockout uses Race's).
	/// </summary>
	public static class RaceScene
	{
		public static void Build(string map)
		{
			// The terrain is built first, so its object exists when GameLogic receives it as
			// referenceTerrain.
			GameObject terrain = Track.Build(map);

			GameLogic logic = new GameObject("GameLogic").AddComponent<GameLogic>();
			logic.referenceTerrain = terrain;
			BuildHud(logic);
			BuildPanels(logic);
			logic.GUISounds = Make.Add<MenuSound>("GUISounds", logic.transform);
			logic.Voices = Make.Add<VoiceEmitter>("Voices", logic.transform);
			// BuildDialog accepts any parent; here it is the GameLogic object instead of a canvas.
			MenuScene.BuildDialog(logic.transform);

			InputManager input = new GameObject("InputManager").AddComponent<InputManager>();
			// The four driving buttons below are children of this holder and are kept in no field.
			input.InputHolder = Make.UI("InputHolder", input.transform);
			foreach (string button in new string[] { "Gas", "Brake", "Left", "Right" })
			{
				Make.Button(button, input.InputHolder.transform);
			}

			// Tagged MainCamera so Camera.main returns it; the effect objects below are its
			// children and move with it.
			Camera camera = Make.Add<Camera>("MainCamera", null);
			camera.tag = "MainCamera";
			camera.gameObject.AddComponent<Bloom>();
			Make.Add<ParticleSystem>("Rain", camera.transform);
			Make.Add<ParticleSystem>("Rain_coll", camera.transform);
			Make.Add<ParticleSystem>("Camera_Effects", camera.transform);

			// The compass: a small rig its own camera films for the HUD.
			GameObject rig = Make.Obj("CompassRig", null, new Vector3(0, -100, 0));
			logic.RTCam = Make.Add<Camera>("RTCam", rig.transform).gameObject;
			logic.RTCam.transform.localPosition = new Vector3(0, 2, -3);
			logic.Compass = Make.Obj("Compass", rig.transform);
			logic.GUIArrow = Make.Obj("GUIArrow", logic.Compass.transform);
			// The target sprite sits one unit along the arrow's local z axis, so it turns with the
			// arrow.
			logic.GUIArrowTarget = Make.Add<SpriteRenderer>("GUIArrowTarget", logic.GUIArrow.transform).gameObject;
			logic.GUIArrowTarget.transform.localPosition = new Vector3(0, 0, 1);

			// Scenery: the sounds of the place, a wind turbine, and the camera that watches the start line.
			AmbientSondEmitter wind = Make.Add<AmbientSondEmitter>("AmbientWind", null);
			wind.FMOD_event = "event:/Ambient/Wind";
			wind.FMOD_event_parameter = "Strength";
			wind.FMOD_event_parameter_value = 0.6f;
			AmbientSondEmitter birds = Make.Add<AmbientSondEmitter>("AmbientBirds", null);
			birds.Static = true;
			birds.transform.position = new Vector3(-40, 10, 30);
			birds.FMOD_event = "event:/Ambient/Birds";
			birds.FMOD_event_parameter = "Time";
			birds.FMOD_event_parameter_value = 0.3f;
			GameObject turbine = Make.Obj("WindTurbine", null, new Vector3(80, 8, -90));
			turbine.AddComponent<Animation>();
			turbine.AddComponent<WindTurbine>();
			// The start line stands at the point Track.OnLoop gives for Track.Radius and 0,
			// converted by Track.World. The start camera is placed at an offset of (25, 12, -25)
			// from it, and CameraLookAt aims it there.
			GameObject startLine = Make.Obj("StartLine", null, Track.World(Track.OnLoop(Track.Radius, 0)));
			logic.StartCamera = Make.Add<Camera>("StartCamera", null).gameObject;
			logic.StartCamera.transform.position = startLine.transform.position + new Vector3(25, 12, -25);
			logic.StartCamera.AddComponent<CameraLookAt>().target = startLine.transform;
		}

		// The race HUD under the game logic.
		static void BuildHud(GameLogic logic)
		{
			Transform t = logic.transform;
			// The panel starts off; its Animator and the countdown label both belong to this
			// panel.
			logic.CountDownPanel = Make.Off(Make.Image("CountDownPanel", t));
			Make.Animator(logic.CountDownPanel);
			logic.CountDownLabel = Make.Text("CountDownLabel", logic.CountDownPanel.transform);

			logic.DistanceLabel = Make.Text("DistanceLabel", t);
			logic.CompassPanel = Make.Image("CompassPanel", t);
			logic.PositionsLabel = Make.Text("PositionsLabel", t);
			// Only the Text inside the TopInfo and SpeedPanel images is kept in a field.
			logic.TopInfoLabel = Make.Text("TopInfoLabel", Make.Image("TopInfo", t).transform);
			logic.playerSpeed = Make.Text("playerSpeed", Make.Image("SpeedPanel", t).transform);
			logic.PauseButton = Make.Button("PauseButton", t);
			logic.Rescue = Make.Button("RescueButton", t);
			// This button is stored as its GameObject, unlike the two buttons above.
			logic.CameraChangedButton = Make.Button("CameraChangedButton", t).gameObject;

			logic.IngameMessage = Make.Off(Make.Image("IngameMessage", t));
			logic.IngameMessageText = Make.Text("IngameMessageText", logic.IngameMessage.transform);
			logic.WrongCheckpoint = Make.Off(Make.Image("WrongCheckpoint", t));
			// This is a fixed English text, not a language key like the ig.* labels.
			Make.Text("WrongCheckpointText", logic.WrongCheckpoint.transform, "WRONG CHECKPOINT");

			Transform positions = logic.PositionsLabel.transform;
			// Six rows, the same count as the result rows in BuildPanels. Each row is a child of
			// the positions Text and holds one image in each ribbon array.
			logic.positionLabels = new PositionLabel[6];
			for (int i = 0; i < 6; i++)
			{
				PositionLabel label = Make.UI("Position" + (i + 1), positions).AddComponent<PositionLabel>();
				label.nameLabel = Make.Text("Name", label.transform);
				label.scoreLabel = Make.Text("Score", label.transform);
				label.scoreRibbonbg = new Image[] { Make.Image("ScoreBg", label.transform) };
				label.scoreRibbonborder = new Image[] { Make.Image("ScoreBorder", label.transform) };
				label.nameRibbonbg = new Image[] { Make.Image("NameBg", label.transform) };
				label.nameRibbonborder = new Image[] { Make.Image("NameBorder", label.transform) };
				logic.positionLabels[i] = label;
			}
		}

		// The panels: results, rewards, reward cards, pause, item shop, fuel and cash shops, and the header.
		static void BuildPanels(GameLogic logic)
		{
			Transform t = logic.transform;

			logic.PreResultsPanel = Make.Off(Make.Image("PreResultsPanel", t));
			logic.PreResultsPanelStateLabel = Make.Text("State", logic.PreResultsPanel.transform);

			logic.ResultsPanel = Make.Off(Make.Image("ResultsPanel", t));
			Transform r = logic.ResultsPanel.transform;
			// Titles made this way are named after their language key and show that key as their
			// text.
			Make.Text("ig.results.title", r, "ig.results.title");
			logic.ResultTitle = Make.Text("ResultTitle", r);
			logic.ResultLabel = Make.Text("ResultLabel", r);
			logic.ResultsScoreLabel = Make.Text("ResultsScoreLabel", r);
			logic.ResultsShield = Make.Image("Shield", r);
			// Both shields have children named Position and Postfix; only the parent differs, so
			// the paths are Shield/Position and Shield2/Position.
			logic.ResultsPosition = Make.Text("Position", logic.ResultsShield.transform);
			logic.ResultsPosition2 = Make.Text("Postfix", logic.ResultsShield.transform);
			logic.ResultsShield2 = Make.Image("Shield2", r);
			logic.ResultsPosition3 = Make.Text("Position", logic.ResultsShield2.transform);
			logic.ResultsPosition4 = Make.Text("Postfix", logic.ResultsShield2.transform);
			logic.ResultsStars = new Image[] { Make.Image("Star1", r), Make.Image("Star2", r), Make.Image("Star3", r) };
			logic.ResultsQuickRaceImages = new Image[] { Make.Image("QuickRaceImage1", r), Make.Image("QuickRaceImage2", r) };
			// A UI object with no image; the badges, reward text and doubler button under it move
			// and hide with it.
			logic.ResultsCareerItemsHolder = Make.UI("CareerItems", r);
			Transform c = logic.ResultsCareerItemsHolder.transform;
			logic.ResultsCareerBadges = new Image[] { Make.Image("Badge1", c), Make.Image("Badge2", c) };
			logic.ResultsCareerRewardText = Make.Text("CareerReward", c);
			Make.Animator(logic.ResultsCareerRewardText);
			logic.ResultsCareerRewardDoubler = Make.Button("DoubleRewardButton", c);
			logic.ResultsRestartButton = Make.Button("RestartButton", r, "ig.button.restart");
			Make.Button("MenuButton", r, "ig.button.menu");
			logic.resultsPositionLabels = new ResultsPositionLabel[6];
			for (int i = 0; i < 6; i++)
			{
				ResultsPositionLabel label = Make.UI("Row" + (i + 1), r).AddComponent<ResultsPositionLabel>();
				label.PositionLabel = Make.Text("Place", label.transform);
				label.nameLabel = Make.Text("Name", label.transform);
				label.carLabel = Make.Text("Car", label.transform);
				label.scoreLabel = Make.Text("Score", label.transform);
				label.stars = new Image[] { Make.Image("Star1", label.transform), Make.Image("Star2", label.transform), Make.Image("Star3", label.transform) };
				label.scoreRibbonbg = new Image[] { Make.Image("ScoreBg", label.transform) };
				label.scoreRibbonborder = new Image[] { Make.Image("ScoreBorder", label.transform) };
				label.nameRibbonbg = new Image[] { Make.Image("NameBg", label.transform) };
				label.nameRibbonborder = new Image[] { Make.Image("NameBorder", label.transform) };
				logic.resultsPositionLabels[i] = label;
			}

			logic.RewardPanel = Make.Off(Make.Image("RewardPanel", t));
			Transform w = logic.RewardPanel.transform;
			// A RawImage, unlike the other reward pictures.
			logic.RewardImage = Make.UI("RewardImage", w).AddComponent<RawImage>();
			logic.RewardImage2 = Make.Image("RewardImage2", w);
			logic.RewardText = Make.Text("RewardText", w);
			logic.RewardText2 = Make.Text("RewardText2", w);
			logic.RewardButton = Make.Button("RewardNextButton", w);

			logic.RewardCardsPanel = Make.Off(Make.Image("RewardCardsPanel", t));
			Make.Animator(logic.RewardCardsPanel);
			Rewardcards cards = logic.RewardCardsPanel.gameObject.AddComponent<Rewardcards>();
			// Makes card1 to card3, each a button holding an Image child; none of them is stored
			// on Rewardcards.
			for (int i = 1; i <= 3; i++)
			{
				Make.Image("Image", Make.Button("card" + i, cards.transform).transform);
			}
			cards.itemName = Make.Text("ItemName", cards.transform);
			cards.itemDesc = Make.Text("ItemDesc", cards.transform);
			cards.NextButton = Make.Button("NextButton", cards.transform);
			cards.cardSprites = new Sprite[6];
			// Index i of cardSprites loads "Items/" plus the name at i, so index 0 is
			// "Items/EnginePerformance" and index 5 is "Items/Coins".
			string[] sprites = { "EnginePerformance", "RaceFirstPosition", "JamLuckyGates", "CollectorMagnet", "Fuel", "Coins" };
			for (int i = 0; i < 6; i++)
			{
				cards.cardSprites[i] = Resources.Load<Sprite>("Items/" + sprites[i]);
			}

			logic.PausePanel = Make.Off(Make.Image("PausePanel", t));
			Make.Text("ig.pause.title", logic.PausePanel.transform, "ig.pause.title");
			// The three pause buttons are kept in no field.
			Make.Button("ResumeButton", logic.PausePanel.transform, "ig.button.resume");
			Make.Button("RestartButton", logic.PausePanel.transform, "ig.button.restart");
			Make.Button("MenuButton", logic.PausePanel.transform, "ig.button.menu");

			// The fuel and cash panels hold only a title and a back button.
			logic.FuelPanel = Make.Off(Make.Image("FuelPanel", t));
			Make.Text("mm.title.fuelshop", logic.FuelPanel.transform, "mm.title.fuelshop");
			Make.Button("BackButton", logic.FuelPanel.transform, "mm.button.back");
			logic.CashPanel = Make.Off(Make.Image("CashPanel", t));
			Make.Text("mm.title.shop", logic.CashPanel.transform, "mm.title.shop");
			Make.Button("BackButton", logic.CashPanel.transform, "mm.button.back");

			logic.ItemPanel = Make.Off(Make.Image("ItemPanel", t));
			BuildItemShop(logic.ItemPanel.gameObject.AddComponent<ItemShop>());

			// Shown with the item shop and the career results; ItemShop finds it by its name.
			Header header = Make.Off(Make.UI("Header", t).AddComponent<Header>());
			// Built the same way as MenuScene.BuildHeader, but under GameLogic and inactive;
			// logic.Header keeps the object, not the Header component.
			header.GPButton = Make.Button("GPButton", header.transform, "Text.GP");
			header.GCButton = Make.Button("GCButton", header.transform);
			header.Coins = Make.Text("Coins", header.transform);
			Make.Animator(header.Coins);
			Make.Button("ShopButton", header.transform);
			header.FuelImage = Make.Image("FuelImage", header.transform);
			header.FuelAmmount = Make.Text("FuelAmmount", header.FuelImage.transform);
			header.FuelText = Make.Text("FuelText", header.FuelImage.transform);
			header.FuelChangeAnimator = Make.Animator(header.FuelImage);
			Make.Button("FuelShopButton", header.FuelImage.transform);
			logic.Header = header.gameObject;
		}

		// The item shop: the engine item (item1) and the mode's item (item3), each with its icon, selection mark,
		// counter, name, use button and buy buttons.
		static void BuildItemShop(ItemShop shop)
		{
			Transform items = Make.Image("Item", shop.transform).transform;
			// n takes the values 1 and then 3, so two items are built, item1 and item3, and there
			// is no item2. The value of n decides which set of shop fields gets this item's
			// counter, name and use button.
			for (int n = 1; n <= 3; n += 2)
			{
				Transform item = Make.Image("item" + n, items).transform;
				Make.Image("icon_holder", item);
				Make.Image("pipa", item);
				Make.Text("mm.buy1", Make.Button("Buy1", item).transform, "mm.buy1");
				Make.Text("mm.buy10", Make.Button("Buy10", item).transform, "mm.buy10");
				// The counter Text is a child of its own CounterBg image.
				Text counter = Make.Text("Counter", Make.Image("CounterBg", item).transform);
				Text name = Make.Text("Name", item);
				ItemShopButton button = Make.Button("UseButton", item).gameObject.AddComponent<ItemShopButton>();
				Make.Text("Label", button.transform);
				if (n == 1)
				{
					shop.Item1Counter = counter;
					shop.Item1Name = name;
					shop.Item1Button = button;
				}
				else
				{
					shop.Item3Counter = counter;
					shop.Item3Name = name;
					shop.Item3Button = button;
				}
			}
			Make.Button("StartButton", shop.transform, "mm.button.start");

			GameItems[] types = { GameItems.EnginePerformance, GameItems.RaceFirstPosition, GameItems.JamLuckyGates, GameItems.CollectorMagnet };
			// Parallel to types. The ten-pack costs eight single prices, so 200 gives 1600 and 300
			// gives 2400.
			int[] prices = { 200, 300, 250, 250 };
			shop.Items = new BoosterItem[types.Length];
			for (int i = 0; i < types.Length; i++)
			{
				shop.Items[i] = new BoosterItem();
				shop.Items[i].Type = types[i];
				shop.Items[i].OnePrize = prices[i];
				shop.Items[i].TenPrize = prices[i] * 8;
				// The icon path is the enum name, for example "Items/EnginePerformance".
				shop.Items[i].Icon = Resources.Load<Sprite>("Items/" + types[i]);
			}
		}
	}
}

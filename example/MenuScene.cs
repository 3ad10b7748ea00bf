/*
 * Builds the menu scene in one pass and stores each object it makes in a field of MenuLogic,
 * Garage, Header, DailyRewards or Dialog. Each menu screen comes from Screen, which makes it
 * inactive and adds a title Text named after its language key. Some steps depend on earlier ones.
 * The fuel shop must exist before the garage takes a reference to it. The header must be built
 * before MenuLogic takes its fuel image and the daily rewards take its object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
	/// <summary>
	/// The scene "Menu": the menu logic with the garage, the screens it shows, the header, the dialog and the
	/// camera over the map. Texts with fixed labels are named after their language keys.
	/// </summary>
	public static class MenuScene
	{
		public static void Build()
		{
			// First, so it wakes and starts before the screens it turns on and off.
			GameObject logicObject = new GameObject("MenuLogic");
			// Garage shares the MenuLogic object, so both components sit on the object that is
			// built first.
			MenuLogic logic = logicObject.AddComponent<MenuLogic>();
			Garage garage = logicObject.AddComponent<Garage>();

			// The tag lets Unity's Camera.main find this camera.
			Make.Add<Camera>("MainCamera", null).tag = "MainCamera";
			// Plain marker objects, one at the origin and one five units below it; only their
			// positions are set.
			logic.center = Make.Obj("center", null, new Vector3(0, 0, 0));
			logic.map = Make.Obj("map", null, new Vector3(0, -5, 0));

			Transform canvas = Make.UI("Canvas", null).transform;
			logic.BG_Image = Make.Image("BG_Image", canvas);
			// Resources.Load returns null for a path with no asset, so a missing background leaves
			// a null entry here instead of failing.
			logic.BG_Images = new Sprite[] { Resources.Load<Sprite>("Menu/bg_01"), Resources.Load<Sprite>("Menu/bg_02"), Resources.Load<Sprite>("Menu/bg_03") };
			logic.MainMenuMask = Make.Image("MainMenuMask", canvas);

			logic.MainMenu = Screen("MainMenu", canvas, "mm.title.main");
			// The Animator goes on the main menu's own object.
			Make.Animator(logic.MainMenu.transform);
			// These buttons have no label child and are kept in no field, so their names are all
			// that tells them apart.
			foreach (string button in new string[] { "CareerButton", "QuickRaceButton", "OptionsButton", "LanguageButton", "CreditsButton", "MoreGamesButton" })
			{
				Make.Button(button, logic.MainMenu.transform);
			}

			logic.LanguageSelectorMenu = Screen("LanguageSelector", canvas, "mm.title.language");
			LanguageSelector language = logic.LanguageSelectorMenu.AddComponent<LanguageSelector>();
			language.selector = Make.Image("Selector", language.transform);
			// The two buttons are placed 200 units apart in anchored position, with en above hu,
			// and the array keeps that order.
			language.languageButtons = new Button[] { Make.Button("en", language.transform), Make.Button("hu", language.transform) };
			language.languageButtons[0].image.rectTransform.anchoredPosition = new Vector2(0, 100);
			language.languageButtons[1].image.rectTransform.anchoredPosition = new Vector2(0, -100);
			// Screen gives this screen no BackButton, so it gets a back button of its own under a
			// different name.
			Make.Button("BottomLeftButton", language.transform, "mm.button.back");

			logic.OptionsMenu = Screen("Options", canvas, "mm.title.options");
			logic.CarrerMenu = Screen("Career", canvas, "mm.title.career");
			logic.CarrerMenu.AddComponent<Career>();
			logic.QuickRaceMenu = Screen("QuickRace", canvas, "mm.title.quickrace");
			logic.CreditsMenu = Screen("Credits", canvas, "mm.title.credits");
			Make.Text("CreditsText", logic.CreditsMenu.transform, "Thanks for playing!");
			logic.FuelShop = Screen("FuelShop", canvas, "mm.title.fuelshop");
			logic.FuelShop.AddComponent<FuelShop>();
			logic.CashShop = Screen("CashShop", canvas, "mm.title.shop");
			logic.CashShop.AddComponent<Shop>();

			logic.GarageMenu = Screen("Garage", canvas, "mm.title.garage");
			BuildGarage(garage, logic.GarageMenu.transform);
			// This is set only after both screens exist; FuelShop was built a few steps above.
			garage.fuelshop = logic.FuelShop;

			Header header = BuildHeader(canvas);
			// MenuLogic reuses the header's fuel image instead of getting its own.
			logic.FuelImage = header.FuelImage;

			logic.DailyRewards = Screen("DailyRewards", canvas, "mm.title.dailyreward");
			// This needs the header object, which is why the header is built first.
			BuildDailyRewards(logic.DailyRewards.AddComponent<DailyRewards>(), header.gameObject);

			BuildDialog(canvas);
		}

		// A menu screen with its title and back button; MenuLogic turns it on when shown.
		static GameObject Screen(string name, Transform canvas, string title)
		{
			// The screen is turned off before its children are added. They are still built, but
			// they stay hidden, and the show command skips them, until the screen is activated.
			GameObject screen = Make.Off(Make.UI(name, canvas));
			Make.Text(title, screen.transform, title);
			// The main menu and the language selector get no BackButton from here.
			if (name != "MainMenu" && name != "LanguageSelector")
			{
				Make.Button("BackButton", screen.transform, "mm.button.back");
			}
			return screen;
		}

		static void BuildGarage(Garage garage, Transform screen)
		{
			// Make.Obj sets the world position after parenting, so the holder sits at (0, 0, 10)
			// in world space whatever the screen's own position is.
			garage.CarHolder = Make.Obj("CarHolder", screen, new Vector3(0, 0, 10)).transform;
			garage.TopLabel = Make.Text("CarName", screen);
			garage.BottomLabel = Make.Text("CarDescription", screen);
			garage.Lock = Make.Image("Lock", screen);
			// The price label is a child of the lock image, so deactivating the lock's object also
			// hides the price.
			garage.LockText = Make.Text("LockPrice", garage.Lock.transform);
			garage.Next = Make.Button("Next", screen, "mm.button.start");
			garage.Unlock = Make.Button("Unlock", screen, "mm.button.unlock");
			// These two car buttons are kept in no Garage field.
			Make.Button("PrevCar", screen);
			Make.Button("NextCar", screen);

			// Both arrays have GameData.Paints entries, the same length as every car's paints
			// array, so index i of each matches paint i; for example Paint1 and BuyPaint1 sit at
			// index 0.
			garage.Paint = new PaintButton[GameData.Paints];
			garage.BuyButtons = new Button[GameData.Paints];
			for (int i = 0; i < GameData.Paints; i++)
			{
				PaintButton paint = Make.Button("Paint" + (i + 1), screen).gameObject.AddComponent<PaintButton>();
				paint.Thumb = Make.Image("Thumb", paint.transform);
				paint.Price = Make.Text("Price", paint.transform);
				paint.LockImage = Make.Image("LockImage", paint.transform);
				paint.PaintedImage = Make.Image("PaintedImage", paint.transform);
				garage.Paint[i] = paint;
				// The buy button is a child of its paint button, so it moves and hides with it.
				garage.BuyButtons[i] = Make.Button("BuyPaint" + (i + 1), paint.transform, "mm.button.unlock");
			}
		}

		static Header BuildHeader(Transform canvas)
		{
			Header header = Make.UI("Header", canvas).AddComponent<Header>();
			Transform t = header.transform;
			// Only the GP button gets a label, keyed Text.GP.
			header.GPButton = Make.Button("GPButton", t, "Text.GP");
			header.GCButton = Make.Button("GCButton", t);
			header.Coins = Make.Text("Coins", t);
			Make.Animator(header.Coins);
			Make.Button("ShopButton", t);
			header.FuelImage = Make.Image("FuelImage", t);
			// The fuel amount and fuel text sit under the fuel image, together with the fuel shop
			// button.
			header.FuelAmmount = Make.Text("FuelAmmount", header.FuelImage.transform);
			header.FuelText = Make.Text("FuelText", header.FuelImage.transform);
			header.FuelChangeAnimator = Make.Animator(header.FuelImage);
			Make.Button("FuelShopButton", header.FuelImage.transform);
			return header;
		}

		static void BuildDailyRewards(DailyRewards rewards, GameObject header)
		{
			Transform t = rewards.transform;
			rewards.Header = header;
			rewards.TodayImage = Make.Image("TodayImage", t);
			rewards.TodayName = Make.Text("TodayName", t);
			rewards.TodayQuantity = Make.Text("TodayQuantity", t);
			rewards.ToadyDesc = Make.Text("TodayDesc", t);
			rewards.TomorrowImage = Make.Image("TomorrowImage", t);
			rewards.DayAfterTomorrowImage = Make.Image("DayAfterTomorrowImage", t);
			rewards.AfterTomorrowImage = Make.Image("AfterTomorrowImage", t);
			Make.Button("ClaimButton", t, "mm.button.claim");

			// Parallel arrays in which index i pairs a type with a quantity: index 1 is 2 Fuel and
			// index 3 is 500 Coins. The quantities array needs at least as many entries as types.
			GameItems[] types = { GameItems.Coins, GameItems.Fuel, GameItems.EnginePerformance, GameItems.Coins, GameItems.RaceFirstPosition, GameItems.JamLuckyGates, GameItems.CollectorMagnet };
			int[] quantities = { 200, 2, 1, 500, 1, 1, 1 };
			rewards.items = new DailyReardItem[types.Length];
			for (int i = 0; i < types.Length; i++)
			{
				rewards.items[i] = new DailyReardItem();
				rewards.items[i].type = types[i];
				rewards.items[i].quantity = quantities[i];
				// The sprite path is the enum name, for example "Items/Coins", so both Coins
				// entries load the same path.
				rewards.items[i].Image = Resources.Load<Sprite>("Items/" + types[i]);
			}
		}

		// The dialog, also in the race scenes: on at the start so its Instance is set, its panel off.
		public static void BuildDialog(Transform canvas)
		{
			Dialog dialog = Make.UI("Dialog", canvas).AddComponent<Dialog>();
			// The title, message and buttons are children of this panel, so turning the panel on
			// shows them all while the Dialog object itself stays active.
			dialog.DialogPanel = Make.Off(Make.Image("DialogPanel", dialog.transform));
			Transform panel = dialog.DialogPanel.transform;
			dialog.Title = Make.Text("DialogTitle", panel);
			dialog.Message = Make.Text("DialogMessage", panel);
			dialog.OkButton = Make.Button("OkButton", panel, "mm.button.ok");
			dialog.CancelButton = Make.Button("CancelButton", panel, "mm.button.cancel");
		}
	}
}

/*
 * Fills the first scene's settings object with the game's data: cars built from Prefabs.Cars with
 * prices and paints, four maps, eight driver names and five career events, then adds the advert
 * and sound managers. Build writes straight into public fields of GameSettings and CareerSettings,
 * and Car, Map and Event each return one filled record. Car ids and opponent cars use the same
 * "Vehicles/NAME 1" form that Prefabs.Register keys its car prefabs by.
 */
using UnityEngine;

#pragma warning disable 612, 618 // the career event types are marked obsolete in the game

namespace Example
{
	/// <summary>
	/// The first scene: its persistent objects and the game data set on them in the inspector.
	/// </summary>
	public static class GameData
	{
		// The garage has a paint button for each of them.
		public const int Paints = 4;

		public static void Build()
		{
			GameObject settings = new GameObject("GameSettings");
			GameSettings game = settings.AddComponent<GameSettings>();
			CareerSettings career = settings.AddComponent<CareerSettings>();

			// Indexed by each car's position in Prefabs.Cars, so it needs at least as many entries
			// as that array, or the loop below throws IndexOutOfRangeException.
			string[] descriptions =
			{
				"A light classic that goes anywhere.", "Quick on sand and gravel.", "Strong and steady on any road.",
				"Built for the stages.", "Climbs what others cannot.", "Heavy, and fast on the straights."
			};
			game.AllVehicle = new VehicleInfo[Prefabs.Cars.Length];
			for (int i = 0; i < Prefabs.Cars.Length; i++)
			{
				// Unlock price 2500·i·(i+1) gives 0, 5000, 15000 up to 75000 for i=5, and paint
				// price is 300·(i+1). The achievement is car1 for the first two cars and one step
				// further for each car after, capped at car1+3 from the fifth car on (i=4 gives
				// Clamp(3,0,3)=3).
				game.AllVehicle[i] = Car(Prefabs.Cars[i], descriptions[i], 2500 * i * (i + 1), 300 * (i + 1), SocialHelper.AchievementID.car1 + Mathf.Clamp(i - 1, 0, 3));
			}
			game.AllMaps = new MapInfo[]
			{
				Map("GreenFields", "Green Fields", "Hills and meadows", 0),
				Map("Hawaii", "Hawaii", "Beaches and palms", 0),
				Map("SandDunes", "Sand Dunes", "Dunes as far as you can see", 1),
				Map("RedRock3", "Red Rock", "Canyons of red stone", 2),
			};
			string[] names = { "Mike", "Anna", "Tom", "Zoe", "Bill", "Kate", "Sam", "Lisa" };
			game.AllDirverNames = new DriverInfo[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				game.AllDirverNames[i] = new DriverInfo();
				game.AllDirverNames[i].Name = names[i];
			}

			// The last argument of each event matches a map id in AllMaps above; null gives an
			// event that unlocks nothing.
			career.Career = new CareerSettings.sCareerEvent[]
			{
				Event("Green Cup", GameMode.Race, CareerSettings.eMaps.Greenfields, 2, 0, "Hawaii"),
				Event("Island Knockout", GameMode.Knockout, CareerSettings.eMaps.Hawaii, 0, 0, "SandDunes"),
				Event("Dune Jam", GameMode.Jam, CareerSettings.eMaps.SandDunes, 0, 5, "RedRock3"),
				Event("Meadow Collector", GameMode.Collector, CareerSettings.eMaps.Greenfields, 0, 5, null),
				Event("Canyon Run", GameMode.ABRace, CareerSettings.eMaps.RedRock, 0, 0, null),
			};

			new GameObject("AdvertManager").AddComponent<AdvertManager>();

			SoundManager sound = new GameObject("soundmanager").AddComponent<SoundManager>();
			sound.MusicPool = new string[] { "event:/Music/Race1", "event:/Music/Race2", "event:/Music/Race3" };
		}

		static VehicleInfo Car(string name, string description, int price, int paintPrice, SocialHelper.AchievementID achievement)
		{
			VehicleInfo car = new VehicleInfo();
			car.Id = "Vehicles/" + name + " 1";
			car.Name = name;
			car.Description = description;
			car.UnlockPrice = price;
			car.AchievementID = achievement;
			car.paints = new VehiclePaintInfo[Paints];
			for (int i = 0; i < Paints; i++)
			{
				car.paints[i] = new VehiclePaintInfo();
				// Numbers run from 01 to 04; the single leading zero fits only while Paints stays
				// below 10.
				car.paints[i].Paint = "Vehicles/" + name + "/chassis_0" + (i + 1);
				car.paints[i].Thumb = "Vehicles/" + name + "/paint_thumb0" + (i + 1);
				// The first paint is free and later ones cost paintPrice times their index, so a
				// paintPrice of 600 gives 0, 600, 1200, 1800.
				car.paints[i].UnlockPrice = i == 0 ? 0 : paintPrice * i;
			}
			return car;
		}

		static MapInfo Map(string id, string name, string info, int unlockEvent)
		{
			MapInfo map = new MapInfo();
			map.Id = id;
			map.Name = name;
			map.InfoTop = info;
			map.UnlockEvent = unlockEvent;
			return map;
		}

		static CareerSettings.sCareerEvent Event(string name, GameMode mode, CareerSettings.eMaps map, int laps, int checkpoints, string unlock)
		{
			CareerSettings.sCareerEvent e = new CareerSettings.sCareerEvent();
			e._EventName = name;
			// Enum names make the text: Race on Greenfields gives "Race on Greenfields" and the
			// badge "Career/badge_race".
			e._EventDesc = mode + " on " + map;
			e._EventBadge = "Career/badge_" + mode.ToString().ToLowerInvariant();
			e._GameMode = mode;
			e._Map = map;
			// The remainder of the mode's numeric value divided by three.
			e._Difficulty = (int)mode % 3;
			e._Laps = laps;
			e._CheckPointAmmount = checkpoints;
			e._Unlocks = unlock == null ? new string[0] : new string[] { unlock };
			e.Rewards = new CareerSettings.sRewardedCoins(1000, 500, 250);
			e.catchupFactor = 12;
			e._Opponents = new OpponentPlayer[5];
			for (int i = 0; i < e._Opponents.Length; i++)
			{
				e._Opponents[i] = new OpponentPlayer();
				// Opponent i gets car i mod 3 and AI difficulty 1 + i mod 3, so the five drive
				// Beetle, Buggy, Pickup, Beetle, Buggy at 1, 2, 3, 1, 2.
				e._Opponents[i].Car = "Vehicles/" + Prefabs.Cars[i % 3] + " 1";
				e._Opponents[i].AIDifficulty = 1 + i % 3;
			}
			return e;
		}
	}
}

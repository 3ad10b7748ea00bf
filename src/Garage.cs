/*
 * Drives the car-selection screen: a coroutine swaps the displayed vehicle model, centres it on a
 * holder, and syncs paint swatches, buy buttons, the lock overlay and labels with the player
 * profile. Browsing, buying cars or paint jobs, and painting all share the selected_car index and
 * the cached info record, and a successful purchase refreshes the icons. A car change must finish
 * before another can begin, and once a race start is accepted browsing stays frozen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;

using Analytics;

public class Garage : MonoBehaviour
{
	/// <summary>
	/// Index into GameSettings.Instance.AllVehicle; OnChangeCar wraps it at both ends.
	/// </summary>
	int selected_car;
	GameObject loaded_car;

	public GameObject fuelshop;

	public Cubemap CarCubemap;
	public Transform CarHolder;

	[Space(8)]
	public PaintButton[] Paint;

	public UnityEngine.UI.Button[] BuyButtons;
	
	[Space(8)]
	public Text TopLabel;
	public Text BottomLabel;

	public Image Lock;
	public Text LockText;

	public Button Next;
	public Button Unlock;

	TextureChanger textureChanger;


	/// <summary>
	/// Vehicle record read by RefreshIcons, paint handling and the labels; set by ChangeCar and by
	/// OnBuyCar.
	/// </summary>
	VehicleInfo info;
	bool carLocked;

	[Space(8)]
	public static Transform megjegyzemBazdMegMertEltunikValahovaAFaszba = null;


	// Use this for initialization
	void Awake()
	{
		Lock.gameObject.SetActive(false);

		localPosition = CarHolder.localPosition;

		menuLogic = GetComponent<MenuLogic>();
	}

	/// <summary>
	/// A paint counts as owned when its price is zero or its Thumb is in UnlockedContent; owned
	/// paints hide their buy button and unlock their swatch. For a locked car every swatch is
	/// locked and every buy button hidden, while the lock overlay and unlock button replace Next.
	/// Expects info.paints to have at least as many entries as BuyButtons and Paint.
	/// </summary>
	private void RefreshIcons()
	{
		if (PlayerProfile.Instance.IsCarUnlocked(selected_car))
		{
			Lock.gameObject.SetActive(false);
			Unlock.gameObject.SetActive(false);

			Next.gameObject.SetActive(true);

			for (int i = 0; i < BuyButtons.Length; ++i)
			{
				if (info.paints[i].UnlockPrice == 0 || PlayerProfile.Instance.UnlockedContent.Contains(info.paints[i].Thumb))
				{
					BuyButtons[i].gameObject.SetActive(false);
				}
				else
				{
					BuyButtons[i].gameObject.SetActive(true);
				}
			}

			for (int i = 0; i < Paint.Length; ++i)
			{
				if (info.paints[i].UnlockPrice == 0 || PlayerProfile.Instance.UnlockedContent.Contains(info.paints[i].Thumb))
				{
					Paint[i].Locked = false;
				}
				else
				{
					Paint[i].Locked = true;
				}
			}
		}
		else
		{
			Lock.gameObject.SetActive(true);
			Unlock.gameObject.SetActive(true);

			Next.gameObject.SetActive(false);

			for (int i = 0; i < BuyButtons.Length; ++i)
			{
				BuyButtons[i].gameObject.SetActive(false);
			}

			for (int i = 0; i < Paint.Length; ++i)
			{
				Paint[i].Locked = true;
			}
		}
	}

	/// <summary>
	/// With forcereload false, only the icons, labels and swatches are refreshed for the model and
	/// info already loaded.
	/// </summary>
	IEnumerator ChangeCar(int idx, bool forcereload = true )
	{
		if ( forcereload )
		{
			Destroy(loaded_car);

			info = GameSettings.Instance.AllVehicle[idx];

			// Waits a frame so the destroyed model is gone before the new one is spawned at the
			// origin.
			yield return new WaitForEndOfFrame();

			loaded_car = (GameObject)Instantiate(Resources.Load<GameObject>(info.Id), Vector3.zero, Quaternion.identity);
			loaded_car.GetComponent<CarControl>().MenuMode(true);
			loaded_car.GetComponent<Rigidbody>().useGravity = false;

			textureChanger = loaded_car.GetComponentInChildren<TextureChanger>();
		}


		RefreshIcons();

		// Stored even for a locked car, and must come before OnChangePaint, which writes
		// LastPainted at this index.
		PlayerProfile.Instance.PlayerVehicleIndex = idx;



		LockText.text = info.UnlockPrice.ToString();
		for (int i = 0; i < Paint.Length; ++i)
		{
			Paint[i].setPaint(info.paints[i].Thumb, info.paints[i].UnlockPrice);
		}

		if ( forcereload )
		{
			// Runs after setPaint and RefreshIcons so the restored paint's lock state is current.
			OnChangePaint(PlayerProfile.Instance.LastPainted[idx]);

			CarCamera cc = loaded_car.GetComponentInChildren<CarCamera>();
			if ( cc != null )
			{
				cc.enabled = false;
			}

			Renderer[] renderers = loaded_car.GetComponentsInChildren<Renderer>();

			// default(Bounds) starts as a zero-size box at the origin, so the result covers the
			// origin as well as every renderer.
			Bounds bbox = default(Bounds);
			for (int i = 0; i < renderers.Length; ++i)
			{
				bbox.Encapsulate(renderers[i].bounds);
			}

			loaded_car.transform.parent = CarHolder;
			// The model was spawned at the origin, so negating the box centre centres it on the
			// holder: a centre of (0, 0.8, 0.2) gives a local position of (0, -0.8, -0.2).
			loaded_car.transform.localPosition = new Vector3(-bbox.center.x, -bbox.center.y, -bbox.center.z );
			loaded_car.transform.localRotation = Quaternion.identity;

			if ( CarCubemap != null )
			{
				for (int i = 0; i < renderers.Length; ++i)
				{
					// sharedMaterials are the material assets themselves, so the cubemap reaches
					// every object using them.
					Material[] mats = renderers[i].sharedMaterials;
					for (int j = 0; j < mats.Length; ++j)
					{
						if ( mats[j].HasProperty("_CarCube") )
						{
							mats[j].SetTexture("_CarCube", CarCubemap);
						}
					}
				}
			}
		}

		TopLabel.text = info.Name;
		BottomLabel.text = info.Description;

		// Lets OnChangeCar accept the next switch.
		onChangeCarFinish = true;
	}
	
	int ForPurchasePaintJob;
	public void OnBuyPaintJob(int index)
	{

		VehiclePaintInfo paintInfo = GameSettings.Instance.AllVehicle[selected_car].paints[index];

		string dialog_title = Locale.Get("dialog.title.buypaintjob");

		// Coins is truncated to int; a price equal to the balance is affordable.
		if (paintInfo.UnlockPrice <= (int)PlayerProfile.Instance.Coins)
		{
			// Remembered for the confirm callback, which receives no arguments.
			ForPurchasePaintJob = index;
			string dialog_message_1 = Locale.Get("dialog.message.money1") + " $" + paintInfo.UnlockPrice + "\n" + Locale.Get("dialog.message.money2");
			Dialog.Instance.ShowDialog(dialog_title, dialog_message_1, eDialogButton.Cancel_Ok, BuyPaintJobwithMoney);
		}
		else
		{

			string dialog_message_2 = Locale.Get("dialog.message.nomoney");
			Dialog.Instance.ShowDialog(dialog_title, dialog_message_2, eDialogButton.Ok, null);
		}

	}
	void BuyPaintJobwithMoney()
	{

		// Icons and analytics change only when the profile reports the unlock succeeded.
		if (PlayerProfile.Instance.UnlockPaintJob(selected_car, ForPurchasePaintJob))
		{
			RefreshIcons();

			VehicleInfo vhc = GameSettings.Instance.AllVehicle[selected_car];
			Dictionary<string, string> param = new Dictionary<string, string>();
			param.Add("Paintjob", vhc.paints[ForPurchasePaintJob].Paint);
			Flurry.Instance.LogEvent("Buy Paintjob", param);
		}


	}

	public void OnBuyCar()
	{

		// Reloads info from selected_car so the dialog names the car on screen.
		info = GameSettings.Instance.AllVehicle[selected_car];

		string dialog_title = Locale.Get("dialog.title.buycar") + " " + info.Name.ToUpper();

		if (info.UnlockPrice <= (int)PlayerProfile.Instance.Coins)
		{
			string dialog_message_1 = Locale.Get("dialog.message.money1") + " $" + info.UnlockPrice + "\n" + Locale.Get("dialog.message.money2");
			Dialog.Instance.ShowDialog(dialog_title, dialog_message_1, eDialogButton.Cancel_Ok, BuyCarWithMoney);
		}
		else
		{

			string dialog_message_2 = Locale.Get("dialog.message.nomoney");
			Dialog.Instance.ShowDialog(dialog_title, dialog_message_2, eDialogButton.Ok, null);
		}

	}


	void BuyCarWithMoney()
	{

		if (PlayerProfile.Instance.UnlockCar(selected_car))
		{

			RefreshIcons();
			VehicleInfo vhc = GameSettings.Instance.AllVehicle[selected_car];
			Dictionary<string, string> param = new Dictionary<string, string>();
			param.Add("Car", vhc.Name);
			param.Add("Career Event", PlayerProfile.Instance.CareerStageUnlocked.ToString());
			Flurry.Instance.LogEvent("Buy Car", param);
		}
	}

	Vector3 localPosition;
	bool onChangeCarFinish;
	MenuLogic menuLogic;

	// Use this for initialization
	void Start()
	{
		selected_car = PlayerProfile.Instance.PlayerVehicleIndex;
		onChangeCarFinish = false;
		StartCoroutine(ChangeCar(selected_car, true));

		Shader.EnableKeyword("SIMPLE_OFF");
		Shader.DisableKeyword("SIMPLE_ON");
	}

	public void OnBack()
	{
		PlayerProfile.Instance.Save();
	}

	bool starting;
	public void OnStart()
	{
		// Quick races need no fuel; other modes need at least one unit, otherwise the fuel shop
		// opens.
		if (GameSettings.Instance.GameType == GameType.QUickRace || (int)PlayerProfile.Instance.Fuel > 0)
		{
			// Once set, OnChangeCar ignores input for the rest of this screen.
			starting = true;
			menuLogic.OnStartGame();
		}
		else
		{
			menuLogic.OnShowMenu(fuelshop);
			starting = false;
		}
	}
	

	public void OnChangeCar(int dir)
    {
		if ( starting == true ) return;

		// Ignored until the previous ChangeCar coroutine finishes, so model swaps never overlap.
		if (onChangeCarFinish)
		{
			// Wraps around: with 5 cars, index 4 plus 1 becomes 0 and index 0 minus 1 becomes 4.
			selected_car += dir;

			if (selected_car >= GameSettings.Instance.AllVehicle.Length)
			{
				selected_car = 0;
			}
			else if (selected_car < 0)
			{
				selected_car = GameSettings.Instance.AllVehicle.Length - 1;
			}

            onChangeCarFinish = false;
			StartCoroutine(ChangeCar(selected_car, true));
		}
	}

	public void OnChangePaint(int index)
	{
		// Only an unlocked paint is remembered as the car's last paint.
		if ( Paint[index].Locked == false )
		{
			PlayerProfile.Instance.LastPainted[PlayerProfile.Instance.PlayerVehicleIndex] = index;
		}

		// Locked swatches are never highlighted.
		for (int i = 0; i < Paint.Length; ++i)
		{
			Paint[i].Painted = false;
			if ( Paint[i].Locked == false )
				Paint[i].Painted = ( i == index );
		}

		// The texture is applied regardless of lock state, so a locked paint shows on the car
		// without being saved.
		textureChanger.SetTexture(info.paints[index].Paint);
	}
}

/*
 * Keeps a single persistent player profile that loads progress and settings from Unity
 * PlayerPrefs, holds them in memory during play, and writes them back on pause, on quit and after
 * purchases. Progress values are stored through ProtectedPlayerPrefs, falling back to plain
 * PlayerPrefs while no protected key exists; audio, input and display settings stay in plain
 * PlayerPrefs. Fuel is tracked as a count plus an ascending list of refill times: spending appends
 * a time, the per-frame Update turns elapsed times back into fuel, and IncreaseFuel rebuilds the
 * list. Unlocked cars, paint jobs and maps share one list of id strings.
 */
using UnityEngine;
using System.Collections.Generic;
using Protection;
using System;

public class PlayerProfile : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake; Instance builds a host object on demand while this is null.
	/// </summary>
	private static PlayerProfile _instance;
	
	#region vars

	private int _showAds;
	
	private QualityGame _quality;
	private int _CareerStageUnlocked;
	
	private int _LastPlayedCareerLevel;
	
	/// <summary>
	/// Load overwrites this with the stored value or "undefined", so this initializer only applies
	/// before Load.
	/// </summary>
	private string _locale = "en";
	
	
	
	private InputType _selectedInput = InputType.TouchAutoGas;
	private float _brakeOnSteer = 1.32f;
	
	private bool _ShowLoadingTip;
	private int _LoadingInfoCount;
	
	private ProtectedInt _Coins;

	private ProtectedInt dayCount;
	private ProtectedInt day;

	private int _playerVehicle;

	private bool _randomMusic;

	private float _sfxVolume;
	private float _musicVolume;
	private float _voiceVolume;

	private float _tiltSensitivity = 1;
	private bool _screenTilt;

	private int[] _lastPainted;

	private int _lastTrackIndex;
	
	/// <summary>
	/// Held in memory only; Save does not write it.
	/// </summary>
	private CarCamera.CameraType _lastCamera = CarCamera.CameraType.Chase;

	public ProtectedInt ItemPerformanceCount = 0;
	public ProtectedInt ItemCollectorCount = 0;
	public ProtectedInt ItemJamCount = 0;
	public ProtectedInt ItemRaceCount = 0;

	private bool _metricSystem = true;

	private List<string> _unlockedContent;

	public string playerName = "Player";

	public ProtectedFloat itemEngineMul = 1.5f;
	public ProtectedFloat itemMagnetRadius = 20f;
	
	private int _gatesCollected;

	private int _pinsCollected;

	private int _racesWon;
	
	private List<int> _careerRewards;

	/// <summary>
	/// Absolute times at which one fuel unit returns, in ascending order, ideally one per unit
	/// below MAX_FUEL. It is written to plain PlayerPrefs as comma-separated ticks.
	/// </summary>
	private List<DateTime> FuelReloadTimes = new List<DateTime>();
	public static ProtectedInt MAX_FUEL = 10;
	/// <summary>
	/// Twenty minutes per unit, also the spacing between consecutive entries of FuelReloadTimes.
	/// </summary>
	private static TimeSpan FUEL_RELOAD_TIME = new TimeSpan (0, 20, 0);
	/// <summary>
	/// Time left until the next refill, set by Update; zero when nothing is pending or a refill has
	/// just happened.
	/// </summary>
	private TimeSpan _NextFuel = new TimeSpan (0, 0, 0);
	public bool socialAuthenticate;
	
	#endregion
	
	#region public properties

	public static PlayerProfile Instance {
		get {
			if(_instance == null)
			{
				// Adding the component runs Awake at once, which assigns _instance and loads the
				// profile, so the return below has a value.
				new GameObject("ProfileManager", typeof(PlayerProfile));
			}
			return _instance;
		}
	}
		
	public int ShowAds {
		get {
			return _showAds;
		}
		set {
			_showAds = value;
		}
	}
			
	public QualityGame Quality {
		get {
			return _quality;
		}
		set {
			_quality = value;
			// Any assignment, including the one in Load, makes GameSettings apply quality settings
			// immediately.
			GameSettings.Instance.SetupQuality();
		}
	}
	
	public int CareerStageUnlocked {
		get {
			return _CareerStageUnlocked;
		}
		set {
			_CareerStageUnlocked = value;
		}
	}
	
	public int LastPlayedCareerLevel {
		get {
			return _LastPlayedCareerLevel;
		}
		set {
			_LastPlayedCareerLevel = value;
		}
	}
	
	/// <summary>
	/// No upper bound is checked here.
	/// </summary>
	public void SetToNextCareerLevel() {
		_LastPlayedCareerLevel = _LastPlayedCareerLevel + 1;
	}

	public string Locale {
		get {
			return _locale;
		}
		set {
			_locale = value;
		}
	}
	
	public InputType InputType {
		get {
			return _selectedInput;
		}
		set {
			_selectedInput = value;
		}
	}

	public float BrakeOnSteer {
		get {
			return _brakeOnSteer;
		}
		set {
			_brakeOnSteer = value;
		}
	}
	
	public bool ShowLoadingTip {
		get {
			return _ShowLoadingTip;
		}
		set {
			_ShowLoadingTip = value;
		}
	}
	
	public int LoadingInfoCount {
		get {
			return _LoadingInfoCount;
		}
		set {
			_LoadingInfoCount = value;
		}
	}

	public ProtectedInt Coins {
		get {
			return _Coins;
		}
		set {
			_Coins = value;
		}
	}

	public ProtectedInt DayCount {
		get {
			return dayCount;
		}
		set {
			dayCount = value;
		}
	}

	public bool ShowDailyRewards {
		get {
			// Only the day of the month is compared. With a stored 5 and today the 6th, it stores
			// 6 and returns true, and a second read that day returns false. Stored -1 on a first
			// run always yields true. The new day persists only when Save runs.
			int d = DateTime.Now.Day;
			if(d != (int)day)
			{
				day = d;
				return true;
			}
			return false;
		}
	}
	
	public int PlayerVehicleIndex {
		get {
			 return  _playerVehicle;
		}
		set {
			_playerVehicle = value;
		}
	}

	public bool RandomMusic{
		get{return _randomMusic;}
		set{_randomMusic = value;}
	}
	
	public float SFXVolume {
		get {
			return _sfxVolume;
		}
		set {
			_sfxVolume = value;
		}
	}
	
	public float MusicVolume {
		get {
			return _musicVolume;
		}
		set {
			_musicVolume = value;
		}
	}

	public float VoiceVolume {
		get {
			return _voiceVolume;
		}
		set {
			_voiceVolume = value;
		}
	}
	
	public float TiltSensitivity {
		get {
			return _tiltSensitivity;
		}
		set {
			_tiltSensitivity = value;
		}
	}
	
	public bool ScreenTilt {
		get {
			return _screenTilt;
		}
		set {
			_screenTilt = value;
		}
	}

	public int[] LastPainted {
		get { 
			return _lastPainted; 
		}
		set { 
			_lastPainted = value; 
		}
	}

	public int LastTrackIndex {
		get {
			return _lastTrackIndex;
		}
		set {
			_lastTrackIndex = value;
		}
	}
	
	public CarCamera.CameraType LastCamera{
		get{
			return _lastCamera;
		}
		set{
			_lastCamera = value;
		}
	}	

	public List<string> UnlockedContent {
		get {
			return _unlockedContent;
		}
		set {
			_unlockedContent = value;
		}
	}

	public int GatesCollected {
		get {
			return _gatesCollected;
		}
		set {
			_gatesCollected = value;
			Debug.Log(_gatesCollected * 100.0 / 10 + " " + _gatesCollected * 100.0 / 100 + " " + _gatesCollected * 100.0 / 300);
			// Progress is a percentage per target, not clamped: 25 gates report 250, 25 and about
			// 8.3.
			SocialHelper.Instance.ReportAchievementProgress(SocialHelper.AchievementID.gates10, _gatesCollected * 100.0 / 10);
			SocialHelper.Instance.ReportAchievementProgress(SocialHelper.AchievementID.gates100, _gatesCollected * 100.0 / 100);
			SocialHelper.Instance.ReportAchievementProgress(SocialHelper.AchievementID.gates300, _gatesCollected * 100.0 / 300);
		}
	}

	public int PinsCollected {
		get {
			return _pinsCollected;
		}
		set {
			_pinsCollected = value;
			Debug.Log(_pinsCollected * 100.0 / 10 + " " + _pinsCollected * 100.0 / 100 + " " + _pinsCollected * 100.0 / 500);
			SocialHelper.Instance.ReportAchievementProgress(SocialHelper.AchievementID.pins10, _pinsCollected * 100.0 / 10);
			SocialHelper.Instance.ReportAchievementProgress(SocialHelper.AchievementID.pins100, _pinsCollected * 100.0 / 100);
			SocialHelper.Instance.ReportAchievementProgress(SocialHelper.AchievementID.pins500, _pinsCollected * 100.0 / 500);
		}
	}
	
	public int RacesWon {
		get {
			return _racesWon;
		}
		set {
			_racesWon = value;
			Debug.Log(_racesWon * 100.0 + " " + _racesWon * 100.0 / 10 + " " + _racesWon * 100.0 / 50);
			// Any assignment reports full progress for the first tier; 5 wins report 50 and 10 for
			// the other two.
			SocialHelper.Instance.ReportAchievementProgress(SocialHelper.AchievementID.rookie, 100.0);
			SocialHelper.Instance.ReportAchievementProgress(SocialHelper.AchievementID.amateur, _racesWon * 100.0 / 10);
			SocialHelper.Instance.ReportAchievementProgress(SocialHelper.AchievementID.pro, _racesWon * 100.0 / 50);
		}
	}
		
	public bool MetricSystem {
		get {
			return _metricSystem;
		}
		set {
			_metricSystem = value;
		}
	}
	
	/// <summary>
	/// Input is multiplied by 3.6 and truncated: 20 gives "72 km/h", or 72 × 0.621371 ≈ 44.7,
	/// giving "44 MPH".
	/// </summary>
	public string GetSpeed(float speed) {
		return _metricSystem
			? ((int)(speed * 3.6f)) + " km/h"
			: ((int)(speed * 3.6f * 0.621371f)) + " MPH";
	}

	/// <summary>
	/// Truncates toward zero: 10.9 gives "10m", and 10 in imperial gives 32.8, shown as "32ft".
	/// </summary>
	public string GetDistance(float distance) {
		return _metricSystem
			? ((int)(distance)) + "m"
			: ((int)(distance * 3.28084)) + "ft";
	}
	
	public ProtectedInt Fuel {get{return _Fuel;}}
	
	private ProtectedInt _Fuel;

	public TimeSpan NextFuelLevel{get{return _NextFuel;}}

	#endregion
		
	#region Mono

	/// <summary>
	/// The first instance survives scene loads and loads the profile; any later copy destroys its
	/// own GameObject.
	/// </summary>
	void Awake()
	{
		if(_instance == null)
		{
			_instance = this;
			DontDestroyOnLoad(gameObject);
			Load();
		}
		else if(_instance.gameObject != gameObject)
			Destroy(gameObject);
	}
		
	#endregion
	
	#region public methods

	public void Load() {
		
		// ProfileLoaded is never cleared, so after the first call this returns at once, including
		// on resume from pause.
		if(ProfileLoaded)
			return;
		
		// Without a protected key the plain PlayerPrefs value is read. Save then writes the
		// protected key, and that key is the one read from then on.
		if (!ProtectedPlayerPrefs.HasKey("ShowLoadingTip")) {
			ShowLoadingTip = PlayerPrefs.GetInt("ShowLoadingTip", 1) > 0;
		}else{
			ShowLoadingTip = ProtectedPlayerPrefs.GetInt("ShowLoadingTip", 1) > 0;
		}
		
		if (!ProtectedPlayerPrefs.HasKey("LoadingInfoCount")) {
			LoadingInfoCount = PlayerPrefs.GetInt("LoadingInfoCount", 0);
		}else{
			LoadingInfoCount = ProtectedPlayerPrefs.GetInt("LoadingInfoCount", 0);
		}

		if (!ProtectedPlayerPrefs.HasKey("Coins")) {
			Coins = PlayerPrefs.GetInt("Coins", 0);
		}else{
			Coins = ProtectedPlayerPrefs.GetInt("Coins", 0);
		}

		dayCount = ProtectedPlayerPrefs.GetInt("DayCount", 0);
		// A default of -1 matches no day of the month, so ShowDailyRewards is true on a first run.
		day = ProtectedPlayerPrefs.GetInt("Day", -1);

		ItemPerformanceCount = ProtectedPlayerPrefs.GetInt ("ItemPerformanceCount", 0);
		ItemCollectorCount = ProtectedPlayerPrefs.GetInt ("ItemCollectorCount", 0);
		ItemJamCount = ProtectedPlayerPrefs.GetInt ("ItemJamCount", 0);
		ItemRaceCount = ProtectedPlayerPrefs.GetInt ("ItemRaceCount", 0);
		// Writes the backing fields directly, so loading does not trigger the achievement reports
		// in the setters.
		_racesWon = ProtectedPlayerPrefs.GetInt ("RacesWon", 0);
		_gatesCollected = ProtectedPlayerPrefs.GetInt ("GatesCollected", 0);
		_pinsCollected = ProtectedPlayerPrefs.GetInt ("PinsCollected", 0);

		_Fuel = ProtectedPlayerPrefs.GetInt("Fuel", MAX_FUEL);

		if(_Fuel < 0)
			_Fuel = 0;

		// An empty stored string splits into one empty piece, which the length check skips.
		string fuelReloadTimesStr = PlayerPrefs.GetString("FuelReloadTimes", string.Empty);
		string[] fuelTimes = fuelReloadTimesStr.Split(",".ToCharArray());
		for(int i = 0; i < fuelTimes.Length; i++) {
			if(fuelTimes[i].Length > 0) {
				FuelReloadTimes.Add(new DateTime(long.Parse(fuelTimes[i])));
			}
		}

		// Example: fuel 7 of 10 needs 3 times. If the stored count differs, the list is rebuilt at
		// now+20, now+40 and now+60 minutes.
		int rmTimes = MAX_FUEL - _Fuel;
		if(rmTimes < 0) 
			rmTimes = 0;

		if(rmTimes != FuelReloadTimes.Count) {
			FuelReloadTimes.Clear();
			for(int i = 0; i < rmTimes; i++)
				DecreaseFuel(true);
		}

		string careerEventRewardsString;
		if (!ProtectedPlayerPrefs.HasKey("careerRewards")) {
			careerEventRewardsString = PlayerPrefs.GetString("careerRewards", "0");
		}else{
			careerEventRewardsString = ProtectedPlayerPrefs.GetString("careerRewards", "0");
		}

		// Comma-separated stars per career event; with no stored value this is a single 0 entry.
		List<string> careerEventRewardsStringsList = new List<string>(careerEventRewardsString.Split(","[0]));
		_careerRewards = new List<int>();

		for (int i = 0; i < careerEventRewardsStringsList.Count; i++)
		{
			_careerRewards.Add(Convert.ToInt32(careerEventRewardsStringsList[i]));
		}

		string CareerStageUnlockedString;
		if (!ProtectedPlayerPrefs.HasKey("CareerStageUnlocked")) {
			CareerStageUnlockedString = PlayerPrefs.GetString("CareerStageUnlocked", "0");
		}else{
			CareerStageUnlockedString = ProtectedPlayerPrefs.GetString("CareerStageUnlocked", "0");
		}

		CareerStageUnlocked = Convert.ToInt32(CareerStageUnlockedString);
		
		if (!ProtectedPlayerPrefs.HasKey("PlayerVehicleIndex")) {
			PlayerVehicleIndex = PlayerPrefs.GetInt("PlayerVehicleIndex", 0);
		}else{
			PlayerVehicleIndex = ProtectedPlayerPrefs.GetInt("PlayerVehicleIndex", 0);
		}

		if (!ProtectedPlayerPrefs.HasKey("ShowADS")) {
			ShowAds = PlayerPrefs.GetInt("ShowADS", 1);
		}else{
			ShowAds = ProtectedPlayerPrefs.GetInt("ShowADS", 1);
		}
		
		string unlockedContentString;
		if (!ProtectedPlayerPrefs.HasKey("unlockedContent")) {
			// Default unlocked set when nothing is stored. Entries are matched against vehicle
			// Ids, paint Thumbs and map Ids.
			unlockedContentString = PlayerPrefs.GetString(
				"unlockedContent",
				"Vehicles/Beetle 1,Vehicles/Beetle/chassis_01,Vehicles/Beetle/paint_thumb01,GreenFields");
		}else{
			unlockedContentString = ProtectedPlayerPrefs.GetString(
				"unlockedContent",
				"Vehicles/Beetle 1,Vehicles/Beetle/chassis_01,Vehicles/Beetle/paint_thumb01,GreenFields");
		}
		
		_unlockedContent = new List<string>(unlockedContentString.Split(","[0]));
		
		string[] paintIndexStrings;
		
		// Fixed at six slots; a stored list with fewer entries leaves the remaining slots at 0.
		int[] paintIndices = new int[6];
		if (!ProtectedPlayerPrefs.HasKey("lastPainted")) {
			paintIndexStrings = PlayerPrefs.GetString("lastPainted", "0,0,0,0,0,0").Split(","[0]);
		}else{
			paintIndexStrings = ProtectedPlayerPrefs.GetString("lastPainted", "0,0,0,0,0,0").Split(","[0]);
		}
		
		for (int i = 0; i < paintIndexStrings.Length; i++)
			paintIndices[i] = Convert.ToInt32(paintIndexStrings[i]);
		
		_lastPainted = paintIndices;
		
		MetricSystem = PlayerPrefs.GetInt("MetricSystem", 1) > 0 ;
		Locale = PlayerPrefs.GetString ("Locale", "undefined");
		InputType = (InputType)PlayerPrefs.GetInt("InputType", (int)InputType.TouchAutoGas);
		BrakeOnSteer = PlayerPrefs.GetFloat("BrakeOnSteer", 1.32f);
		RandomMusic = PlayerPrefs.GetInt ("RandomMusic", 0) > 0;
		SFXVolume = PlayerPrefs.GetFloat ("SFXVolume", 0.8f);
		MusicVolume = PlayerPrefs.GetFloat ("MusicVolume", 0.8f);
		VoiceVolume = PlayerPrefs.GetFloat ("VoiceVolume", 0.8f);
		TiltSensitivity = PlayerPrefs.GetFloat ("TiltSensitivity", 1f);
		ScreenTilt = PlayerPrefs.GetInt ("ScreenTilt", 0) > 0;
		Quality = (QualityGame)PlayerPrefs.GetInt ("Quality", (int)QualityGame.Normal);
		socialAuthenticate = PlayerPrefs.GetInt("socialAuthenticate", 1) > 0;
		// Not persisted; it restarts at the unlocked stage on every load.
		LastPlayedCareerLevel = _CareerStageUnlocked;

		ProfileLoaded = true;

		// Credits refills that came due while the app was closed and sets NextFuelLevel before the
		// first frame.
		Update();
	}
		
	/// <summary>
	/// Progress goes to ProtectedPlayerPrefs and settings to plain PlayerPrefs, matching the keys
	/// Load reads.
	/// </summary>
	public void Save() {
		ProtectedPlayerPrefs.SetInt("ShowLoadingTip", ShowLoadingTip ? 1 : 0);
		ProtectedPlayerPrefs.SetInt("LoadingInfoCount", LoadingInfoCount);
		ProtectedPlayerPrefs.SetInt("Coins", Coins);
		ProtectedPlayerPrefs.SetInt("Fuel", Fuel);
		ProtectedPlayerPrefs.SetInt("Day", day);
		ProtectedPlayerPrefs.SetInt("DayCount", dayCount);
		ProtectedPlayerPrefs.SetInt("ItemPerformanceCount", ItemPerformanceCount);
		ProtectedPlayerPrefs.SetInt("ItemCollectorCount", ItemCollectorCount);
		ProtectedPlayerPrefs.SetInt("ItemJamCount", ItemJamCount);
		ProtectedPlayerPrefs.SetInt("ItemRaceCount", ItemRaceCount);
		ProtectedPlayerPrefs.SetInt("RacesWon", _racesWon);
		ProtectedPlayerPrefs.SetInt("GatesCollected", _gatesCollected);
		ProtectedPlayerPrefs.SetInt("PinsCollected", _pinsCollected);

		// Written as ticks, so Load can rebuild each DateTime with the DateTime(long) constructor.
		string fuelTimes = string.Empty;
		for(int i = 0; i < FuelReloadTimes.Count; i++) {
			if(i > 0)
				fuelTimes += ",";

			fuelTimes += FuelReloadTimes[i].Ticks.ToString();
		}
		PlayerPrefs.SetString("FuelReloadTimes", fuelTimes);
		ProtectedPlayerPrefs.SetString("careerRewards", string.Join(",", new List<int>(_careerRewards).ConvertAll<string>(
			i => i.ToString()).ToArray()));

		ProtectedPlayerPrefs.SetString("CareerStageUnlocked", CareerStageUnlocked.ToString());
		
		ProtectedPlayerPrefs.SetString("unlockedContent", string.Join(",", _unlockedContent.ToArray()));
		
		ProtectedPlayerPrefs.SetInt("PlayerVehicleIndex", PlayerVehicleIndex);

		ProtectedPlayerPrefs.SetInt("ShowADS", ShowAds);
		
		ProtectedPlayerPrefs.SetString ("lastPainted", string.Join (",", new List<int> (_lastPainted).ConvertAll<string> (
			i => i.ToString ()).ToArray ()));
		
		PlayerPrefs.SetInt("MetricSystem", MetricSystem ? 1: 0);
		PlayerPrefs.SetString("Locale", Locale);
		PlayerPrefs.SetInt("InputType", (int)InputType);
		PlayerPrefs.SetFloat("BrakeOnSteer", BrakeOnSteer);
		PlayerPrefs.SetFloat("SFXVolume", SFXVolume);
		PlayerPrefs.SetFloat("MusicVolume", MusicVolume);
		PlayerPrefs.SetFloat("VoiceVolume", VoiceVolume);
		PlayerPrefs.SetInt("RandomMusic", RandomMusic? 1:0);
		PlayerPrefs.SetFloat("TiltSensitivity", TiltSensitivity);
		PlayerPrefs.SetInt("ScreenTilt", ScreenTilt? 1:0);
		PlayerPrefs.SetInt("Quality", (int)Quality);
		PlayerPrefs.SetInt("socialAuthenticate", socialAuthenticate ? 1 : 0);
		// Flushes all pending PlayerPrefs changes, including the protected ones made above, to
		// storage.
		PlayerPrefs.Save();
	}
		
	/// <summary>
	/// Sum of the best stars recorded per career event.
	/// </summary>
	public int GetStars() {
		
		int stars = 0;
		for (int i = 0; i < _careerRewards.Count; i++)
		{
			stars += _careerRewards[i];
		}
		
		Debug.Log("Collected stars: " + stars);
		return stars;
	}
	
	//overal reward
	public int GetRewardForCareerEvent(int eventIndex)
	{
		// Indices past the end report 0 stars.
		if(_careerRewards.Count > eventIndex)
			return _careerRewards[eventIndex];
		
		return 0;
	}
	
	public void SetRewardForCareerEvent(int eventIndex, int reward)
	{
		if(_careerRewards.Count > eventIndex)
		{
			// Keeps the higher of the stored and new values, so a worse replay never lowers the
			// stars.
			_careerRewards[eventIndex] = _careerRewards[eventIndex] > reward ? _careerRewards[eventIndex] : reward;
		}else if(_careerRewards.Count == eventIndex)
		{
			_careerRewards.Add(reward);
		}
		else{
			// Index beyond the end: every index from Count to eventIndex gets exactly one entry,
			// so the list ends with eventIndex+1 items.
			Debug.LogWarning("INVALID REWARD");
			
			for(int i = 0;i<eventIndex+1;i++)
			{
				if(i < _careerRewards.Count) continue;
				
				// The reward goes to the slot equal to LastPlayedCareerLevel, not to eventIndex.
				// With Count 2, eventIndex 4 and last level 3, the list becomes [a, b, 0, reward,
				// 0].
				if(i == Instance.LastPlayedCareerLevel) //player can not add events above his last event
				{
					_careerRewards.Add(reward);
				}
				else if(i == _careerRewards.Count)
				{
					_careerRewards.Add(0);
				}
			}
		}
	}
	
	/// <summary>
	/// Adds every map whose unlock event is at or below eventIndex and is not yet unlocked. It
	/// returns ("map", id) pairs only for maps added in this call and does not save.
	/// </summary>
	public List<KeyValuePair<string,string>> UnlockItemsForCareerEvent(int eventIndex)
	{
		List<KeyValuePair<string,string>> newUnlockedItems = new List<KeyValuePair<string, string>>(); 
		
		foreach (MapInfo map in GameSettings.Instance.AllMaps) {
			
			if(!_unlockedContent.Contains(map.Id) && map.UnlockEvent <= eventIndex)
			{
				_unlockedContent.Add(map.Id);
				newUnlockedItems.Add(new KeyValuePair<string, string>("map", map.Id));
			}
		}

		return newUnlockedItems;
	}

	public bool IsCarUnlocked(int index)
	{
		return _unlockedContent.Contains(GameSettings.Instance.AllVehicle[index].Id);
	}

	/// <summary>
	/// Returns true if the car was already owned (no charge) or just bought, and false if coins are
	/// short.
	/// </summary>
	public bool UnlockCar(int index)
	{
		VehicleInfo c = GameSettings.Instance.AllVehicle[index];

		if (!_unlockedContent.Contains(GameSettings.Instance.AllVehicle[index].Id)) {
			if(c.UnlockPrice <= Coins)
			{
				// The car's achievement is reported at full progress before the coins are
				// deducted. The purchase is then saved.
				SocialHelper.Instance.ReportAchievementProgress(c.AchievementID, 100);
				_unlockedContent.Add(GameSettings.Instance.AllVehicle[index].Id);
				Coins = Coins - c.UnlockPrice;
				Save();
				return true;
			}else{
				return false;
			}
			
		}
		else{
			return true;
		}
	}

	/// <summary>
	/// Like UnlockCar but keyed by the paint's Thumb, with no achievement report. An out-of-range
	/// paint index returns false.
	/// </summary>
	public bool UnlockPaintJob(int carindex, int paintjob)
	{
		VehicleInfo vi = GameSettings.Instance.AllVehicle[carindex];

		if (paintjob >= 0 && paintjob < vi.paints.Length)
		{
			VehiclePaintInfo pi = vi.paints[paintjob];

			if (!_unlockedContent.Contains (pi.Thumb)) {
				if (pi.UnlockPrice <= Coins)
				{
					_unlockedContent.Add (pi.Thumb);
					Coins = Coins - pi.UnlockPrice;
					Save ();
					return true;
				}
				else
				{
					return false;
				}
				
			} else {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Restores input, audio, tilt and unit settings to the same defaults Load uses, then saves;
	/// quality and locale are left alone.
	/// </summary>
	public void ResetControls()
	{
		InputType = InputType.TouchAutoGas;
		BrakeOnSteer = 1.32f;
		RandomMusic = false;
		SFXVolume = 0.8f;
		MusicVolume = 0.8f;
		VoiceVolume = 0.8f;
		TiltSensitivity = 1f;
		ScreenTilt = false;
		MetricSystem = true;

		Save();
	}

	/// <summary>
	/// Fuel is not capped here, so it can exceed MAX_FUEL.
	/// </summary>
	public void IncreaseFuel(uint c)
	{
		_Fuel += (int)c;

		// Drops the c earliest pending refills and rebuilds the rest. Example: 3 pending, 5
		// minutes to the next, c=1 leaves times at now+5 and now+25 minutes.
		int rmTimes = FuelReloadTimes.Count - (int)c;

		FuelReloadTimes.Clear();

		if (rmTimes > 0) {
			DateTime d = DateTime.Now + _NextFuel;
			for(int i = 0; i < rmTimes; i++)
			{
				FuelReloadTimes.Add(d);
				d += FUEL_RELOAD_TIME;
			}
		}
	}

	/// <summary>
	/// With onlyReloadTime true, only a refill time is appended and fuel stays the same; Load uses
	/// this to rebuild the list.
	/// </summary>
	public void DecreaseFuel(bool onlyReloadTime = false)
	{
		// Spending at zero fuel does nothing, and the caller gets no signal.
		if(_Fuel > 0 || onlyReloadTime)
		{
			// Above MAX_FUEL no refill time is queued, so spending from 11 to 10 starts no timer,
			// while 10 to 9 does.
			if(_Fuel <= MAX_FUEL)
			{
				int count = FuelReloadTimes.Count;
				if(count == 0) {
					FuelReloadTimes.Add(DateTime.Now + FUEL_RELOAD_TIME);
				}
				else {
					FuelReloadTimes.Add(FuelReloadTimes[count - 1] + FUEL_RELOAD_TIME);
				}
			}

			if(!onlyReloadTime)
				_Fuel = _Fuel - 1;
		}
	}
	
	/// <summary>
	/// Unity calls this every frame, and Load calls it once. It relies on the list being ascending
	/// so it can stop at the first future entry.
	/// </summary>
	private void Update() {
		DateTime now = DateTime.Now;
		int i = 0;
		while(i < FuelReloadTimes.Count) {
			if(now >= FuelReloadTimes[i]) {
				_NextFuel = new TimeSpan(0, 0, 0);
				FuelReloadTimes.RemoveAt(i);
				// Each elapsed entry returns one unit, capped at MAX_FUEL.
				if((_Fuel = _Fuel + 1) > MAX_FUEL)
					_Fuel = MAX_FUEL;
			}
			else{
				// Example: times of now-5 and now+15 minutes return one unit and leave
				// NextFuelLevel at 15 minutes.
				_NextFuel = FuelReloadTimes[i] - now;
				break;
			}
		}
	}

	void OnApplicationPause(bool paused) {
		if(paused) {
			Save();
		} else {
			// After the first load this Load call returns immediately, so resuming keeps the
			// in-memory state.
			Load();
		}
	}

	void OnApplicationQuit() {
		Save();
	}


	/// <summary>
	/// Set once by Load and never cleared.
	/// </summary>
	private bool ProfileLoaded = false;

	#endregion
}

/*
 * Instance is set in Awake to the latest awakened copy, so this object must wake before others
 * read it. PlayerVehicle indexes AllVehicle with the profile's vehicle index; GetCarByID scans
 * AllVehicle for a matching Id and returns null if none matches. SetupQuality maps the profile's
 * quality level onto the five render settings.
 */
using UnityEngine;

/// <summary>
/// The game data filled by the first scene and the settings of the next race; kept across scenes.
/// </summary>
public class GameSettings : MonoBehaviour
{
	public enum LastEvent
	{
		Menu,
		Career,
		QuickRace,
		Credits
	}

	public static GameSettings Instance { get; private set; }

	public VehicleInfo[] AllVehicle;
	public MapInfo[] AllMaps;
	public DriverInfo[] AllDirverNames;

	public GameType GameType = GameType.QUickRace;
	public GameMode GameMode = GameMode.Race;
	public int NumberOfDrivers = 4;
	public int laps = 3;
	public int targetScore = 10;
	public float difficulty = 3f;
	public OpponentsType opponents = OpponentsType.Random;
	public int raceTrack = 0;
	public int currentCareerEvent = 0;
	public GameItems UsedGameItems = GameItems.Nothing;

	public LastEvent lastEvent = LastEvent.Menu;
	public int lastMenuImage = 0;
	/// <summary>
	/// When true, the loading scene returns to the menu and clears this flag.
	/// </summary>
	public bool loadmenu = false;

	public QualityShader ShaderQuality;
	public QualityPosteffect PosteffectQuality;
	public QualityRain RainQuality;
	public QualitySandstorm SandstormQuality;
	public TerrainMeshResolution TerrainQuality = TerrainMeshResolution.Default;

	public VehicleInfo PlayerVehicle
	{
		get
		{
			// Throws if the profile's index is outside AllVehicle.
			return AllVehicle[PlayerProfile.Instance.PlayerVehicleIndex];
		}
	}

	void Awake()
	{
		Instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public VehicleInfo GetCarByID(string id)
	{
		for (int i = 0; i < AllVehicle.Length; i++)
		{
			if (AllVehicle[i].Id == id)
			{
				return AllVehicle[i];
			}
		}
		return null;
	}

	public void SetupQuality()
	{
		switch (PlayerProfile.Instance.Quality)
		{
			case QualityGame.Low:
				ShaderQuality = QualityShader.Simple;
				PosteffectQuality = QualityPosteffect.QP_None;
				RainQuality = QualityRain.QR_None;
				SandstormQuality = QualitySandstorm.QS_None;
				TerrainQuality = TerrainMeshResolution.Half;
				break;
			case QualityGame.High:
				ShaderQuality = QualityShader.Complex;
				PosteffectQuality = QualityPosteffect.QP_Full;
				RainQuality = QualityRain.QR_Complex;
				SandstormQuality = QualitySandstorm.QS_Simple;
				TerrainQuality = TerrainMeshResolution.Default;
				break;
			// Normal, and any other value, gets complex shaders, post effects without flare,
			// simple rain and full terrain.
			default:
				ShaderQuality = QualityShader.Complex;
				PosteffectQuality = QualityPosteffect.QP_WithoutFlare;
				RainQuality = QualityRain.QR_Simple;
				SandstormQuality = QualitySandstorm.QS_Simple;
				TerrainQuality = TerrainMeshResolution.Default;
				break;
		}
	}
}

/*
 * Runs one race scene in a Unity game. Awake reads GameSettings, builds the terrain, creates the
 * AI opponents and then the player car, keeps them all inactive, and picks spawn points. Start
 * then attaches one mode component (Race, Knockout, ABRace, Jam, Collector or Freeride) and
 * subscribes it to the GameStateChangedHandler event. Play moves through the gameState field:
 * ItemShopping for career events, then Starting (which spawns the cars), a countdown into Racing,
 * then Paused, Ending and Ended, with most transitions broadcast through GameStateChanged. Update
 * drives the countdown, standings, compass and map wrapping. UpdateResults ranks drivers, pays
 * career rewards and logs analytics, and coroutines then chain the reward and results panels.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using FMOD.Studio; 
using System;
using Analytics;

/// <summary>
/// Signature for the GameStateChanged event; the mode components created in the Create* methods
/// subscribe their OnGameStateChanged to it, so they hear every state that GameStateChanged
/// broadcasts.
/// </summary>
public delegate void GameStateChangedHandler(GameState state);

/// <summary>
/// Scene-level singleton reached through Instance. Most of the public UI fields are wired in the
/// Inspector and are used without null checks, so each must be assigned before the scene runs.
/// </summary>
public class GameLogic : MonoBehaviour 
{
  
   
    public GameObject referenceTerrain;      
    public GameObject navMeshAgentPrefab;

    [HideInInspector]
    private static GameLogic instance;

    private TerrainManager terrainManager;

    private GameMode gameMode;
    private GameState gameState;

    /// <summary>
    /// The human-controlled car. CreateVehicles adds it after every AI car, so it is the last entry
    /// in vehicles, which SpawnVehicles relies on.
    /// </summary>
    private DriverPlayer playerVehicle;

    public GameObject CurrentCheckpoint;
    /// <summary>
    /// Straight-line distance from the player to its current Target. Update recomputes it on each
    /// unpaused frame and formats it into DistanceLabel while Racing.
    /// </summary>
    public float Distance;
    /// <summary>
    /// Sum of the straight distances between consecutive checkpoints, rebuilt by CreateRace,
    /// CreateKnockout and CreateABRace. UpdatePositionsLabel multiplies DistanceTraveled gaps by
    /// it, so with trackLength 2000 a gap of 0.05 reads as 100 units.
    /// </summary>
    public float trackLength;
    public GameObject groundParticleSystem;
    public GameObject waterParticleSystem;

    public GameObject WorldArrow;
    public GameObject GUIArrow;
    public GameObject GUIArrowTarget;

    public GameObject RTCam;
    public GameObject Compass;

    public GameObject CameraChangedButton;
    
    public Image CountDownPanel;
    public Text CountDownLabel;
    
    public Image ResultsPanel;
    public Image FuelPanel;
    public Image CashPanel;
    public Image ItemPanel;
    public Image RewardCardsPanel;
    public GameObject Header;
    public Text ResultsScoreLabel;
    public Image[] ResultsStars;


    public Image PreResultsPanel;
    public Text PreResultsPanelStateLabel;

    public event GameStateChangedHandler GameStateChangedHandler;
    public Image ResultsShield;
    public Image ResultsShield2;
    public Image PausePanel;
    
    public Button PauseButton;

    public Text DistanceLabel;
    public Image CompassPanel;
    public Text PositionsLabel;
    public Text TopInfoLabel;    
    
    
    public Image RewardPanel;
    public RawImage RewardImage;
    public Image RewardImage2;
    public Text RewardText; 
    public Text RewardText2;
    public Button RewardButton;
	public Button Rescue;

    public PositionLabel[] positionLabels;
    public ResultsPositionLabel[] resultsPositionLabels;

    public Text playerSpeed;
    private GameObject playerSpeedPanel;

    public Image IngameMessage;
    public Text IngameMessageText;
    public Image WrongCheckpoint;

    public Text ResultTitle;
    public Text ResultLabel;
    public Text ResultsPosition;
    public Text ResultsPosition2;
    public Text ResultsPosition3;
    public Text ResultsPosition4;

    public GameObject ResultsCareerItemsHolder;
    public Image[] ResultsCareerBadges;
    public Image[] ResultsQuickRaceImages;
    public Text ResultsCareerRewardText;
    public Button ResultsCareerRewardDoubler;
    public Button ResultsRestartButton;
    private Animator ResultsCareerRewardTextAnimator;
    /// <summary>
    /// Coins paid for the finishing place in a career event. It is kept so that DoubleReward can
    /// add the same amount again, and it is reset to 0 on every Starting frame.
    /// </summary>
    private int CareerReward = 0;

    public MenuSound GUISounds;
    public VoiceEmitter Voices;

    private GameObject playArea;
    private SoundManager soundManager;
    private CarCamera carCamera;

    List<EventInstance> emitters = new List<EventInstance>();
    public List<Driver> vehicles = new List<Driver>();
    /// <summary>
    /// Driver/value pairs that UpdatePositionsLabel sorts by value, highest first, and rebuilds in
    /// score modes. While it is null, no standings work is done.
    /// </summary>
    public List<KeyValuePair<Driver, float>> Positions;

    /// <summary>
    /// Seconds left in the start countdown. RestartGame puts it back to 4, and RefreshCountDown
    /// lowers it by Time.deltaTime on each frame it runs.
    /// </summary>
    private float countDown = 4.0f;
    /// <summary>
    /// Filled by SetupSpawnPoints from one randomly chosen group. SpawnVehicles places the i-th car
    /// at entry i.
    /// </summary>
    private List<Transform> spawnPoints = new List<Transform>();
    public GameObject StartCamera;

    public string GroundSoundEvent = "event:/CarSounds/Ground";
    public float GroundSoundType = 0.1f;
    public float WaterLevel = 0.1f;

    public Font fnt;

    /// <summary>
    /// Drivers in finishing order. UpdateResults appends every driver not yet in it, in current
    /// standings order, before printing times, and RestartGame clears it.
    /// </summary>
    public List<Driver> finished = new List<Driver>();

    private SpriteRenderer CompassTargetIndicator;
    private Sprite CompasstargetSprite;
    private Sprite CompasstargetSpriteArrow;

    /// <summary>
    /// Set true only when the advert callback reports success. It gates the reward-doubler button
    /// and is cleared once the video has been offered.
    /// </summary>
    private bool videoLoaded = false;
    /// <summary>
    /// Set by HandleCareer when the event just placed in is the final career entry; menuCoroutine
    /// reads it to decide whether to route to the credits.
    /// </summary>
    private bool waslast = false;

    public string playerNameShort = string.Empty;
    public string playerNameShorter = string.Empty;

    /// <summary>
    /// Pairs of reward kind and id from UnlockItemsForCareerEvent. OnRewardNextButton consumes them
    /// from the end, so they are shown in reverse order.
    /// </summary>
    List<KeyValuePair<string, string>> rewards = new List<KeyValuePair<string, string>>();

    /// <summary>
    /// Time scale that is restored after pause, restart and return to menu; OnPause sets 0 instead.
    /// </summary>
    private float defaultTimeScale = 1.0f;

    /// <summary>
    /// Looked up by CreateVehicles and CreateCareerGameMode only in career games, so it stays null
    /// in quick races, which GetCatchupFactor tests for.
    /// </summary>
    private CareerSettings.sCareerEvent CurrentCareerEvent;
    /// <summary>
    /// Makes the Ended-state panel switch in Update run only once; it is reset on every Starting
    /// frame.
    /// </summary>
    private bool gameendedonce = false;

    /// <summary>
    /// Floor of countDown on the previous frame. RefreshCountDown uses it to play each countdown
    /// voice once per whole second; the value 4 means no voice has played yet.
    /// </summary>
    private int countdownlastnumber = 4;
    /// <summary>
    /// Scratch lists reused by UpdatePositionsLabel for score tie-breaking; both are cleared at the
    /// start of each use.
    /// </summary>
    private List<KeyValuePair<Driver, float>> Positions_sublist = new List<KeyValuePair<Driver, float>>();
    private List<KeyValuePair<Driver, float>> Positions_temp = new List<KeyValuePair<Driver, float>>();

    // Use this for initialization
    void Awake()
    {
        // Clears any item flags left over from an earlier event; SpawnVehicles and
        // BackFromItemShop test these flags.
        GameSettings.Instance.UsedGameItems = GameItems.Nothing;
        // Targets 60 fps and keeps the screen from sleeping during a race.
        Application.targetFrameRate = 60;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        SetupQuality();

        // Read before SetupSpawnPoints and the track-based Create* methods, which all look up
        // children named by this number.
        currentRaceTrack = GameSettings.Instance.raceTrack;
        // Music starts as soon as the scene wakes. The null test covers a missing component, but
        // GameObject.Find must still return an object with that name.
        soundManager = GameObject.Find("soundmanager").GetComponent<SoundManager>();
        if (soundManager != null)
        {
            soundManager.PlayRandomMusicFromPool();
        }


        gameObject.AddComponent<Localizer>();
        // Frees assets left from the previous scene before the terrain and cars are loaded.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();


        // Published before the terrain and cars are built, so Instance is valid for anything that
        // runs after this point.
        instance = this;
        

        gameMode = GameSettings.Instance.GameMode;

        // The order matters: the terrain must exist before the mode setup asks it for the player
        // area, and CreateVehicles must run before the label code below reads playerVehicle.
        CreateTerrain();
        CreateVehicles();
		SetupSpawnPoints();
        

		

        // Seeds the top label for the mode before the first standings update; Start then hides its
        // panel until the countdown reaches GO.
        if (gameMode == GameMode.Freeride)
        {
            TopInfoLabel.transform.parent.gameObject.SetActive(false);
        }
        else if (gameMode == GameMode.Jam)
        {
            TopInfoLabel.text = "Gates: " + playerVehicle.Score + "/" + GameSettings.Instance.targetScore;
        }
        else if (gameMode == GameMode.ABRace)
        {
            // Progress as a whole percent clamped to 0..100: a DistanceTraveled of 0.437 gives
            // 43.7, which rounds to 44 and shows as "44%".
            TopInfoLabel.text = Mathf.Clamp(Mathf.RoundToInt(Mathf.Max(0, playerVehicle.DistanceTraveled) * 100.0f), 0, 100) + "%";
        }
        else if (gameMode == GameMode.Collector)
        {            
            TopInfoLabel.text = "Score: " + playerVehicle.Score + "/" + GameSettings.Instance.targetScore;
        }
        else if (gameMode == GameMode.Race || gameMode == GameMode.Knockout)
        {
            // The lap shown is capped at the total, so currentLap 4 with 3 laps reads "Laps: 3/3".
            TopInfoLabel.text = "Laps: " + (playerVehicle.currentLap > GameSettings.Instance.laps ? GameSettings.Instance.laps : playerVehicle.currentLap) + "/" + GameSettings.Instance.laps;
        }

        // Shows one standings row per driver (NumberOfDrivers of them) and none in Freeride, so
        // both label arrays must hold at least NumberOfDrivers entries.
        for (int i = 0; i < positionLabels.Length; i++) {
            positionLabels[i].gameObject.SetActive(i < GameSettings.Instance.NumberOfDrivers && gameMode != GameMode.Freeride);
        }
        
        for (int i = 0; i < resultsPositionLabels.Length; i++)
        {
            resultsPositionLabels[i].gameObject.SetActive(i < GameSettings.Instance.NumberOfDrivers && gameMode != GameMode.Freeride);
        }
      
        // Resets the countdown animation so that a fresh start plays from the beginning.
        CountDownPanel.GetComponent<Animator>().SetTrigger("default1");
        PreResultsPanel.gameObject.SetActive(false);

        Time.timeScale = defaultTimeScale;
        Input.multiTouchEnabled = true;

        RewardImage2.gameObject.SetActive(false);
        // Cached for DoubleReward, which replays its "Change" state.
        ResultsCareerRewardTextAnimator = ResultsCareerRewardText.gameObject.GetComponent<Animator>(); 
    }
    /// <summary>
    /// Applies the player's graphics settings: the shader keywords, bloom on the main camera, and
    /// which weather-effect children of that camera are active.
    /// </summary>
    private void SetupQuality()
    {
        // The two keywords are always set as opposites, so shaders see exactly one of them
        // enabled.
        if (GameSettings.Instance.ShaderQuality == QualityShader.Simple)
        {
            Shader.EnableKeyword("SIMPLE_OFF");
            Shader.DisableKeyword("SIMPLE_ON");
        }
        else
        {
            Shader.EnableKeyword("SIMPLE_ON");
            Shader.DisableKeyword("SIMPLE_OFF");
        }
        
        // Camera.main must exist; the Bloom component is optional and is skipped when it is
        // absent.
        Bloom bm = Camera.main.GetComponent<Bloom>();
        if (bm)
        {
            switch (GameSettings.Instance.PosteffectQuality)
            {
                case (QualityPosteffect.QP_None):
                    bm.enabled = false;
                    break;
                case (QualityPosteffect.QP_WithoutFlare):
                    bm.enabled = true;
                    bm.enableFlare = false;
                    break;
                default:
                    bm.enabled = true;
                    bm.enableFlare = true;
                    break;
            }
        }


        // Either child may be missing, so each SetActive call is guarded. QR_Simple shows "Rain",
        // QR_Complex shows "Rain_coll", and any other setting hides both.
        Transform RainWind = Camera.main.transform.FindChild("Rain");
        Transform RainLowQuality = Camera.main.transform.FindChild("Rain_coll");
        if (GameSettings.Instance.RainQuality == QualityRain.QR_Simple)
        {            
            if (RainWind)
            {
                RainWind.gameObject.SetActive(true);
            }
            if (RainLowQuality)
            {
                RainLowQuality.gameObject.SetActive(false);
            }
        }
        else if (GameSettings.Instance.RainQuality == QualityRain.QR_Complex)
        {
            if (RainWind)
            {
                RainWind.gameObject.SetActive(false);
            }
            if (RainLowQuality)
            {
                RainLowQuality.gameObject.SetActive(true);
            }
        }
        else
        {
            if (RainWind)
            {
                RainWind.gameObject.SetActive(false);
            }
            if (RainLowQuality)
            {
                RainLowQuality.gameObject.SetActive(false);
            }
        }

        // The "Camera_Effects" child is shown only for QS_Simple and hidden for every other
        // setting.
        Transform DustStorm = Camera.main.transform.FindChild("Camera_Effects");
        if (GameSettings.Instance.SandstormQuality == QualitySandstorm.QS_Simple)
        {
            if (DustStorm)
            {
                DustStorm.gameObject.SetActive(true);
            }
        }
        else
        {
            if (DustStorm)
            {
                DustStorm.gameObject.SetActive(false);
            }
        }
    }
   
    public static GameLogic Instance
    {
        get { return instance; }
    }

    public TerrainManager TerrainManager
    {
        get { return terrainManager; }
    }
    
    public GameMode GameMode
    {
        get { return gameMode; }
    }

    public GameState GameState
    {
        get { return gameState; }
    }

    public DriverPlayer PlayerVehicle
    {
        get { return playerVehicle; }
    }


	/// <summary>
	/// Runs after the Awake calls of the scene's objects, so the vehicles, terrain and spawn points
	/// already exist when the mode is built here.
	/// </summary>
	private void Start()
	{
        countdownlastnumber = 4;
        Resources.UnloadUnusedAssets();
        
        // Career events begin in ItemShopping with the item panel open, so their cars are not
        // spawned until BackFromItemShop. Quick races go straight to Starting, which spawns the
        // cars right away.
        if (GameSettings.Instance.GameType == GameType.Career)
        {
            CreateCareerGameMode();
        }
        else
        {
            CreateGameMode();
        }
        
        
        CompassTargetIndicator = GUIArrowTarget.GetComponent<SpriteRenderer>();
        
        // Collector uses one pair of compass sprites and every other mode another pair. Update
        // swaps in the arrow variant when the target lies outside the compass arc.
        CompasstargetSpriteArrow = gameMode == GameMode.Collector ? Resources.Load<Sprite>("compass_icon_geoarrow") : Resources.Load<Sprite>("compass_icon_gatearrow");
        CompasstargetSprite =  gameMode == GameMode.Collector ? Resources.Load<Sprite>("compass_icon_geo") : Resources.Load<Sprite>("compass_icon_gate");
        
        CompassTargetIndicator.sprite = CompasstargetSprite;

        // These HUD pieces stay hidden until RefreshCountDown reaches GO.
        RewardPanel.gameObject.SetActive(false);

        PausePanel.gameObject.SetActive(false);
        PauseButton.gameObject.SetActive(false);
        PositionsLabel.gameObject.SetActive(false);
        playerSpeedPanel = playerSpeed.transform.parent.gameObject;
        playerSpeedPanel.SetActive(false);
        TopInfoLabel.transform.parent.gameObject.SetActive(false);
        RTCam.transform.parent.gameObject.SetActive(true);
        WrongCheckpoint.gameObject.SetActive(false);
        IngameMessage.gameObject.SetActive(false);

        
        if (GameSettings.Instance.GameType == GameType.Career)
        {
            // Requests an advert in advance so that the reward-doubler button can be offered on
            // the results screen.
            LoadRewardVideo();
        }
    }
    /// <summary>
    /// videoLoaded is cleared first and set true only if the callback reports success, so a failed
    /// load leaves the doubler hidden.
    /// </summary>
    private void LoadRewardVideo()
    {
        videoLoaded = false;
        AdvertManager.Instance.LoadRewardVideo((bool success) =>
        {
            if (success) { 
                videoLoaded = true;
            }
        });
    }

    /// <summary>
    /// Returns "st", "nd" and "rd" for 1, 2 and 3 and "th" for every other value, so both 11 and 21
    /// give "th".
    /// </summary>
    private string PositionPostfix(int pos)
    {
        string postfix = "th";
        switch(pos)
        {
            case 1:
            postfix = "st";
            break;
            case 2:
            postfix = "nd";
            break;  
            case 3:
            postfix = "rd";
            break;  
            default:
            postfix = "th";
            break;  
        }
        return postfix;
    }
    /// <summary>
    /// Shows the first pending reward by consuming one entry; it does nothing when no rewards are
    /// pending.
    /// </summary>
    public void UpdateRewards()
    {
        if (rewards.Count == 0)
        {
            return;
        }
 
        OnRewardNextButton();


    }
    /// <summary>
    /// Builds the results screen at race end (called from Update's Ending case). It ranks drivers
    /// by the rule of the current mode, fills resultsPositionLabels and sets the star count. Shared
    /// code then plays voice lines, passes the place to HandleCareer, pays career coins and logs
    /// analytics. myPosition stays 0 for Freeride and for any mode not matched below.
    /// </summary>
    public void UpdateResults()
    {
        CameraChangedButton.SetActive(false);
        // Refreshes the standings first so that Positions is sorted before it is read below.
        UpdatePositionsLabel();
        int myPosition = 0;
        if (gameMode == GameMode.Race)
        {   
            // Time estimate: every driver still racing except the player gets time = player time ×
            // ((1 + player DistanceTraveled) − own DistanceTraveled). With the player at 120 s and
            // 1.0, a rival at 0.75 gets 120 × 1.25 = 150 s. The labels below print these
            // overwritten times.
            List<KeyValuePair<Driver, float>> keys = new List<KeyValuePair<Driver, float>>();
            foreach (KeyValuePair<Driver, float> kvp in Positions)
            {
                keys.Add(new KeyValuePair<Driver, float>(kvp.Key, kvp.Key.time));
            }
            for (int i = 0; i < keys.Count; i++)
            {
                if (keys[i].Key.isRacing)
                {
                    if (!keys[i].Key.Equals(playerVehicle))
                    {
                        keys[i].Key.time = playerVehicle.time * ((1 + playerVehicle.DistanceTraveled) - keys[i].Key.DistanceTraveled);
                    }
                }
                
            }
            keys.Sort(delegate(KeyValuePair<Driver, float> firstPair, KeyValuePair<Driver, float> nextPair)
            {return firstPair.Value.CompareTo(nextPair.Value); });
            
           

             // Drivers that did not finish are appended after those that did, in current standings
             // order, so every driver gets a results row.
             if (finished.Count < vehicles.Count)
            {
                for (int i = 0; i < Positions.Count; i++)
                {
                    if (!finished.Contains(Positions[i].Key))
                    {
                        finished.Add(Positions[i].Key);
                    }
                }
            }
            // Starts from RacePosition and is overwritten below with the player's row index + 1
            // once the player is found in finished.
            myPosition = Instance.PlayerVehicle.RacePosition;
            for (int i = 0; i < finished.Count; i++)
            {
                // Formats the time as mm:ss.fff: 75.5 s gives minutes 1 and seconds 15.5, printed
                // as "01:15.500". Seconds are clamped to 0..60.
                int minutes = Mathf.FloorToInt(finished[i].time / 60.0f);
                float seconds = Mathf.Clamp(finished[i].time - minutes * 60, 0, 60);                
                string niceTime = string.Format("{0:00}:{1:00.000}", minutes, seconds);
                
                // The fifth argument is 3 for first place, 2 and 1 for second and third, and 0 for
                // every place below that.
                resultsPositionLabels[i].SetValues(finished[i].identifier, niceTime, finished[i].carName, (i + 1) + ".", (3-i)<0?0:3 - i, finished[i].Equals(playerVehicle), GameSettings.Instance.GameType == GameType.Career);
                if (finished[i].Equals(playerVehicle))
                {
                    myPosition = i + 1;
                    // A win counts toward RacesWon only when the race had at least one opponent.
                    if (i == 0 && GameSettings.Instance.NumberOfDrivers > 1)
                    {
                        PlayerProfile.Instance.RacesWon += 1;
                    }
                }
            }
            // Stars shown = 4 − place: first place gets 3, second 2, third 1, and fourth or lower
            // none.
            for (int i = 0; i < ResultsStars.Length; i++)
            {
                ResultsStars[i].gameObject.SetActive(i < (4 - myPosition));
            }
        }
        else if (gameMode == GameMode.ABRace)
        {
            // Same ranking as the Race branch; the top label is pinned to 100% because the run is
            // over.
            TopInfoLabel.text = "100%";
            List<KeyValuePair<Driver, float>> keys = new List<KeyValuePair<Driver, float>>();
            foreach (KeyValuePair<Driver, float> kvp in Positions)
            {
                keys.Add(new KeyValuePair<Driver, float>(kvp.Key, kvp.Key.time));
            }
            for (int i = 0; i < keys.Count; i++)
            {
                if (keys[i].Key.isRacing)
                {
                    if (!keys[i].Key.Equals(playerVehicle))
                    {
                        keys[i].Key.time = playerVehicle.time * ((1 + playerVehicle.DistanceTraveled) - keys[i].Key.DistanceTraveled);
                    }
                }

            }
            keys.Sort(delegate(KeyValuePair<Driver, float> firstPair, KeyValuePair<Driver, float> nextPair)
            {return firstPair.Value.CompareTo(nextPair.Value); });

            if (finished.Count < vehicles.Count)
            {
                for (int i = 0; i < Positions.Count; i++)
                {
                    if (!finished.Contains(Positions[i].Key))
                    {
                        finished.Add(Positions[i].Key);
                    }
                }
            }
            myPosition = Instance.PlayerVehicle.RacePosition;
            for (int i = 0; i < finished.Count; i++)
            {
                int minutes = Mathf.FloorToInt(finished[i].time / 60.0f);
                float seconds = Mathf.Clamp(finished[i].time - minutes * 60, 0, 60);
                string niceTime = string.Format("{0:00}:{1:00.000}", minutes, seconds);

                resultsPositionLabels[i].SetValues(finished[i].identifier, niceTime, finished[i].carName, (i + 1) + ".", (3-i)<0?0:3 - i, finished[i].Equals(playerVehicle), GameSettings.Instance.GameType == GameType.Career);
                if (finished[i].Equals(playerVehicle))
                {
                    myPosition = i + 1;
                    if (i == 0 && GameSettings.Instance.NumberOfDrivers > 1)
                    {
                        PlayerProfile.Instance.RacesWon += 1;
                    }
                }
            }
            for (int i = 0; i < ResultsStars.Length; i++)
            {
                ResultsStars[i].gameObject.SetActive(i < (4 - myPosition));
            }
        }
        else if (gameMode == GameMode.Jam || gameMode == GameMode.Collector)
        {            
           
            // Score modes rank by Score, highest first, and within each run of equal scores by
            // lastPickupTime ascending. Of two drivers on 5 points, the one whose last pickup came
            // earlier ranks higher.
            List<KeyValuePair<Driver, int>> keys = new List<KeyValuePair<Driver, int>>();
            foreach (Driver d in vehicles)
            {
                keys.Add(new KeyValuePair<Driver, int>(d, d.Score));
            }          
            keys.Sort(delegate(KeyValuePair<Driver, int> firstPair, KeyValuePair<Driver, int> nextPair)
            {return nextPair.Value.CompareTo(firstPair.Value); });
            
            int lastscore = 0;
            List<KeyValuePair<Driver, int>> tempsublist = new List<KeyValuePair<Driver, int>>();
            List<KeyValuePair<Driver, int>> tempList = new List<KeyValuePair<Driver, int>>();
            
            int j = 0;
            // Walks runs of equal scores: j is the first index not yet copied, and after each run
            // tempList.Count is where the next run starts. For example, scores 7, 5, 5, 2 produce
            // the runs [7], [5, 5] and [2].
            while (j < keys.Count)
            {

                lastscore = keys[j].Key.Score;
                tempsublist.Clear();
                for (int i = j; i < keys.Count; i++)
                {
                    if (keys[i].Key.Score == lastscore)
                    {
                        tempsublist.Add(keys[i]);
                    }
                    else {
                        break;
                    }
                    
                }


                if (tempsublist.Count > 1)
                {
                 
                    tempsublist.Sort(delegate(KeyValuePair<Driver, int> firstPair, KeyValuePair<Driver, int> nextPair)
                    { return firstPair.Key.lastPickupTime.CompareTo(nextPair.Key.lastPickupTime); });
                }
                tempList.AddRange(tempsublist);

                j = tempList.Count;
                
            }
            keys = tempList;
            for (int i = 0; i < keys.Count; i++)
            {
                lastscore = keys[i].Key.Score;
                resultsPositionLabels[i].SetValues(keys[i].Key.identifier, lastscore.ToString(), keys[i].Key.carName, (i + 1) + ".", (3-i)<0?0:3 - i, keys[i].Key.Equals(playerVehicle), GameSettings.Instance.GameType == GameType.Career);

                if (keys[i].Key.Equals(playerVehicle))
                {
                    // Collected gates or pins are added to the profile only when the race had
                    // opponents.
                    if (GameSettings.Instance.NumberOfDrivers > 1)
                    {
                        if (gameMode == GameMode.Jam)
                        {
                            PlayerProfile.Instance.GatesCollected += lastscore;
                        }
                        else
                        {
                            PlayerProfile.Instance.PinsCollected += lastscore;
                        }
                    }
                    myPosition = i + 1;
                }
            }
            // Unlike the Race and ABRace branches, this branch writes the place back to
            // RacePosition, which rewardhideCoroutine reads later.
            Instance.PlayerVehicle.RacePosition = myPosition;
            for (int i = 0; i < ResultsStars.Length; i++)
            {
                ResultsStars[i].gameObject.SetActive(i < (4 - myPosition));
            }
        }
        else if (GameSettings.Instance.GameMode == GameMode.Knockout)
        {
            // Knockout ranks by Score alone, highest first; the top row says WINNER and every
            // other row says KO.
            myPosition = Instance.PlayerVehicle.RacePosition;
            List<KeyValuePair<Driver, int>> keys = new List<KeyValuePair<Driver, int>>();
            foreach (Driver d in vehicles)
            {
                keys.Add(new KeyValuePair<Driver, int>(d, d.Score));
            }
            keys.Sort(delegate(KeyValuePair<Driver, int> firstPair, KeyValuePair<Driver, int> nextPair)
            { return nextPair.Value.CompareTo(firstPair.Value); });
            
            for (int i = 0; i < keys.Count; i++)
            {
                string place = "KO";
                if (i == 0)
                {
                    place = "WINNER";
                }
                if (keys[i].Key == PlayerVehicle)
                {
                    
                    myPosition = i + 1;
                }
                resultsPositionLabels[i].SetValues(keys[i].Key.identifier, place, keys[i].Key.carName, (i + 1) + ".", (3-i)<0?0:3 - i, keys[i].Key.Equals(playerVehicle), GameSettings.Instance.GameType == GameType.Career);
                if (keys[i].Key.Equals(playerVehicle))
                {
                    if (i == 0 && GameSettings.Instance.NumberOfDrivers > 1)
                    {
                        PlayerProfile.Instance.RacesWon += 1;
                    }
                }
            }
            Instance.PlayerVehicle.RacePosition = myPosition;
            for (int i = 0; i < ResultsStars.Length; i++)
            {
                ResultsStars[i].gameObject.SetActive(i < (4 - myPosition));
            }
        
        }
        else
        { 
        
        
        }

        // Places 1–3 get a congratulation plus a place call, places 4–6 get only the place call,
        // and any other value (including 0) plays nothing.
        switch (myPosition)
        {
            case 1:
                Voices.PlayEvent(eVoices.Congratulations, 1.5f);
                Voices.PlayEvent(eVoices.You_Win, 3.0f);
                break;
            case 2:
                Voices.PlayEvent(eVoices.Congratulations, 1.5f);
                Voices.PlayEvent(eVoices.Second, 3.0f);
                break;
            case 3:
                Voices.PlayEvent(eVoices.Congratulations, 1.5f);
                Voices.PlayEvent(eVoices.Third, 3.0f);
                break;
            case 4:
                Voices.PlayEvent(eVoices.Fourth, 3.0f);

                break;
            case 5:
                Voices.PlayEvent(eVoices.Fifth, 3.0f);

                break;
            case 6:
                Voices.PlayEvent(eVoices.Sixth, 3.0f);

                break;

            default:
                break;
        }
		// Place 0 shows the loss text. Otherwise the number is followed by a localized suffix, and
		// every place above 3 shares "format.4".
		PreResultsPanelStateLabel.text = myPosition == 0 ? Locale.Get("ig.preresults.state.value.loss") : myPosition + Locale.Get("format." + (myPosition > 3 ? 4: myPosition));

        // Career progress is recorded, and the profile saved, before the coins below are added.
        HandleCareer(myPosition);

        ResultsPosition.text =  myPosition.ToString();
        ResultsPosition3.text = myPosition.ToString();
        ResultsPosition2.text = Locale.Get("format." + (myPosition > 3 ? 4: myPosition));
        ResultsPosition4.text =  Locale.Get("format." + (myPosition > 3 ? 4: myPosition));

        ResultsCareerItemsHolder.SetActive(GameSettings.Instance.GameType == GameType.Career);
        for (int i = 0; i < ResultsQuickRaceImages.Length; i++)
        {
            ResultsQuickRaceImages[i].gameObject.SetActive(!(GameSettings.Instance.GameType == GameType.Career));
        }
        // The coin reward comes from the career event's table for places 1–3 and is 0 otherwise.
        // The doubler button appears only when the reward is positive and a video is loaded.
        if (GameSettings.Instance.GameType == GameType.Career)
        {
            switch (myPosition)
            {
                case 1:
                    CareerReward = CurrentCareerEvent.Rewards.first;
                    break;
                case 2:
                    CareerReward = CurrentCareerEvent.Rewards.second;
                    break;
                case 3:
                    CareerReward = CurrentCareerEvent.Rewards.third;
                    break;
                default:
                    CareerReward = 0;
                    break;
            }

            // The reward is added once here; DoubleReward may add the same amount a second time.
            PlayerProfile.Instance.Coins += CareerReward;

            ResultsCareerRewardText.text = "$" + CareerReward;
            if (CareerReward > 0 && videoLoaded)
            {
                ResultsCareerRewardDoubler.gameObject.SetActive(true);
            }
            else
            {
                ResultsCareerRewardDoubler.gameObject.SetActive(false);
            }
            for (int i = 0; i < ResultsCareerBadges.Length; i++)
            {
                ResultsCareerBadges[i].sprite = Resources.Load<Sprite>(CurrentCareerEvent._EventBadge);
            }
        }
        
      
        // The top three places tint both shields with three different colours, and every other
        // place makes them fully transparent. Career games show ResultsShield, and quick races
        // show ResultsShield2.
        switch (myPosition)
        {
            case 1:
                ResultsShield.color = new Color(1.0f, 0.89411765f, 0.0f, 1.0f);
                ResultsShield2.color = new Color(1.0f, 0.89411765f, 0.0f, 1.0f);
                break;
            case 2:
                ResultsShield.color = new Color(0.8039216f, 0.8039216f, 0.8039216f, 1.0f);
                ResultsShield2.color = new Color(0.8039216f, 0.8039216f, 0.8039216f, 1.0f);
                break;
            case 3:
                ResultsShield.color = new Color(0.9019608f, 0.61960787f, 0.18431373f, 1.0f);
                ResultsShield2.color = new Color(0.9019608f, 0.61960787f, 0.18431373f, 1.0f);
                break;
            default:
                ResultsShield.color = new Color(0, 0, 0, 0.0f);
                ResultsShield2.color = new Color(0, 0, 0, 0.0f);
                break;
        }
        ResultsShield.gameObject.SetActive(GameSettings.Instance.GameType == GameType.Career);
        ResultsShield2.gameObject.SetActive(GameSettings.Instance.GameType != GameType.Career);

        // Analytics: career finishes log "Finish Career Event" with the event name, quick races
        // log "Finish Quick Race", and both add the mode, car and place.
        Dictionary<string, string> FlurryParams = new Dictionary<string, string>();
        string FlurryEvent;
        if (GameSettings.Instance.GameType == GameType.Career)
        {
            FlurryEvent = "Finish Career Event";
            FlurryParams.Add("Career Event", CurrentCareerEvent._EventName);
        }
        else
        {
            FlurryEvent = "Finish Quick Race";
        }
        FlurryParams.Add("GameMode", gameMode.ToString());
        FlurryParams.Add("Player Car", GameSettings.Instance.PlayerVehicle.Name);
        FlurryParams.Add("pos", myPosition.ToString());
        MonoSingleton<Flurry>.Instance.LogEvent(FlurryEvent, FlurryParams);
    }
    
    
    /// <summary>
    /// Records career progress for a place. Any place below 4, including 0, stores 4 − place stars
    /// (first place gives 3), unlocks rewards, and advances the unlocked stage and next level
    /// unless this was the final event. Places of 4 or more keep this event as the last one played.
    /// The profile is saved in every case, quick races included.
    /// </summary>
    public void HandleCareer(int myPosition)
    {
        if (GameSettings.Instance.GameType == GameType.Career)
        {   
          
            if (myPosition < 4)
            {
                PlayerProfile.Instance.SetRewardForCareerEvent(GameSettings.Instance.currentCareerEvent, 4 - myPosition);
                rewards = PlayerProfile.Instance.UnlockItemsForCareerEvent(GameSettings.Instance.currentCareerEvent);
                // The unlocked stage moves forward only when this event was the furthest one
                // unlocked, so replaying an older event unlocks nothing new. It never advances
                // past the last index, Career.Length − 1.
                if (GameSettings.Instance.currentCareerEvent == PlayerProfile.Instance.CareerStageUnlocked && GameSettings.Instance.currentCareerEvent + 1 != CareerSettings.Instance.Career.Length)
                {
                    PlayerProfile.Instance.CareerStageUnlocked = GameSettings.Instance.currentCareerEvent + 1;
                }
                 if (GameSettings.Instance.currentCareerEvent + 1 != CareerSettings.Instance.Career.Length)
                {
                    PlayerProfile.Instance.LastPlayedCareerLevel = GameSettings.Instance.currentCareerEvent + 1;
				}

				// Marks the final event so that menuCoroutine can route to the credits.
				waslast = (GameSettings.Instance.currentCareerEvent + 1 == CareerSettings.Instance.Career.Length);

				
            }
            else
            {
                PlayerProfile.Instance.LastPlayedCareerLevel = GameSettings.Instance.currentCareerEvent;
            }
        }
        PlayerProfile.Instance.Save();
    }
	void OnDisable() 
	{
		
	}


	/// <summary>
	/// Each frame this runs the state machine, then handles Escape, then does the compass and
	/// map-edge wrapping unless the state is Ended, Ending or Paused.
	/// </summary>
	void Update()
	{
        
        switch (gameState) {
			// Starting covers the countdown before GO; RefreshCountDown switches the state to
			// Racing during the last second.
			case GameState.Starting:
                CareerReward = 0;
                if (DistanceLabel.enabled)
                {
                    DistanceLabel.enabled = false;
                }
                RefreshCountDown();
                UpdatePositionsLabel();
                gameendedonce = false;
            
                break;

			case GameState.Racing:
                // The countdown keeps ticking after Racing begins so that its ≤0 branch can show
                // the pause button, compass and rescue button once GO has passed.
                if (countDown >= 0)
                {
                    RefreshCountDown();
                }
                if (!DistanceLabel.enabled)
                {
                    DistanceLabel.enabled = true;
                }
                
                DistanceLabel.text = PlayerProfile.Instance.GetDistance(Distance);
                UpdatePositionsLabel();
                break;

			case GameState.Ending:
                // Ending is set by GameOver, which has already broadcast it, so handlers receive
                // Ending again here. The state then moves to Ended without a broadcast, so this
                // case runs only once.
                GameStateChanged();
                UpdateResults();
                Rescue.gameObject.SetActive(false);
                StartCoroutine(ShowResults());
                gameState = GameState.Ended;
                break;

            case GameState.Ended:
                if (!gameendedonce)
                {
					PreResultsPanel.gameObject.SetActive(true);
					CompassPanel.gameObject.SetActive(false);
					TopInfoLabel.transform.parent.gameObject.SetActive(false);
                    playerSpeedPanel.SetActive(false);
                    gameendedonce = true;
                }
                
                break;	
            
            default:
                break;
        }

        // Escape resumes from pause; otherwise it backs out of the cash panel or the fuel panel,
        // with the cash panel taking priority when both are open.
        if (gameState == GameState.Paused && Input.GetKeyDown(KeyCode.Escape))
        { 
            OnResume();
        }
        
        if (CashPanel.gameObject.activeSelf && Input.GetKeyDown(KeyCode.Escape))
        { 
               BackFromCashPanel();   
        }
        else if (FuelPanel.gameObject.activeSelf && Input.GetKeyDown(KeyCode.Escape))
        { 
               BackFromFuelPanel();   
        }

		if (gameState == GameState.Ended || 
			gameState == GameState.Ending || 
			gameState == GameState.Paused) 
		{
			return;
		}

        // Compass: WorldArrow sits under the main camera and looks at the target, so its local yaw
        // is the target's bearing relative to the view.
        if (playerVehicle.Target != null && WorldArrow != null)
        {
            Distance = Vector3.Distance(playerVehicle.Target.position, playerVehicle.transform.position);
            
            WorldArrow.transform.LookAt(playerVehicle.Target);


            // Limits the yaw to a ±50° arc: 0–50 passes unchanged, 50–180 clamps to 50, 180–310
            // clamps to 310 (that is, −50), and 310–360 passes unchanged. Clamped cases swap in
            // the arrow sprite, and the 180–310 case also flips the up vector used for
            // GUIArrowTarget.
            float rot = WorldArrow.transform.localRotation.eulerAngles.y;
            Vector3 up = Vector3.up;
            CompassTargetIndicator.sprite = CompasstargetSprite;
            CompassTargetIndicator.transform.rotation = Quaternion.identity;
            if (rot < 180)
            {
                if (rot > 50.0f){
                    rot = 50.0f;
                    CompassTargetIndicator.sprite = CompasstargetSpriteArrow;
                }
            }
            else if (rot < 310)
            {
               rot = 310;
                CompassTargetIndicator.sprite = CompasstargetSpriteArrow;
               up = Vector3.down;
            }
            GUIArrow.transform.localRotation = Quaternion.Euler(0, rot, 0);

            
            // Counter-rotates the compass dial by the camera's yaw.
            Compass.transform.rotation = Quaternion.Euler(0, -Camera.main.transform.rotation.eulerAngles.y, 0);

            

            GUIArrowTarget.transform.LookAt(RTCam.transform, up);
        }
        
        // Wraps the player across the map edges: on terrain 1000 units wide, x 510 becomes −490
        // and x −505 becomes 495. The y value is kept, and the position is written only when x or
        // z changed.
        if (playerVehicle != null)
        {
            Vector2 terSize = terrainManager.TerrainSize;
            float terXsize = terSize.x * 0.5f;
            float terZsize = terSize.y * 0.5f;
            
            float posX = playerVehicle.transform.position.x;
            if (posX > terXsize) posX -= terSize.x;
            if (posX < -terXsize) posX += terSize.x;

            float posZ = playerVehicle.transform.position.z;
            if (posZ > terZsize) posZ -= terSize.y;
            if (posZ < -terZsize) posZ += terSize.y;

            if (playerVehicle.transform.position.x != posX || playerVehicle.transform.position.z != posZ)
                playerVehicle.transform.position = new Vector3(posX, playerVehicle.transform.position.y, posZ);

            // The speed label is built from the rigidbody's velocity magnitude, formatted by
            // PlayerProfile.GetSpeed.
            playerSpeed.text = PlayerProfile.Instance.GetSpeed(playerVehicle.rigidbody.velocity.magnitude);   
        }
        
	}

    /// <summary>
    /// Waits 3 s of scaled time with the pre-results panel up. It then shows the first reward or,
    /// when there are none, goes straight into the results chain.
    /// </summary>
    private IEnumerator ShowResults()
    {
        yield return new WaitForSeconds(3.0f);
        PreResultsPanel.gameObject.SetActive(false);
        if (rewards.Count > 0)
        {
            UpdateRewards();
            RewardPanel.gameObject.SetActive(true);
        }
        else
        {
            OnRewardNextButton();
        }
    }

	/// <summary>
	/// Called on every Starting frame and during Racing while countDown &gt;= 0. The label shows
	/// "3" at 3.7, "1" at 1.2, and "GO!" at any value ≤ 1. Each whole-second band plays its voice
	/// once, by comparing countdownlastnumber with the value the previous band left behind.
	/// </summary>
	private void RefreshCountDown()
    {
        countDown -= Time.deltaTime;
        Rescue.gameObject.SetActive(false);
        CameraChangedButton.gameObject.SetActive(false);
        CompassPanel.gameObject.SetActive(false);
        CountDownPanel.gameObject.SetActive(true);
        
        
        
        CountDownLabel.text = countDown > 1.0f ? Mathf.FloorToInt(countDown).ToString() : "GO!";

        if (countDown <= 0.0f){

            
            CountDownPanel.gameObject.SetActive(false);
            Rescue.gameObject.SetActive(true);
            CompassPanel.gameObject.SetActive(gameMode != GameMode.Freeride);
            CameraChangedButton.gameObject.SetActive(true);
            PauseButton.gameObject.SetActive(true);
            
        }
        else if (countDown <= 1.0f)
        {
            // This block runs once in the last second: the previous floor is still 1, so Go plays
            // and the state switches to Racing and is broadcast. Afterwards countdownlastnumber is
            // 0 and the block is skipped.
            if (Mathf.FloorToInt(countdownlastnumber) != 0)
            {
                Voices.PlayEvent(eVoices.Go);
                CountDownPanel.GetComponent<Animator>().SetTrigger("fadeoutstart");
                gameState = GameState.Racing;
                GameStateChanged();
            }
            countdownlastnumber = Mathf.FloorToInt(countDown);

            CompassPanel.gameObject.SetActive(gameMode != GameMode.Freeride);
            PositionsLabel.gameObject.SetActive(gameMode != GameMode.Freeride);
            TopInfoLabel.transform.parent.gameObject.SetActive(gameMode != GameMode.Freeride);
            playerSpeedPanel.SetActive(true);
        }
        else if (countDown <= 2.0f)
        {
            if (Mathf.FloorToInt(countdownlastnumber) != 1)
                Voices.PlayEvent(eVoices.One);
            countdownlastnumber = Mathf.FloorToInt(countDown);
            
        }
        else if (countDown <= 3.0f)
        {
            if (Mathf.FloorToInt(countdownlastnumber) != 2)
                Voices.PlayEvent(eVoices.Two);
            countdownlastnumber = Mathf.FloorToInt(countDown);
        }
        else if (countDown <= 4.0f)
        {
            if (Mathf.FloorToInt(countdownlastnumber) != 3)
                Voices.PlayEvent(eVoices.Three);
            countdownlastnumber = Mathf.FloorToInt(countDown);
        }
    }

    /// <summary>
    /// Shared by restarts: a career restart goes back through the item shop (ItemShopping), and
    /// every other case enters Starting, whose broadcast spawns the cars.
    /// </summary>
    private void StartGame(bool restart)
    {
        CountDownPanel.GetComponent<Animator>().SetTrigger("default1");
       
        if (GameSettings.Instance.GameType == GameType.Career && restart)
        {
            gameState = GameState.ItemShopping;
            ItemPanel.gameObject.SetActive(true);
        }
        else
        {
            gameState = GameState.Starting;
            ItemPanel.gameObject.SetActive(false);
        }
        GameStateChanged();

        PositionsLabel.gameObject.SetActive(gameMode != GameMode.Freeride);

        if (TopInfoLabel != null)
        {
            if (gameMode == GameMode.Freeride)
            {
                TopInfoLabel.transform.parent.gameObject.SetActive(false);
            }
            else if (gameMode == GameMode.ABRace)
            {
                TopInfoLabel.text = Mathf.RoundToInt(Mathf.Max(0, playerVehicle.DistanceTraveled) * 100.0f) + "%";
            }
            else if (gameMode == GameMode.Jam)
            {
                TopInfoLabel.text = "Gates: " + playerVehicle.Score + "/" + GameSettings.Instance.targetScore;
            }
            else if (gameMode == GameMode.Collector)
            {
                TopInfoLabel.text = "Score: " + playerVehicle.Score + "/" + GameSettings.Instance.targetScore;
            }
            else if (gameMode == GameMode.Race || gameMode == GameMode.Knockout)
            {
                TopInfoLabel.text = "Laps: " + (playerVehicle.currentLap > GameSettings.Instance.laps ? GameSettings.Instance.laps : playerVehicle.currentLap) + "/" + GameSettings.Instance.laps;
            }
            // These panels are hidden only when TopInfoLabel is assigned.
            RewardPanel.gameObject.SetActive(false);
            PausePanel.gameObject.SetActive(false);
            PauseButton.gameObject.SetActive(false);
            PositionsLabel.gameObject.SetActive(false);

        }
    }

	/// <summary>
	/// Resets each driver's Score, lap, RacePosition and isRacing, plus the countdown, before
	/// StartGame, so the cars are respawned with clean counters.
	/// </summary>
	public void RestartGame(bool restart)
    {
        WrongCheckpoint.gameObject.SetActive(false);
        IngameMessage.gameObject.SetActive(false);
        finished.Clear();
        for (int i = 0; i < Instance.vehicles.Count; i++)
        {
            Instance.vehicles[i].Score = 0;
            Instance.vehicles[i].currentLap = 0;
            Instance.vehicles[i].RacePosition = 0;
            Instance.vehicles[i].isRacing = true;
        }

        UpdatePositionsLabel();
        countdownlastnumber = 4;
        countDown = 4.0f;

        StartGame(restart);
        carCamera.Reset();
        PreResultsPanel.gameObject.SetActive(false);
        ResultsPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Entry point to the end sequence: on the next frame Update's Ending case builds the results.
    /// This call hides the in-race panels.
    /// </summary>
    public void GameOver()
    {
        WrongCheckpoint.gameObject.SetActive(false);
        IngameMessage.gameObject.SetActive(false);
        gameState = GameState.Ending;
		GameStateChanged();
        UpdatePositionsLabel();
            
            RewardPanel.gameObject.SetActive(false);

            PausePanel.gameObject.SetActive(false);
            PauseButton.gameObject.SetActive(false);
            PositionsLabel.gameObject.SetActive(false); 
    }
    
    /// <summary>
    /// Finds the spawn group for the mode on the reference terrain. Knockout reuses the Race child,
    /// a missing mode child falls back to the Jam child, and track modes look under
    /// "&lt;track&gt;/SpawnPoints". One group is picked at random, and all of its children become
    /// spawn points in child order.
    /// </summary>
    private void SetupSpawnPoints()
    {
        GameMode mode = GameSettings.Instance.GameMode;
        Transform terModeTransform = referenceTerrain.transform.FindChild(mode == GameMode.Knockout ? GameMode.Race.ToString() : mode.ToString());
        if (terModeTransform == null)
        {
            terModeTransform = referenceTerrain.transform.FindChild(GameMode.Jam.ToString());
        }
        Transform spawnPointsTransform;
        if (mode == GameMode.Race || mode == GameMode.Knockout || mode == GameMode.ABRace)
        {
            spawnPointsTransform = terModeTransform.FindChild(currentRaceTrack.ToString() + "/SpawnPoints");
        }
        else
        {
            spawnPointsTransform = terModeTransform.FindChild("SpawnPoints");    
        }
        // Random.Range with int arguments excludes the maximum, so the chosen index is
        // 0..childCount−1.
        Transform spawnPointTransform = spawnPointsTransform.GetChild(UnityEngine.Random.Range(0, spawnPointsTransform.childCount));

        for (int i = 0; i < spawnPointTransform.childCount; i++)
		{
			spawnPoints.Add(spawnPointTransform.transform.GetChild(i));
		}
    }

    /// <summary>
    /// Reuses the TerrainManager already on this object, or adds one, then builds the terrain with
    /// the list of mode names.
    /// </summary>
    private void CreateTerrain()
    {
        terrainManager = gameObject.GetComponent<TerrainManager>();
        if (terrainManager == null)
        {
            terrainManager = gameObject.AddComponent<TerrainManager>();
        }
        terrainManager.CreateTerrain(referenceTerrain, Enum.GetNames(typeof(GameMode)), GameSettings.Instance.TerrainQuality);
    }
	
    /// <summary>
    /// Builds all the cars, NumberOfDrivers − 1 AI opponents followed by the player, and leaves
    /// them inactive until SpawnVehicles places them.
    /// </summary>
    private void CreateVehicles()
    {
        // Shuffles a copy of the driver names by swapping each index with a random one; opponent i
        // then takes names[i].
        List<DriverInfo> names = new List<DriverInfo>(GameSettings.Instance.AllDirverNames);
        for (int k = 0; k < names.Count; k++)
        {
            int random = UnityEngine.Random.Range(0, names.Count);
            DriverInfo temp = names[k];
            names[k] = names[random];
            names[random] = temp;
        }
        
        VehicleInfo playerVehicleInfo = GameSettings.Instance.PlayerVehicle;
        int playerPaint = PlayerProfile.Instance.LastPainted[PlayerProfile.Instance.PlayerVehicleIndex];
        
        int change = 1;
        if (GameSettings.Instance.GameType == GameType.Career)
        {
            // Career opponents come from the event's own list, so _Opponents needs at least
            // NumberOfDrivers − 1 entries.
            CurrentCareerEvent = CareerSettings.Instance.Career[GameSettings.Instance.currentCareerEvent];

			for (int i = 0; i < GameSettings.Instance.NumberOfDrivers - 1; i++) 
			{
                OpponentPlayer player = CurrentCareerEvent._Opponents[i];
				GameObject n = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>(player.GetCar()), Vector3.zero, Quaternion.identity);
				n.name = i.ToString () ;
				vehicles.Add (n.AddComponent<DriverAI> () );
                n.GetComponent<Driver>().SetBoS(0.66f);
                n.GetComponent<DriverAI>().baseLevel = player.AIDifficulty;
                n.GetComponent<DriverAI>().SetLevel(player.AIDifficulty);
				n.GetComponent<Driver> ().identifier = names [i].Name; 

                VehicleInfo tempVehicleInfo = GameSettings.Instance.GetCarByID(player.GetCar());

                n.GetComponent<Driver>().carName = tempVehicleInfo.Name;
				TextureChanger texchag = n.GetComponentInChildren<TextureChanger>();
                // Paint clash rule: if an opponent would wear the player's car and paint, it moves
                // to a neighbouring paint. The step alternates because ~(1 − 1) = −1 and ~(−1 − 1)
                // = 1, so successive clashes step +1 then −1, wrapping between 0 and the last
                // index.
                int rind = UnityEngine.Random.Range(0, tempVehicleInfo.paints.Length);
                if (tempVehicleInfo.Id == playerVehicleInfo.Id && rind == playerPaint)
                {
                    rind += change;
                    change = ~(change - 1);
                    if (rind >= tempVehicleInfo.paints.Length)
                    {
                        rind = 0;
                    }
                    else if (rind < 0)
                    {
                        rind = tempVehicleInfo.paints.Length - 1;
                    }
                }
				texchag.SetTexture(tempVehicleInfo.paints[rind].Paint);
			}
        }
        else
        {
            // Quick-race car pool: a shuffled copy of all vehicles, where opponent i takes
            // vehicleinfo[i]. With OpponentsType.Same, every opponent uses the player's car
            // instead.
            List<VehicleInfo> vehicleinfo = new List<VehicleInfo>(GameSettings.Instance.AllVehicle);
            for (int k = 0; k < vehicleinfo.Count; k++)
            {
                VehicleInfo tempv = vehicleinfo[k];
                int random = UnityEngine.Random.Range(0, vehicleinfo.Count);
                vehicleinfo[k] = vehicleinfo[random];
                vehicleinfo[random] = tempv;
            }
            for (int i = 0; i < GameSettings.Instance.NumberOfDrivers - 1; i++)
            {
                bool sameopponents = GameSettings.Instance.opponents == OpponentsType.Same;
                VehicleInfo vehiclei = sameopponents ? GameSettings.Instance.PlayerVehicle : vehicleinfo[i];
                GameObject n = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>(vehiclei.Id), Vector3.zero, Quaternion.identity);
                n.name = i.ToString();
                vehicles.Add(n.AddComponent<DriverAI>());
                n.GetComponent<Driver>().SetBoS(0.66f);
                n.GetComponent<DriverAI>().baseLevel = GameSettings.Instance.difficulty;
                n.GetComponent<DriverAI>().SetLevel(GameSettings.Instance.difficulty);
                n.GetComponent<Driver>().carName = vehiclei.Name;
                n.GetComponent<Driver>().identifier = names[i].Name;
                TextureChanger texchag = n.GetComponentInChildren<TextureChanger>();
                int rind;
                if (sameopponents)
                {
                    // Same-car opponents cycle paints by index: with 4 paints, opponents 0..5 get
                    // paints 0, 1, 2, 3, 0, 1. The clash rule then moves any opponent whose paint
                    // matches the player's.
                    rind = i % vehiclei.paints.Length;
                    if (rind == playerPaint)
                    {
                        rind += change;
                        change = ~(change - 1);
                        if (rind >= vehiclei.paints.Length)
                        {
                            rind = 0;
                        }
                        else if (rind < 0)
                        {
                            rind = vehiclei.paints.Length - 1;
                        }
                    }
                }
                else
                {
                    rind = UnityEngine.Random.Range(0, vehiclei.paints.Length);
                    if (vehiclei.Id == playerVehicleInfo.Id && rind == playerPaint)
                    {
                        rind += change;
                        change = ~(change - 1);
                        if (rind >= vehiclei.paints.Length)
                        {
                            rind = 0;
                        }
                        else if (rind < 0)
                        {
                            rind = vehiclei.paints.Length - 1;
                        }
                    }
                }

                texchag.SetTexture(vehiclei.paints[rind].Paint);
            }
        }        
		// Destroys every CarCamera found below the AI cars' root objects, so that only the
		// player's camera remains.
		for (int i = 0; i < vehicles.Count; i++) 
		{
			CarCamera cm = vehicles[i].GetComponentInChildren<CarCamera>();
			if (cm != null && cm.gameObject != vehicles[i].gameObject)
			{
				UnityEngine.Object.DestroyImmediate(cm.gameObject);
			}
		}
        // The player car is created after the AI cars, so its name is the AI count, which is also
        // its index in vehicles.
        GameObject gp = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>(playerVehicleInfo.Id), Vector3.zero, Quaternion.identity);
        playerVehicle = gp.AddComponent<DriverPlayer>() ;
        playerVehicle.name = vehicles.Count.ToString();
        playerVehicle.GetComponent<Driver>().identifier = PlayerProfile.Instance.playerName;
        TextureChanger texchag2 = playerVehicle.GetComponentInChildren<TextureChanger>();
        texchag2.SetTexture(playerVehicleInfo.paints[PlayerProfile.Instance.LastPainted[PlayerProfile.Instance.PlayerVehicleIndex]].Paint);
        vehicles.Add (playerVehicle);
        // Brake-on-steer is the profile setting scaled by 0.66, the value the AI cars use
        // directly.
        playerVehicle.GetComponent<Driver>().SetBoS(PlayerProfile.Instance.BrakeOnSteer * 0.66f);
        playerVehicle.transform.FindChild("CarCamera").gameObject.SetActive(true);
        carCamera = playerVehicle.transform.FindChild("CarCamera").GetComponent<CarCamera>();        
		carCamera.Type = PlayerProfile.Instance.LastCamera;
        
        // Moves the Arrow child under the main camera and zeroes its transform, so its later
        // LookAt gives a camera-relative bearing.
        WorldArrow = playerVehicle.transform.FindChild("Arrow").gameObject;
        WorldArrow.transform.SetParent(GameObject.FindGameObjectWithTag("MainCamera").transform);
        WorldArrow.transform.rotation = Quaternion.identity;
        WorldArrow.transform.localRotation = Quaternion.identity;
        WorldArrow.transform.localPosition = Vector3.zero;

        playerVehicle.carName = playerVehicleInfo.Name;
        Texture map = RenderSettings.skybox.GetTexture("_Tex");
        // Tells each AI car about every other car, the player included. When the skybox has a _Tex
        // texture, it is also set on every car material that has a _CarCube slot.
        for (int i = 0; i < vehicles.Count; i++)
        {
            if (vehicles[i].getType() == DriverType.Computer)
            {
                for (int j = 0; j < vehicles.Count; j++)
                {
                    if (i != j)
                    {
                        ((DriverAI)vehicles[i]).AddOpponent(vehicles[j].transform);
                    }
                }
            }
            if (map != null)
            {
                Renderer[] rends = vehicles[i].GetComponentsInChildren<Renderer>();
                for (int r = 0; r < rends.Length; r++)
                {
                    Material[] mats = rends[r].materials;
                    for (int m = 0; m < mats.Length; m++)
                    {
                        if (mats[m].HasProperty("_CarCube"))
                        {
                            mats[m].SetTexture("_CarCube", map);
                        }
                    }
                }
            }
        }
        Resources.UnloadUnusedAssets();
        // The cars stay inactive until SpawnVehicles runs on the Starting broadcast.
        for (int i = 0; i < vehicles.Count; i++)
        {
            vehicles[i].gameObject.SetActive(false);
            
        }
    }

	/// <summary>
	/// Places car i at spawn point i, shifted from the reference terrain to the player area and
	/// raised 0.5 above the terrain height. It then resets the car's control and last gate and
	/// activates it. With the RaceFirstPosition item the list is walked backwards, so the player
	/// (last in vehicles) takes spawn point 0.
	/// </summary>
	private void SpawnVehicles() 
	{
        // Logs an error when there are more cars than spawn points.
        if (vehicles.Count > spawnPoints.Count)
        {
            Debug.LogError("tú sok autaú!");
        }
        Vector3 terrmanagerposition = terrainManager.GetPlayerArea().transform.position;
        Vector3 v3 = terrmanagerposition - referenceTerrain.transform.position;
        bool fp = (GameSettings.Instance.UsedGameItems & GameItems.RaceFirstPosition) == GameItems.RaceFirstPosition;
        int vsize = vehicles.Count;
        for (int i = 0; i < vsize; i++)
        {
            float x = spawnPoints[i].position.x + v3.x;
            float z = spawnPoints[i].position.z + v3.z;
            float y = terrainManager.GetHeight(x, z) + 0.5f;
            Driver driver = fp ? vehicles[vsize - i - 1] : vehicles[i];
            driver.transform.position = new Vector3(x, y, z);
            driver.transform.rotation = Quaternion.Euler(spawnPoints[i].rotation.eulerAngles);
            driver.GetComponent<CarControl>().reset();
            driver.lastGate = null;
            driver.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Career version of CreateGameMode: the target counts and laps come from the career event,
    /// Knockout gets vehicles.Count − 1 (the opponent count), and the game waits in ItemShopping
    /// with the item panel open.
    /// </summary>
    private void CreateCareerGameMode()
    {
        CurrentCareerEvent = CareerSettings.Instance.Career[GameSettings.Instance.currentCareerEvent];
        switch (gameMode)
        {
            case GameMode.Collector:
                CreateCollector(CurrentCareerEvent._CheckPointAmmount, 1);
                ResultsScoreLabel.text = Locale.Get("ig.results.scorelabel.collector");
                break;
            case GameMode.Jam:
                CreateJam(CurrentCareerEvent._CheckPointAmmount, 1);
                ResultsScoreLabel.text = Locale.Get("ig.results.scorelabel.jam");
                break;
            case GameMode.Freeride:
                CreateFreeRide();
                ResultsScoreLabel.text = Locale.Get("ig.results.scorelabel.freeride");
                break;
            case GameMode.Race:
                CreateRace(CurrentCareerEvent._Laps);
                ResultsScoreLabel.text = Locale.Get("ig.results.scorelabel.race");
                break;
            case GameMode.Knockout:
                CreateKnockout(vehicles.Count - 1);
                ResultsScoreLabel.text = Locale.Get("ig.results.scorelabel.knockout");
                break;
            case GameMode.ABRace:
                CreateABRace();
                ResultsScoreLabel.text = Locale.Get("ig.results.scorelabel.ab");
                break;
            default:
                Debug.LogError("Invalid GameMode! (" + gameMode.ToString() + ")");
                break;
        }
        gameState = GameState.ItemShopping;
        GameStateChanged();
        ItemPanel.gameObject.SetActive(true);

        Dictionary<string, string> FlurryParams = new Dictionary<string, string>();
        FlurryParams.Add("Career Event", CurrentCareerEvent._EventName);
        FlurryParams.Add("GameMode", gameMode.ToString());
        FlurryParams.Add("Player Car", GameSettings.Instance.PlayerVehicle.Name);
        MonoSingleton<Flurry>.Instance.LogEvent("Start Career Event", FlurryParams);
    }

    /// <summary>
    /// Quick races take their targets from GameSettings and give Knockout 3 laps. The game enters
    /// Starting immediately, which spawns the cars.
    /// </summary>
    private void CreateGameMode()
    {
        switch (gameMode)
        {
            case GameMode.Collector:
                CreateCollector(GameSettings.Instance.targetScore, 1);
                ResultsScoreLabel.text = Locale.Get("ig.results.scorelabel.collector");
                break;
            case GameMode.Jam:
                CreateJam(GameSettings.Instance.targetScore, 1);
                ResultsScoreLabel.text = Locale.Get("ig.results.scorelabel.jam");
                break;
            case GameMode.Freeride:
                CreateFreeRide();
                ResultsScoreLabel.text = Locale.Get("ig.results.scorelabel.freeride");
                break;
            case GameMode.Race:
                CreateRace(GameSettings.Instance.laps);
                ResultsScoreLabel.text = Locale.Get("ig.results.scorelabel.race");
                break;
            case GameMode.Knockout:
                CreateKnockout(3);
                ResultsScoreLabel.text = Locale.Get("ig.results.scorelabel.knockout");
                break;
            case GameMode.ABRace:
                CreateABRace();
                ResultsScoreLabel.text = Locale.Get("ig.results.scorelabel.ab");
                break;
            default:
                Debug.LogError("Invalid GameMode! (" + gameMode.ToString() + ")");
                break;
        }
        gameState = GameState.Starting;
        GameStateChanged();
        ItemPanel.gameObject.SetActive(false);

        Dictionary<string, string> FlurryParams = new Dictionary<string, string>();
        FlurryParams.Add("GameMode", gameMode.ToString());
        FlurryParams.Add("Player Car", GameSettings.Instance.PlayerVehicle.Name);
        FlurryParams.Add("Opponents", GameSettings.Instance.opponents.ToString());
        MonoSingleton<Flurry>.Instance.LogEvent("Start Quick Race", FlurryParams);
    }

    /// <summary>
    /// Losing focus pauses the game only during Racing; the countdown and menus are left alone.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (!focus && gameState == GameState.Racing)
        {
            OnPause();
        }
    }

    /// <summary>
    /// Quick races, and any call with restart false, restart immediately. A career restart costs
    /// one fuel through DecreaseFuel, and when no fuel is left the fuel panel is shown instead.
    /// </summary>
    public void OnRestart(bool restart)
    { 
       if (!restart || GameSettings.Instance.GameType == GameType.QUickRace)
       {
        StartCoroutine(restartCoroutine(restart));
       }
       else
       {
         if ((int)PlayerProfile.Instance.Fuel > 0)
         { 
          PlayerProfile.Instance.DecreaseFuel(false);  
          StartCoroutine(restartCoroutine(restart));
         }
         else
         {
           ResultsPanel.gameObject.SetActive(false);
           FuelPanel.gameObject.SetActive(true);
           Header.SetActive(true);
         }
       }
    }
   
    public void ShowFuelPanel()
    {
        ResultsPanel.gameObject.SetActive(false);
        FuelPanel.gameObject.SetActive(true);
        Header.SetActive(true);
    }

    public void BackFromFuelPanel()
    {
        Header.SetActive(true);
        ResultsPanel.gameObject.SetActive(true);
        FuelPanel.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Leaving the shop applies the engine item as a torque multiplier (1.0 without it) and enters
    /// Starting, whose broadcast spawns the cars.
    /// </summary>
    public void BackFromItemShop()
    {
	  ItemPanel.gameObject.SetActive(false);
      Powertrain powertrain = playerVehicle.GetComponent(typeof(Powertrain)) as Powertrain;
      powertrain.EngineTorqueMod = (GameSettings.Instance.UsedGameItems & GameItems.EnginePerformance) == GameItems.EnginePerformance ? (float) PlayerProfile.Instance.itemEngineMul : 1.0f;
      gameState = GameState.Starting;
      GameStateChanged();
    }

    /// <summary>
    /// The panel hidden by ShowCashPanel and restored by BackFromCashPanel.
    /// </summary>
    GameObject prevPanel;
    public void ShowCashPanel(GameObject prev)
    {
        prev.SetActive(false);
        CashPanel.gameObject.SetActive(true);
        prevPanel = prev;
    }

    public void BackFromCashPanel()
    {
        if (prevPanel != null)
        {
            prevPanel.SetActive(true);
            prevPanel = null;
        }
        CashPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the advert; the callback goes through a coroutine that waits for the end of the frame
    /// before touching the UI.
    /// </summary>
    public void OnDoubleReward()
    { 
        AdvertManager.Instance.ShowRewardVideo((bool success) => 
        {
            StartCoroutine(DoubleReward(success));
        });
    }

    /// <summary>
    /// On success, adds CareerReward a second time, saves the profile and shows the doubled amount.
    /// Whatever the result, the button is hidden and videoLoaded is cleared.
    /// </summary>
    private IEnumerator DoubleReward(bool success)
    {
        yield return new WaitForEndOfFrame();
        if (success)
        {
            PlayerProfile.Instance.Coins += CareerReward;
            PlayerProfile.Instance.Save();
            ResultsCareerRewardText.text = "$" + 2 * CareerReward;
            ResultsCareerRewardTextAnimator.Play("Change", -1, 0.0f);
        }
        ResultsCareerRewardDoubler.gameObject.SetActive(false);
        videoLoaded = false;
    }

    /// <summary>
    /// Waits 0.5 s on the real-time clock, because timeScale may be 0 while paused and that would
    /// stall WaitForSeconds. It then restores time and input and restarts the race, requesting a
    /// new advert if none is loaded.
    /// </summary>
    private IEnumerator restartCoroutine(bool restart)
    {
        float pauseEndTime = Time.realtimeSinceStartup + 0.5f;
        while (Time.realtimeSinceStartup < pauseEndTime)
        {
            yield return 0;
        }
        Time.timeScale = defaultTimeScale;

        InputManager.Instance.InputHolder.SetActive(true);

        CompassPanel.gameObject.SetActive(false);
        PausePanel.gameObject.SetActive(false);
        TopInfoLabel.transform.parent.gameObject.SetActive(false);
        playerSpeedPanel.SetActive(false);
        
        RestartGame(restart);
        
        Input.multiTouchEnabled = true;
        if (!videoLoaded)
        { LoadRewardVideo(); }

    }

    public void OnMenu()
    {

        StartCoroutine(menuCoroutine());
    }
    
    /// <summary>
    /// Uses the same real-time wait, then frees memory and returns through LoadingScene with
    /// loadmenu set. After the final career event, a finished run that earned stars routes to the
    /// credits.
    /// </summary>
    private IEnumerator menuCoroutine()
    {
        float pauseEndTime = Time.realtimeSinceStartup + 0.5f;
        while (Time.realtimeSinceStartup < pauseEndTime)
        {
            yield return 0;
        }
        Time.timeScale = defaultTimeScale;
        Resources.UnloadUnusedAssets();
        System.GC.Collect();       
        if (waslast)
        {
            int stars = PlayerProfile.Instance.GetRewardForCareerEvent(GameSettings.Instance.currentCareerEvent);
            if (stars > 0 && gameState == GameState.Ended)
                GameSettings.Instance.lastEvent = GameSettings.LastEvent.Credits;
		}
		GameSettings.Instance.loadmenu = true;
        Application.LoadLevel("LoadingScene");        
    }
    
    /// <summary>
    /// Freezes the simulation with timeScale 0 and disables multi-touch and the input holder;
    /// OnResume reverses these.
    /// </summary>
    public void OnPause()
    {
        Input.multiTouchEnabled = false;
        Rescue.gameObject.SetActive(false);
        gameState = GameState.Paused;
        Time.timeScale = 0;

        InputManager.Instance.InputHolder.SetActive(false);

        CompassPanel.gameObject.SetActive(false);
        PausePanel.gameObject.SetActive(true);

        GameStateChanged();
    }
    
    public void OnResume()
    {
        StartCoroutine(resumeCoroutine());
    }

    /// <summary>
    /// Always returns the state to Racing after the real-time wait.
    /// </summary>
    private IEnumerator resumeCoroutine()
    {
        float pauseEndTime = Time.realtimeSinceStartup + 0.5f;
        while (Time.realtimeSinceStartup < pauseEndTime)
        {
            yield return 0;
        }
        Input.multiTouchEnabled = true;
        Time.timeScale = defaultTimeScale;

        gameState = GameState.Racing;

        InputManager.Instance.InputHolder.SetActive(true);

        CompassPanel.gameObject.SetActive(gameMode != GameMode.Freeride);
        PausePanel.gameObject.SetActive(false);
        Rescue.gameObject.SetActive(true);
        GameStateChanged();
    }

	/// <summary>
	/// Entering Starting spawns the cars and starts the player's start camera before subscribers
	/// are told, so mode components already see the cars placed.
	/// </summary>
	private void GameStateChanged()
	{
		if (gameState == GameState.Starting) 
		{
            SpawnVehicles();
            StartCoroutine(playerVehicle.StartCamera());
		}
		if (this.GameStateChangedHandler != null) 
		{	 
			this.GameStateChangedHandler(gameState);
		}
	}

    /// <summary>
    /// Track index copied from GameSettings in Awake; it names the track child under the mode's
    /// reference object.
    /// </summary>
    public int currentRaceTrack = 0;
	/// <summary>
	/// Knockout reuses the Race track data of currentRaceTrack. Its checkpoints are instantiated,
	/// shifted in x and z by the player-area offset, and summed into trackLength: checkpoints at
	/// (0,0,0), (30,0,40) and (30,0,100) give 50 + 60 = 110.
	/// </summary>
	private void CreateKnockout(int laps = 3)
    {
		// Writes the lap count into GameSettings so that the labels and the mode use the same
		// value.
		GameSettings.Instance.laps = laps;
		GameModeKnockout md = gameObject.AddComponent<GameModeKnockout> () ;
        Vector3 terrmanagerposition = terrainManager.GetPlayerArea().transform.position;
        Vector3 v3 = terrmanagerposition - referenceTerrain.transform.position;
        Transform refmode = referenceTerrain.transform.FindChild(GameMode.Race.ToString());
		Transform cps = refmode.FindChild(currentRaceTrack.ToString()).FindChild("Checkpoints");
        md.Checkpoints = new List<CheckPoint>(cps.childCount);
		trackLength = 0.0f;
        GetSpline(refmode.FindChild(currentRaceTrack.ToString()));
        Transform objects = UnityEngine.Transform.Instantiate(refmode.FindChild(currentRaceTrack.ToString()).FindChild("Objects")) as Transform;
        objects.position += new Vector3(v3.x, 0, v3.z);
        for (int i = 0; i < cps.childCount; i++)
        {
            Transform  cp = UnityEngine.Transform.Instantiate(cps.GetChild (i)) as Transform;
            cp.position = new Vector3(cp.position.x + v3.x, cp.position.y, cp.position.z + v3.z);
            CheckPoint c = cp.GetComponent<CheckPoint>() ;
            // The list starts empty, so Count equals i on every pass and each checkpoint is
            // appended.
            if (i == md.Checkpoints.Count)
            {
                md.Checkpoints.Add(c);
            }
            else 
            {   md.Checkpoints[i] = c;
            }
            if (i != 0) 
            {
                trackLength += Vector3.Distance( md.Checkpoints[i].transform.position, md.Checkpoints[i - 1].transform.position);
            }
            
        }      

        // Subscribing here lets the mode hear every later broadcast, beginning with the one Start
        // makes right after mode creation.
        Instance.GameStateChangedHandler +=  md.OnGameStateChanged;       
    }
	
    /// <summary>
    /// Jam: gateAmmount becomes the target score. The gate copies are hidden and flagged not to be
    /// saved, and they are placed at the offset x and z with the height from GetHeight at the
    /// reference x and z.
    /// </summary>
    private void CreateJam(int gateAmmount, int gateScore)
    {
		GameSettings.Instance.targetScore = gateAmmount;
		GameModeJam md = gameObject.AddComponent<GameModeJam> () ;
		md.gateAmmount = gateAmmount;
        md.gateScore = gateScore;

        Vector3 terrmanagerposition = terrainManager.GetPlayerArea().transform.position;
        Vector3 v3 = terrmanagerposition - referenceTerrain.transform.position;
        Transform cps = referenceTerrain.transform.FindChild(GameSettings.Instance.GameMode.ToString()).FindChild("Checkpoints");

        Transform objects = UnityEngine.Transform.Instantiate(referenceTerrain.transform.FindChild(GameSettings.Instance.GameMode.ToString()).FindChild("Objects")) as Transform;
        objects.position += new Vector3(v3.x, 0, v3.z);

        md.Checkpoints = new Transform[cps.childCount]; 

        for (int i = 0; i < cps.childCount; i++)
        {
            Transform cp = UnityEngine.Transform.Instantiate(cps.GetChild(i)) as Transform;
            cp.hideFlags = HideFlags.HideAndDontSave;
            cp.position = new Vector3(cp.position.x + v3.x, terrainManager.GetHeight(cp.position.x, cp.position.z) , cp.position.z + v3.z);
            md.Checkpoints[i] = cp;
        }
        Instance.GameStateChangedHandler += md.OnGameStateChanged;      
	}
	
    /// <summary>
    /// Collector keeps positions rather than objects: each reference checkpoint becomes a Vector3
    /// shifted to the player area, with terrain height.
    /// </summary>
    private void CreateCollector(int itemAmmount, int itemScore)
    {
		GameSettings.Instance.targetScore = itemAmmount;
		GameModeCollector md = gameObject.AddComponent<GameModeCollector> () ;


        Vector3 terrmanagerposition = terrainManager.GetPlayerArea().transform.position;
        Vector3 v3 = terrmanagerposition - referenceTerrain.transform.position;
        Transform objects = UnityEngine.Transform.Instantiate(referenceTerrain.transform.FindChild(GameSettings.Instance.GameMode.ToString()).FindChild("Objects")) as Transform;
        objects.position += new Vector3(v3.x, 0, v3.z);

		md.itemAmmount = itemAmmount;
        md.itemScore = itemScore;
        Transform cps = referenceTerrain.transform.Find("Collector/Checkpoints") ;

		md.Checkpoints = new Vector3[cps.childCount];
        
        for (int i = 0; i < md.Checkpoints.Length; i++)
        {
			Transform cp = cps.GetChild(i);
            md.Checkpoints[i] = new Vector3(cp.position.x + v3.x, terrainManager.GetHeight(cp.position.x, cp.position.z), cp.position.z + v3.z);
        }
        
        Instance.GameStateChangedHandler += md.OnGameStateChanged;       
	}

    /// <summary>
    /// Freeride: checkpoints are copied and shifted like the other modes' checkpoints, but keep
    /// their reference heights.
    /// </summary>
    private void CreateFreeRide()
    {
		GameModeFreeRide md = gameObject.AddComponent<GameModeFreeRide> () ;
		
        Vector3 terrmanagerposition = terrainManager.GetPlayerArea().transform.position;
        Vector3 v3 = terrmanagerposition - referenceTerrain.transform.position;
        Transform cps = referenceTerrain.transform.FindChild(GameSettings.Instance.GameMode.ToString()).FindChild("Checkpoints");
        Transform objects = UnityEngine.Transform.Instantiate(referenceTerrain.transform.FindChild(GameSettings.Instance.GameMode.ToString()).FindChild("Objects")) as Transform;
        objects.position += new Vector3(v3.x, 0, v3.z);


		md.Checkpoints = new Transform[cps.childCount];
        
        for (int i = 0; i < cps.childCount; i++)
        {
            Transform cp = UnityEngine.Transform.Instantiate(cps.GetChild(i)) as Transform;
			cp.position = new Vector3(cp.position.x + v3.x, cp.position.y, cp.position.z + v3.z);
			md.Checkpoints[i] = cp;
        }
        Instance.GameStateChangedHandler +=  md.OnGameStateChanged;       

	}
	
    /// <summary>
    /// AB race: one lap by default, using the ABRace child's track. Checkpoints and trackLength are
    /// built the same way as in CreateRace.
    /// </summary>
    private void CreateABRace(int laps = 1) {
        
        GameSettings.Instance.laps = laps;
        GameModeABRace md = gameObject.AddComponent<GameModeABRace>();



        Vector3 terrmanagerposition = terrainManager.GetPlayerArea().transform.position;
        Vector3 v3 = terrmanagerposition - referenceTerrain.transform.position;
        Transform refmode = referenceTerrain.transform.FindChild(GameSettings.Instance.GameMode.ToString());
        Transform cps = refmode.FindChild(currentRaceTrack.ToString()).FindChild("Checkpoints");
        
        GetSpline(refmode.FindChild(currentRaceTrack.ToString()));
        
        Transform objects = UnityEngine.Transform.Instantiate(refmode.FindChild(currentRaceTrack.ToString()).FindChild("Objects")) as Transform;
        objects.position += new Vector3(v3.x, 0, v3.z);
        
        md.Checkpoints = new List<CheckPoint>(cps.childCount);
        trackLength = 0.0f;
        
        for (int i = 0; i < cps.childCount; i++)
        {
            Transform cp = UnityEngine.Transform.Instantiate(cps.GetChild(i)) as Transform;
            cp.position = new Vector3(cp.position.x + v3.x, cp.position.y, cp.position.z + v3.z);
            CheckPoint c = cp.GetComponent<CheckPoint>() ;
            if (i == md.Checkpoints.Count)
            {
                md.Checkpoints.Add(c);
            }
            else 
            {   md.Checkpoints[i] = c;
            }
            if (i != 0) 
            {
                trackLength += Vector3.Distance( md.Checkpoints[i].transform.position, md.Checkpoints[i - 1].transform.position);
            }
        }      
        Instance.GameStateChangedHandler +=  md.OnGameStateChanged;
    }
	
    /// <summary>
    /// When the track has a "Spline" child, copies it, shifts the copy by −250 in x and z, deletes
    /// the copy's children that carry a CurvySpline, activates it and returns it. It returns null
    /// when there is no Spline child.
    /// </summary>
    private Transform GetSpline(Transform parent) 
    {     
        Transform sp = parent.FindChild("Spline");
        if(sp)
        {
            Transform sp2 = UnityEngine.Transform.Instantiate(sp) as Transform;
            if (sp2 != null) { 
                sp2.position -= new Vector3( 250,0,250);
                List<GameObject> temp = new List<GameObject>();
               for(int i = 0; i < sp2.transform.childCount; i ++)
               {
                        if (sp2.transform.GetChild(i).GetComponent<CurvySpline>() != null) {
                            temp.Add(sp2.transform.GetChild(i).gameObject);
                        }
               }
               for (int i = 0; i < temp.Count; i++)
               {
                   UnityEngine.Object.DestroyImmediate(temp[i]);
               }
            }
            sp2.gameObject.SetActive(true);
            return sp2;
        }
        return null;
    }
	
    /// <summary>
    /// Circuit race: stores the laps, places the track's spline copy and objects, and copies the
    /// checkpoints with the player-area offset. trackLength sums the gaps between consecutive
    /// checkpoints without closing the loop.
    /// </summary>
    private void CreateRace(int laps)
    {
		GameSettings.Instance.laps = laps;
		GameModeCircuitRace md = gameObject.AddComponent<GameModeCircuitRace>() ;
        
        Vector3 terrmanagerposition = terrainManager.GetPlayerArea().transform.position;
        Vector3 v3 = terrmanagerposition - referenceTerrain.transform.position;
        Transform refmode = referenceTerrain.transform.FindChild(GameSettings.Instance.GameMode.ToString());
		Transform cps = refmode.FindChild(currentRaceTrack.ToString()).FindChild("Checkpoints");
        
        GetSpline(refmode.FindChild(currentRaceTrack.ToString()));
        
        Transform objects = UnityEngine.Transform.Instantiate(refmode.FindChild(currentRaceTrack.ToString()).FindChild("Objects")) as Transform;
        objects.position += new Vector3(v3.x, 0, v3.z);

		md.Checkpoints = new List<CheckPoint>(cps.childCount);
        trackLength = 0.0f;
        
		for (int i = 0; i < cps.childCount; i++)
        {
            Transform cp = UnityEngine.Transform.Instantiate(cps.GetChild (i)) as Transform;
			cp.position = new Vector3(cp.position.x + v3.x, cp.position.y, cp.position.z + v3.z);
			CheckPoint c = cp.GetComponent<CheckPoint>() ;
			if (i == md.Checkpoints.Count)
			{
				md.Checkpoints.Add(c);
			}
			else 
			{
				md.Checkpoints[i] = c;
			}
			if (i != 0) 
			{
                trackLength += Vector3.Distance( md.Checkpoints[i].transform.position, md.Checkpoints[i - 1].transform.position);
			}
        }
        Instance.GameStateChangedHandler +=  md.OnGameStateChanged;       
    }
	
    /// <summary>
    /// Refreshes the in-race standings. Lap modes sort by value, highest first; score modes sort
    /// the same way, then reorder each run of equal Score by lastPickupTime ascending and rebuild
    /// Positions as a new list. Every entry then gets its row text, so positionLabels needs a slot
    /// for each entry.
    /// </summary>
    public void UpdatePositionsLabel()
    {
        if (Positions != null)
        {
            if (gameMode == GameMode.Race || gameMode == GameMode.Knockout || gameMode == GameMode.ABRace) {
                Positions.Sort(delegate(KeyValuePair<Driver, float> firstPair, KeyValuePair<Driver, float> nextPair)
                { return nextPair.Value.CompareTo(firstPair.Value); });
                
            }
            else
            {   
                Positions.Sort(delegate(KeyValuePair<Driver, float> firstPair, KeyValuePair<Driver, float> nextPair)
                { return nextPair.Value.CompareTo(firstPair.Value); });
                
                int lastscore = 0;
                Positions_temp.Clear();
                Positions_sublist.Clear();
                int j = 0;
                while (j < Positions.Count)
                {
                    
                    lastscore = Positions[j].Key.Score;
                    Positions_sublist.Clear();
                    for (int i = j; i < Positions.Count; i++)
                    {
                        if (Positions[i].Key.Score == lastscore)
                        {
                            Positions_sublist.Add(Positions[i]);
                        }
                        else
                        {
                            break;
                        }
                    }
                    if (Positions_sublist.Count > 1)
                    {
                        Positions_sublist.Sort(delegate(KeyValuePair<Driver, float> firstPair, KeyValuePair<Driver, float> nextPair)
                        { return firstPair.Key.lastPickupTime.CompareTo(nextPair.Key.lastPickupTime); });
                    }
                    
                    
                    
                    Positions_temp.AddRange(Positions_sublist);

                    j = Positions_temp.Count;
                    
                }

                Positions = new List<KeyValuePair<Driver, float>>(Positions_temp);
            
            
            }
            for (int i = 0; i < Positions.Count; i++)
            {
                string posvalue = string.Empty;
                switch (gameMode)
                {
                    case GameMode.ABRace:
                        KeyValuePair<Driver, float> posA = Positions[i];
                        // Lap-mode gap: "---" before lap 1 and for the leader; otherwise "+"
                        // followed by (leader DistanceTraveled − own DistanceTraveled) ×
                        // trackLength. For 0.8 against 0.75 with trackLength 2000 this is +100,
                        // formatted by GetDistance.
                        if (posA.Key.currentLap < 1) {
                            posvalue = "---";
                        }
                        else { 
                            posvalue = i == 0 ? "---" : "+" + PlayerProfile.Instance.GetDistance((Positions[0].Key.DistanceTraveled - Positions[i].Key.DistanceTraveled) * trackLength);
                        }
                        break;

                    case GameMode.Knockout:
                        KeyValuePair<Driver, float> posK = Positions[i];
                        if (posK.Key.currentLap < 1) { 
                            posvalue = "---";
                        }
                        else { 
                            // Knocked-out drivers show KO in place of a gap.
                            posvalue = i == 0 ? "---" : ( Positions[i].Key.KnockedOut ? "KO" : "+" + PlayerProfile.Instance.GetDistance((Positions[0].Key.DistanceTraveled - Positions[i].Key.DistanceTraveled) * trackLength));
                        }
                        break;
                    case GameMode.Race:
                        KeyValuePair<Driver, float> posR = Positions[i];
                        if (posR.Key.currentLap < 1)
                        {
                            posvalue = "---";
                        }
                        else { 
                            posvalue = i == 0 ? "---" : "+" + PlayerProfile.Instance.GetDistance((Positions[0].Key.DistanceTraveled - Positions[i].Key.DistanceTraveled) * trackLength);
                        }
                        break;

                    default:
                        // Score modes show the plain score.
                        posvalue = Positions[i].Key.Score.ToString();
                        break;
                }
                
                positionLabels[i].SetValues(Positions[i].Key.identifier, posvalue, Positions[i].Key.Equals(playerVehicle), -1);
            }
            if (TopInfoLabel != null)
            {
                if (gameMode == GameMode.Jam)
                {
                    TopInfoLabel.text = "Gates: " + playerVehicle.Score + "/" + GameSettings.Instance.targetScore;
                }
                else if (gameMode == GameMode.Collector)
                {
                    TopInfoLabel.text = "Score: " + playerVehicle.Score + "/" + GameSettings.Instance.targetScore;
                }
                else if (gameMode == GameMode.ABRace)
                {
                    TopInfoLabel.text = Mathf.RoundToInt(Mathf.Max(0, playerVehicle.DistanceTraveled) * 100.0f) + "%";
                }
                else if (gameMode == GameMode.Race || gameMode == GameMode.Knockout)
                {
                    TopInfoLabel.text = "Laps: " + (playerVehicle.currentLap > GameSettings.Instance.laps ? GameSettings.Instance.laps : playerVehicle.currentLap) + "/" + GameSettings.Instance.laps;
                }
            }
        }
    }

    /// <summary>
    /// Tears the scene down in stages, a frame apart: it destroys the cars, terrains and terrain
    /// manager, unloads the car assets, collects garbage, then loads LoadingScene.
    /// </summary>
    private IEnumerator LoadMenuScene()
    {
        for (int i = 0; i < vehicles.Count; i++)
        {
			Destroy(vehicles[i].gameObject);
		}
        Terrain[] terrains = FindObjectsOfType<Terrain>();
        for (int i = 0; i < terrains.Length; i++)
        {
            Destroy(terrains[i].gameObject);
        }
        Destroy(terrainManager);
        yield return new WaitForEndOfFrame();

        for (int i = 0; i < vehicles.Count; i++)
        {
            Resources.UnloadAsset(vehicles[i]);
        }
        yield return new WaitForEndOfFrame();
		Resources.UnloadUnusedAssets();
        System.GC.Collect();
        yield return new WaitForEndOfFrame();        
        Application.LoadLevel("LoadingScene");
    }

	public void OnCameraChange()
	{
        if (carCamera != null)
        {
            // Steps to the next camera type, wrapping back to Chase once the next value would pass
            // Inside.
            carCamera.Type = carCamera.Type + 1 > CarCamera.CameraType.Inside ? CarCamera.CameraType.Chase : carCamera.Type + 1 ;
        }
	}

    /// <summary>
    /// Closes the reward cards and returns to the results panel with the header shown.
    /// </summary>
    public void OnReawrdCardNextButton()
    {
        RewardCardsPanel.gameObject.SetActive(false);
        Header.gameObject.SetActive(true);
        ResultsPanel.gameObject.SetActive(true);
    }
    /// <summary>
    /// After the real-time wait, career finishes with RacePosition below 4 see the reward cards
    /// with the header hidden. Otherwise the results panel is shown, with the header visible only
    /// in career.
    /// </summary>
    private IEnumerator rewardhideCoroutine()
    {
        float pauseEndTime = Time.realtimeSinceStartup + 0.5f;
        while (Time.realtimeSinceStartup < pauseEndTime)
        {
            yield return 0;
        }
        
        RewardPanel.gameObject.SetActive(false);
        
        if (GameSettings.Instance.GameType == GameType.Career && Instance.PlayerVehicle.RacePosition < 4) {
            Header.gameObject.SetActive(false);
            RewardCardsPanel.gameObject.SetActive(true);
        }
        else
        {
            Header.gameObject.SetActive(GameSettings.Instance.GameType == GameType.Career);
            ResultsPanel.gameObject.SetActive(true);
        }
        
    }

    /// <summary>
    /// Handles one pending reward from the end of the list. A "map" entry shows the matching map's
    /// thumbnail, name and InfoTop text, and any other kind hides the reward panel. The entry is
    /// removed either way; when none are left, the reward screen is closed through
    /// rewardhideCoroutine.
    /// </summary>
    public void OnRewardNextButton()
    {
      if (rewards.Count == 0)
      {
          StartCoroutine(rewardhideCoroutine());
          return;
      }
      int topReward = rewards.Count - 1;
      switch (rewards[topReward].Key)
      {
          case "map":
              RewardImage.gameObject.SetActive(false);
              RewardImage2.gameObject.SetActive(true);
              
              string mapname = string.Empty;
              // If no map matches the id, the name text is left empty.
              for (int i = 0; i < GameSettings.Instance.AllMaps.Length; i++)
              {
                  if (GameSettings.Instance.AllMaps[i].Id == rewards[topReward].Value)
                  { 
                     mapname = GameSettings.Instance.AllMaps[i].Name;
                     RewardImage2.sprite = Resources.Load<Sprite>("racemenu_mapthumb_" + GameSettings.Instance.AllMaps[i].Id);
                     RewardText2.text = GameSettings.Instance.AllMaps[i].InfoTop;
                     break;
                  }
              }
              RewardText.text =  mapname;
              
              
              break;
          default:
              RewardPanel.gameObject.SetActive(false);
              break;

      }
      rewards.RemoveAt(topReward);
    }


    public void OnGC()
    {
        StartCoroutine(gcCoroutine());
    }
  
    /// <summary>
    /// Waits half a second of real time, unaffected by timeScale.
    /// </summary>
    private IEnumerator gcCoroutine()
    {
        float pauseEndTime = Time.realtimeSinceStartup + 0.5f;
        while (Time.realtimeSinceStartup < pauseEndTime)
        {
            yield return 0;
        }
    }

    /// <summary>
    /// Callers must start these with StartCoroutine. Each shows its panel for 2 s of scaled time,
    /// so the wait stalls while the game is paused.
    /// </summary>
    public IEnumerator IngameTextShow(string msg)
    {
        IngameMessageText.text = msg;
        IngameMessage.gameObject.SetActive(true);
        yield return new WaitForSeconds(2);
        IngameMessage.gameObject.SetActive(false);
    }
    public IEnumerator WrongcheckpointShow()
    {
        
        WrongCheckpoint.gameObject.SetActive(true);
        yield return new WaitForSeconds(2);
        WrongCheckpoint.gameObject.SetActive(false);
    }
    /// <summary>
    /// Quick races have no career event, so they use 12.
    /// </summary>
    public float GetCatchupFactor()
    {
        return CurrentCareerEvent == null ? 12.0f : CurrentCareerEvent.catchupFactor;
    }
}

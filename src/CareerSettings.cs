/*
 * Holds the career event list set in the Inspector and maps each event's map enum to a name
 * string. Awake publishes the component through the static Instance and fills the map table, so
 * GetMap depends on Awake having run. GetMap checks the career index, looks up the event and
 * returns the string for that event's map.
 */
using UnityEngine;
using System.Collections.Generic;

public class CareerSettings : MonoBehaviour 
{
    public sCareerEvent[] Career;

    public float min_speed_limit = .75f;
    public float max_speed_limit = .9f;

    /// <summary>
    /// Filled in Awake with all four eMaps values, each paired with a fixed string. The strings
    /// need not match the enum names, as the RedRock entry shows.
    /// </summary>
    Dictionary<eMaps, string> dMaps;

    void Awake()
    {
        // Any later CareerSettings that wakes overwrites this reference. Nothing checks for
        // duplicates.
        Instance = this;

        dMaps = new Dictionary<eMaps, string>();
        dMaps.Add(eMaps.Greenfields, "GreenFields");
        dMaps.Add(eMaps.Hawaii, "Hawaii");
        dMaps.Add(eMaps.RedRock, "RedRock3");
        dMaps.Add(eMaps.SandDunes, "SandDunes");
    }

    public string GetMap(int careerId)
    {
        // A bad index returns an empty string. For example, careerId 5 with five events fails the
        // check, logs an error and returns empty.
        if(careerId < 0 || careerId >= Career.Length)
        {
            Debug.LogError("Career: Invalid CareerId: " + careerId);
            return string.Empty;
        }

        sCareerEvent _event = Career[careerId];

        if (!dMaps.ContainsKey(_event._Map))
            Debug.LogError("Career: Invalid Map: " + _event._Map);

        return dMaps[_event._Map];
    }

    public static CareerSettings Instance { get; private set; }
        
    /// <summary>
    /// Declaration order fixes the underlying values, from Hawaii 0 to RedRock 3. Unity serializes
    /// enum fields by these values, so reordering the members changes which map saved events point
    /// to.
    /// </summary>
    public enum eMaps
    {
		Hawaii,
		Greenfields,
		SandDunes,
        RedRock
    }

    public enum eCareerUnlockType
    { 
        CAR,
        MAP,
        GAMEMODE
    }

    [System.Serializable]
    [System.Obsolete]
    public struct sRewardedCoins
    {
        public int first;
        public int second;
        public int third;

        public sRewardedCoins(int first, int second, int third)
        {
            this.first = first;
            this.second = second;
            this.third = third;
        }
    }
        
    [System.Serializable]
    [System.Obsolete]
    public struct sCareerUnlock
    {
        public eCareerUnlockType Type;
        public string Value;
    }

    [System.Serializable]
    [System.Obsolete]
    public class sCareerEvent
    {
        [Tooltip("Felső szöveg")]
        public string _EventName;
        [Tooltip("Alsó szöveg")]
        public string _EventDesc;
        [Tooltip("Eventhez tartozó kis kép")]
        [Space(8)]
        public string _EventBadge;
        public GameMode _GameMode;
        public eMaps _Map;
        [Tooltip("Fake adat, hogy a player tudja mire számíthat kb. 0 - easy 2 - hard")]
        [Range(0, 2)]
        public int _Difficulty;
        [Space(8)]
        public OpponentPlayer[] _Opponents;

        [Space(8)]
        [Header("Jam & Collector")]
        public int _CheckPointAmmount;

        [Space(8)]
        [Header("Race & Knockout")]
        public int _Laps;  
        [Tooltip("0 vagy 1")]
        public int _TrackNumber;

        [Tooltip("amit kinyit, pl:\nVehicle/Custom Beetle\nVehicle/Custom Beetle/chassis_02\nSandDunes")]
        [Space(8)]
        public string[] _Unlocks;

        [Space(8)]
        [Tooltip("Event kinytási díja")]
        public int UnlockPrize = 1000;

        [Tooltip("Event coin rewardok")]
        [Space(8)]
        public sRewardedCoins Rewards = new sRewardedCoins(10000, 5000, 2500);

        [Range(0, 100)]
        public float catchupFactor = 12;
    }
}

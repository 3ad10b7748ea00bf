/*
 * Shows today's reward from a seven-day cycle and grants it when claimed. Start reads the
 * profile's day counter, advances and saves it straight away, then picks today's entry as day
 * modulo 7 and a multiplier that rises each week up to 3. It fills today's image, name, quantity
 * and description, plus preview images for the next three days. ClaimReward uses the index and
 * multiplier Start stored to add the scaled quantity to the matching profile field, then saves and
 * leaves the menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyRewards : MonoBehaviour 
{
	public GameObject Header;
    public Image TodayImage;
    public Text TodayName;
    public Text TodayQuantity;
    public Text ToadyDesc;

    public Image TomorrowImage;   
	public Image DayAfterTomorrowImage;
    public Image AfterTomorrowImage;

    /// <summary>
    /// Indices run 0 to 6, so this array needs at least seven entries or Start throws.
    /// </summary>
    public DailyReardItem [] items;
    /// <summary>
    /// Set in Start and read by ClaimReward.
    /// </summary>
    int TodayItemIndex;
    int TodayMultiplier;

	/// <summary>
	/// Maps an item type to its localized name; any other type gives an empty string.
	/// </summary>
	string GetItemNameByType( GameItems type)
	{
		switch( type)
		{
			case GameItems.EnginePerformance:
				return Locale.Get("item.engine.name");
			case GameItems.RaceFirstPosition:
				return Locale.Get("item.race.name");
			case GameItems.JamLuckyGates:
				return Locale.Get("item.jam.name");
			case GameItems.CollectorMagnet:
				return Locale.Get("item.collector.name");
            case GameItems.Fuel:
                return Locale.Get("item.fuel.name");
            case GameItems.Coins:
                return Locale.Get("item.coins.name");                
			default:
				return string.Empty;
		}
	}
	string GetItemDescByType( GameItems type)
	{
		switch( type)
		{
			case GameItems.EnginePerformance:
				return Locale.Get("item.engine.desc");
			case GameItems.RaceFirstPosition:
				return Locale.Get("item.race.desc");
			case GameItems.JamLuckyGates:
				return Locale.Get("item.jam.desc");
			case GameItems.CollectorMagnet:
				return Locale.Get("item.collector.desc");
            case GameItems.Fuel:
                return Locale.Get("item.fuel.desc");
            case GameItems.Coins:
                return Locale.Get("item.coins.desc");
			default:
				return string.Empty;
		}
	}
	void Start () 
    {   
        // The value is read before the increment, so a DayCount of 0 shows entry 0 with multiplier
        // 1.
        int day = (int)PlayerProfile.Instance.DayCount;
        ++PlayerProfile.Instance.DayCount;
        PlayerProfile.Instance.Save();

        // Worked values: day 15 gives 15/7+1 = 3 and index 1; day 30 gives 5, capped to 3.
        TodayMultiplier = ( day / 7) + 1;
        if( TodayMultiplier > 3)
            TodayMultiplier = 3;
                
        int index = ( day % 7);
        TodayItemIndex = index;
        TodayImage.sprite = items[index].Image;
        TodayQuantity.text = ( items[index].quantity * TodayMultiplier).ToString();
		TodayName.text = GetItemNameByType(items[index].type);
		ToadyDesc.text = GetItemDescByType(items[index].type);
        
        // The index is incremented before the modulo, so it wraps: today 6 gives previews 0, 1 and
        // 2.
        index = ( ++index % 7);   
        TomorrowImage.sprite = items[index].Image;        
        
        index = ( ++index % 7);
        DayAfterTomorrowImage.sprite = items[index].Image;
        
        index = ( ++index % 7);
        AfterTomorrowImage.sprite = items[index].Image;
    }

    void OnEnable()
    {
        // The header stays hidden while this panel is active.
        if( Header)
        Header.SetActive( false);
    }
    
    void OnDisable()
    {
        if( Header)
        Header.SetActive( true);
    }
    
    public void ClaimReward()
    {
        // A type not listed here grants nothing but still saves and leaves the menu.
        switch( this.items[ TodayItemIndex].type)
        {
            case GameItems.EnginePerformance:
                PlayerProfile.Instance.ItemPerformanceCount += items[ TodayItemIndex].quantity * TodayMultiplier;
                break;
            
            case GameItems.RaceFirstPosition:
                PlayerProfile.Instance.ItemRaceCount += items[ TodayItemIndex].quantity * TodayMultiplier;
                break;
                                
            case GameItems.CollectorMagnet:
                PlayerProfile.Instance.ItemCollectorCount += items[ TodayItemIndex].quantity * TodayMultiplier;
                break;
                
            case GameItems.JamLuckyGates:
                PlayerProfile.Instance.ItemJamCount += items[ TodayItemIndex].quantity * TodayMultiplier;
                break;
                
            case GameItems.Fuel:
                PlayerProfile.Instance.IncreaseFuel( (uint)( items[ TodayItemIndex].quantity * TodayMultiplier));
                break;
                
            case GameItems.Coins:
                PlayerProfile.Instance.Coins += items[ TodayItemIndex].quantity * TodayMultiplier;
                break;
        }
        PlayerProfile.Instance.Save();
        MenuLogic.Instance.OnBackMenu();
    }
}

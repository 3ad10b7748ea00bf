/*
 * Runs a booster shop with two slots. Slot 1 always sells the engine item, and slot 3 sells the
 * item that matches the current game mode. Start sets each slot's button Type, price texts and
 * icon, then refreshes counts and buttons. OnBuyItem1 and OnBuyItem3 buy by that Type, and
 * OnButtonClick toggles whether the item is used in the next run. Selection is kept as flags in
 * GameSettings.Instance.UsedGameItems and stock as PlayerProfile.Instance counters; each buy or
 * toggle saves and then redraws.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ItemShop : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Slot 1 widgets set in the inspector; the private fields below are filled in Awake.
    /// </summary>
    public Text Item1Counter;
    public Text Item1Name;
    public ItemShopButton Item1Button;
    private Image Item1Image;
    private Image Item1Selected;
    private Text Item1BuyOneText;
    private Text Item1BuyTenText;
    /// <summary>
    /// Parent of Item1Counter, widened in RefreshItemCountTexts to fit the count text.
    /// </summary>
    private RectTransform Item1Parent;

    [Space(8)]
    public Text Item3Counter;
    public Text Item3Name;
    public ItemShopButton Item3Button;

    private Image Item3Image;
    private Image Item3Selected;
    private Text Item3BuyOneText;
    private Text Item3BuyTenText;
    private RectTransform Item3Parent;

    [Space(8)]
    [Space(8)]
    public BoosterItem[] Items;

    // internal
    private ItemShopButton selectedItem = null;

    private Image ItemPanel = null;

    /// <summary>
    /// Shared header taken from GameLogic in Start; it stays null when no GameLogic instance
    /// exists, so the enable and disable handlers skip it.
    /// </summary>
    private Header header = null;
    /// <summary>
    /// Visibility of the header's fuel image, saved before the shop hides it so that OnDisable can
    /// restore it.
    /// </summary>
    private bool fuelState = false;

    /// <summary>
    /// Set in Start so that OnEnable skips its refresh on the first activation, because Unity calls
    /// OnEnable before Start.
    /// </summary>
    private bool started = false;
    #endregion

    void Awake()
    {
        // Awake only caches references. Both slot panels use the same inner child names, so each
        // search starts from its own slot object to find that slot's icon holder, selection marker
        // and buy labels.
        ItemPanel = gameObject.GetComponentInChildren<Image>("Item");
        var item1 = ItemPanel.gameObject.GetComponentInChildren<Image>("item1");
        var item3 = ItemPanel.gameObject.GetComponentInChildren<Image>("item3");

        Item1Image = item1.gameObject.GetComponentInChildren<Image>("icon_holder");
        Item3Image = item3.gameObject.GetComponentInChildren<Image>("icon_holder");

        Item1Selected = item1.gameObject.GetComponentInChildren<Image>("pipa");
        Item3Selected = item3.gameObject.GetComponentInChildren<Image>("pipa");

        Item1BuyOneText = item1.gameObject.GetComponentInChildren<Text>("mm.buy1");
        Item1BuyTenText = item1.gameObject.GetComponentInChildren<Text>("mm.buy10");
        Item3BuyOneText = item3.gameObject.GetComponentInChildren<Text>("mm.buy1");
        Item3BuyTenText = item3.gameObject.GetComponentInChildren<Text>("mm.buy10");

        Item1Parent = Item1Counter.transform.parent.GetComponent(typeof(RectTransform)) as RectTransform;
        Item3Parent = Item3Counter.transform.parent.GetComponent(typeof(RectTransform)) as RectTransform;
    }

    void Start()
    {
        started = true;

        if (GameLogic.Instance != null)
        {
            header = GameLogic.Instance.gameObject.GetComponentInChildren<Header>("Header");
            header.gameObject.SetActive(true);

            fuelState = header.FuelImage.gameObject.activeSelf;
            header.FuelImage.gameObject.SetActive(false);
        }

        // Each visit to the shop starts with no item chosen for the run.
        GameSettings.Instance.UsedGameItems = GameItems.Nothing;

        Item1Button.Type = GameItems.EnginePerformance;
        Item1Name.text = Locale.Get("item.engine.name");

        // Prices come from the Items entry of the same Type. Each label is the localized caption,
        // a line break, then a dollar sign and the price, e.g. OnePrize 50 ends in $50.
        var item = GetItemByType(GameItems.EnginePerformance);
        Item1BuyOneText.text = Locale.Get("mm.button.buy1") + "\n$" + item.OnePrize.ToString();
        Item1BuyTenText.text = Locale.Get("mm.button.buy10") + "\n$" + item.TenPrize.ToString();
        
        // The three race-like modes share one slot 3 item, while Jam and Collector each have their
        // own. RefreshItemCountTexts, RefreshImages and RefreshButtons repeat the same mapping, so
        // all four must change together.
        switch (GameSettings.Instance.GameMode)
        {
            case GameMode.Race:
            case GameMode.Knockout:
            case GameMode.ABRace:
                Item3Button.Type = GameItems.RaceFirstPosition;
                Item3Name.text = Locale.Get("item.race.name");
                break;
            case GameMode.Jam:
                Item3Button.Type = GameItems.JamLuckyGates;
                Item3Name.text = Locale.Get("item.jam.name");
                break;
            case GameMode.Collector:
                Item3Button.Type = GameItems.CollectorMagnet;
                Item3Name.text = Locale.Get("item.collector.name");
                break;
        }

        item = GetItemByType(Item3Button.Type);
        Item3BuyOneText.text = Locale.Get("mm.button.buy1") + "\n$" + item.OnePrize.ToString();
        Item3BuyTenText.text = Locale.Get("mm.button.buy10") + "\n$" + item.TenPrize.ToString();

        // The Types must be set before these refreshes and before any buy, since OnBuyItem3 looks
        // its item up by Item3Button.Type.
        RefreshItemCountTexts();
        RefreshButtons();
        RefreshImages();
    }

    #region Component Control
    void OnEnable()
    {
        // On a later enable this clears the selection and redraws counts and buttons, while prices
        // and icons keep what Start set.
        if (started)
        {
            GameSettings.Instance.UsedGameItems = GameItems.Nothing;

            RefreshItemCountTexts();
            RefreshButtons();

            if (header)
            {
                header.gameObject.SetActive(true);

                fuelState = header.FuelImage.gameObject.activeSelf;
                header.FuelImage.gameObject.SetActive(false);
            }
        }
    }

    void OnDisable()
    {
        // Hides the header again and puts back the fuel image visibility saved on enable.
        if (header)
        {
            header.gameObject.SetActive(false);

            header.FuelImage.gameObject.SetActive(fuelState);
        }
    }
    #endregion

    #region Helper functions
    /// <summary>
    /// Resizes the rect while its pivot stays in place, splitting the size change between the two
    /// offsets by pivot. E.g. width 100 to 140 with pivot x 0.5 moves offsetMin.x left by 20 and
    /// offsetMax.x right by 20; with pivot x 0 all 40 goes to offsetMax.x.
    /// </summary>
    void SetSize(RectTransform trans, Vector2 newSize)
    {
        var oldSize = trans.rect.size;
        var deltaSize = newSize - oldSize;
        trans.offsetMin = trans.offsetMin - new Vector2(deltaSize.x * trans.pivot.x, deltaSize.y * trans.pivot.y);
        trans.offsetMax = trans.offsetMax + new Vector2(deltaSize.x * (1f - trans.pivot.x), deltaSize.y * (1f - trans.pivot.y));
    }

    void SetWidth(RectTransform trans, float newSize)
    {
        var curSize = trans.rect.size;
        SetSize(trans, new Vector2(newSize, curSize.y));
    }
    #endregion
    #region UI
    /// <summary>
    /// Shows the owned count for each slot and sets the counter's parent to the text's preferred
    /// width plus 20 units of padding, e.g. a preferred width of 30 gives a parent 50 wide.
    /// </summary>
    void RefreshItemCountTexts()
    {
        Item1Counter.text = PlayerProfile.Instance.ItemPerformanceCount.ToString();
        SetWidth(Item1Parent, Item1Counter.preferredWidth + 20f);

        // Slot 3 shows the count for the mode's item. In any other mode the text keeps its last
        // value but is still measured again.
        switch (GameSettings.Instance.GameMode)
        {
            case GameMode.Race:
            case GameMode.Knockout:
            case GameMode.ABRace:
                Item3Counter.text = PlayerProfile.Instance.ItemRaceCount.ToString();
                break;
            case GameMode.Jam:
                Item3Counter.text = PlayerProfile.Instance.ItemJamCount.ToString();
                break;
            case GameMode.Collector:
                Item3Counter.text = PlayerProfile.Instance.ItemCollectorCount.ToString();
                break;
        }

        SetWidth(Item3Parent, Item3Counter.preferredWidth + 20f);
    }

    /// <summary>
    /// Linear search of the inspector Items list that returns the first entry of the given Type, or
    /// null when none matches.
    /// </summary>
    BoosterItem GetItemByType(GameItems type)
    {
        for (int i = 0; i < Items.Length; ++i)
        {
            if (Items[i].Type == type)
            {
                return Items[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Localized display name of a booster, or an empty string for any other Type.
    /// </summary>
    string GetItemNameByType(GameItems type)
    {
        switch (type)
        {
            case GameItems.EnginePerformance: return Locale.Get("item.engine.name");
            case GameItems.RaceFirstPosition: return Locale.Get("item.race.name");
            case GameItems.JamLuckyGates: return Locale.Get("item.jam.name");
            case GameItems.CollectorMagnet: return Locale.Get("item.collector.name");
            default: return string.Empty;
        }
    }

    /// <summary>
    /// Sets slot icons from the Items entries, using the same mode mapping for slot 3 as Start.
    /// </summary>
    void RefreshImages()
    {
        Item1Image.sprite = GetItemByType(GameItems.EnginePerformance).Icon;
        switch (GameSettings.Instance.GameMode)
        {
            case GameMode.Race:
            case GameMode.Knockout:
            case GameMode.ABRace:
                Item3Image.sprite = GetItemByType(GameItems.RaceFirstPosition).Icon;
                break;
            case GameMode.Jam:
                Item3Image.sprite = GetItemByType(GameItems.JamLuckyGates).Icon;
                break;
            case GameMode.Collector:
                Item3Image.sprite = GetItemByType(GameItems.CollectorMagnet).Icon;
                break;
        }
    }

    /// <summary>
    /// A slot's use button shows when the player owns at least one of its item or has already
    /// selected it. Selecting takes one from stock, so the second case keeps the button there to
    /// deselect at a count of 0. The label reads the use text while the flag is clear and the
    /// don't-use text while it is set, and the selection marker follows the flag.
    /// </summary>
    void RefreshButtons()
    {
        var useText = Locale.Get("mm.useitem");
        var dontuseText = Locale.Get("mm.dontuseitem");
        if (PlayerProfile.Instance.ItemPerformanceCount > 0 || ((GameSettings.Instance.UsedGameItems & GameItems.EnginePerformance) == GameItems.EnginePerformance))
        {
            Item1Button.Text = ((GameSettings.Instance.UsedGameItems & GameItems.EnginePerformance) != GameItems.EnginePerformance) ? useText : dontuseText;
            Item1Button.gameObject.SetActive(true);
            Item1Selected.gameObject.SetActive((GameSettings.Instance.UsedGameItems & GameItems.EnginePerformance) == GameItems.EnginePerformance);
        }
        else
        {
            Item1Selected.gameObject.SetActive(false);
            Item1Button.gameObject.SetActive(false);
        }
        
        switch (GameSettings.Instance.GameMode)
        {
            case GameMode.Race:
            case GameMode.Knockout:
            case GameMode.ABRace:
                if (PlayerProfile.Instance.ItemRaceCount > 0 || ((GameSettings.Instance.UsedGameItems & GameItems.RaceFirstPosition) == GameItems.RaceFirstPosition))
                {
                    Item3Button.Text = ((GameSettings.Instance.UsedGameItems & GameItems.RaceFirstPosition) != GameItems.RaceFirstPosition) ? useText : dontuseText;
                    Item3Button.gameObject.SetActive(true);
                    Item3Selected.gameObject.SetActive((GameSettings.Instance.UsedGameItems & GameItems.RaceFirstPosition) == GameItems.RaceFirstPosition);
                }
                else
                {
                    Item3Button.gameObject.SetActive(false);
                    Item3Selected.gameObject.SetActive(false);
                }
                break;
            case GameMode.Jam:
                if (PlayerProfile.Instance.ItemJamCount > 0 || ((GameSettings.Instance.UsedGameItems & GameItems.JamLuckyGates) == GameItems.JamLuckyGates))
                {
                    Item3Button.Text = ((GameSettings.Instance.UsedGameItems & GameItems.JamLuckyGates) != GameItems.JamLuckyGates) ? useText : dontuseText;
                    Item3Button.gameObject.SetActive(true);
                    Item3Selected.gameObject.SetActive((GameSettings.Instance.UsedGameItems & GameItems.JamLuckyGates) == GameItems.JamLuckyGates);
                }
                else
                {
                    Item3Button.gameObject.SetActive(false);
                    Item3Selected.gameObject.SetActive(false);
                }
                break;
            case GameMode.Collector:
                if (PlayerProfile.Instance.ItemCollectorCount > 0 || ((GameSettings.Instance.UsedGameItems & GameItems.CollectorMagnet) == GameItems.CollectorMagnet))
                {
                    Item3Button.Text = ((GameSettings.Instance.UsedGameItems & GameItems.CollectorMagnet) != GameItems.CollectorMagnet) ? useText : dontuseText;
                    Item3Button.gameObject.SetActive(true);
                    Item3Selected.gameObject.SetActive((GameSettings.Instance.UsedGameItems & GameItems.CollectorMagnet) == GameItems.CollectorMagnet);
                }
                else
                {
                    Item3Button.gameObject.SetActive(false);
                    Item3Selected.gameObject.SetActive(false);
                }
                break;
            // Modes with no item of their own hide slot 3's button and marker.
            default:
                Item3Button.gameObject.SetActive(false);
                Item3Selected.gameObject.SetActive(false);
                break;
        }
    }
    #endregion

    #region Buy event
    /// <summary>
    /// A ten-pack uses TenPrize and adds 10; a single uses OnePrize and adds 1. Coins is cast to
    /// int for the check, so a price equal to the balance is accepted. E.g. TenPrize 450 with 400
    /// coins fails and, when GameLogic exists, opens its cash panel for this object; with 500 coins
    /// the balance becomes 50 and the count rises by 10.
    /// </summary>
    void OnBuyItem(BoosterItem item, bool more_than_one)
    {
        int prize = more_than_one ? item.TenPrize : item.OnePrize;
        int quantity = more_than_one ? 10 : 1;

        if (prize <= (int)PlayerProfile.Instance.Coins)
        {
            PlayerProfile.Instance.Coins -= prize;
            switch (item.Type)
            {
                case GameItems.EnginePerformance: PlayerProfile.Instance.ItemPerformanceCount += quantity; break;
                case GameItems.RaceFirstPosition: PlayerProfile.Instance.ItemRaceCount += quantity; break;
                case GameItems.JamLuckyGates: PlayerProfile.Instance.ItemJamCount += quantity; break;
                case GameItems.CollectorMagnet: PlayerProfile.Instance.ItemCollectorCount += quantity; break;
            }
            // Saves, then redraws counts and buttons; icons do not change on a purchase.
            PlayerProfile.Instance.Save();
            RefreshItemCountTexts();
            RefreshButtons();
            return;
        }
        else if (GameLogic.Instance)
        {
            GameLogic.Instance.ShowCashPanel(gameObject);
        }
    }

    /// <summary>
    /// Target of slot 1's buy buttons, where the bool picks the ten-pack; it relies on Start having
    /// set the button Type.
    /// </summary>
    public void OnBuyItem1(bool more_than_one)
    {
        var item = GetItemByType(Item1Button.Type);
        OnBuyItem(item, more_than_one);
    }

    public void OnBuyItem3(bool more_than_one)
    {
        var item = GetItemByType(Item3Button.Type);
        OnBuyItem(item, more_than_one);
    }
    #endregion
    #region Button Events
    /// <summary>
    /// Toggles the clicked item's flag and moves one unit between stock and selection. Selecting
    /// takes one from the matching PlayerProfile count and deselecting gives it back, so stock plus
    /// selection stays the same. E.g. count 3: a click gives 2 with the flag set, a second click
    /// gives 3 with it cleared. Types other than the four boosters change nothing but still save
    /// and redraw.
    /// </summary>
    public void OnButtonClick(ItemShopButton button)
    {
        switch (button.Type)
        {
            case GameItems.EnginePerformance: 
                if ((GameSettings.Instance.UsedGameItems & GameItems.EnginePerformance) == GameItems.EnginePerformance)
                {
                    GameSettings.Instance.UsedGameItems &= ~GameItems.EnginePerformance;
                    PlayerProfile.Instance.ItemPerformanceCount += 1;
                }
                else
                {
                    GameSettings.Instance.UsedGameItems |= GameItems.EnginePerformance;
                    PlayerProfile.Instance.ItemPerformanceCount -= 1;
                }
                break;
            case GameItems.RaceFirstPosition: 
                if ((GameSettings.Instance.UsedGameItems & GameItems.RaceFirstPosition) == GameItems.RaceFirstPosition)
                {
                    GameSettings.Instance.UsedGameItems &= ~GameItems.RaceFirstPosition;
                    PlayerProfile.Instance.ItemRaceCount += 1;
                }
                else
                {
                    GameSettings.Instance.UsedGameItems |= GameItems.RaceFirstPosition;

                    PlayerProfile.Instance.ItemRaceCount -= 1;
                }
                break;
            case GameItems.JamLuckyGates: 
                if ((GameSettings.Instance.UsedGameItems & GameItems.JamLuckyGates) == GameItems.JamLuckyGates)
                {
                    GameSettings.Instance.UsedGameItems &= ~GameItems.JamLuckyGates;
                    PlayerProfile.Instance.ItemJamCount += 1;
                }
                else
                {
                    GameSettings.Instance.UsedGameItems |= GameItems.JamLuckyGates;

                    PlayerProfile.Instance.ItemJamCount -= 1;
                }
                break;
            case GameItems.CollectorMagnet: 
                if ((GameSettings.Instance.UsedGameItems & GameItems.CollectorMagnet) == GameItems.CollectorMagnet)
                {
                    GameSettings.Instance.UsedGameItems &= ~GameItems.CollectorMagnet;
                    PlayerProfile.Instance.ItemCollectorCount += 1;
                }
                else
                {
                    GameSettings.Instance.UsedGameItems |= GameItems.CollectorMagnet;

                    PlayerProfile.Instance.ItemCollectorCount -= 1;
                }
                break;
        }

        PlayerProfile.Instance.Save();
        RefreshItemCountTexts();
        RefreshButtons();
    }
    #endregion
}

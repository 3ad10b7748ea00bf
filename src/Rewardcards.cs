/*
 * Deals three reward cards each time the panel is enabled and grants the one the player picks.
 * OnEnable rolls each card's item, quantity and icon and hides the Next button. OnCardClick plays
 * that card's win animation, shows what was won, adds it to PlayerProfile and saves. It then
 * disables all three cards and shows Next, so each deal pays out one card.
 */
using UnityEngine;
using UnityEngine.UI;

public class Rewardcards : MonoBehaviour
{
    private Animator cardAnim;
    public Button NextButton;
    public Text itemName,itemDesc;
    public Sprite[] cardSprites;
    /// <summary>
    /// Per-card data, with button and icon set in Awake and type, name and quantity set in
    /// OnEnable.
    /// </summary>
    RewardCardItem[] cardItems = new RewardCardItem[3];
    /// <summary>
    /// Chance that a card holds a booster rather than fuel, stored as a Protection.ProtectedFloat
    /// and cast to float when compared.
    /// </summary>
    public Protection.ProtectedFloat ItemDroprate = 0.5f;

    private string GetItemNameByType(GameItems type)
    {
        switch (type)
        {
            case GameItems.EnginePerformance: return Locale.Get("item.engine.name");
            case GameItems.RaceFirstPosition: return Locale.Get("item.race.name");
            case GameItems.JamLuckyGates: return Locale.Get("item.jam.name");
            case GameItems.CollectorMagnet: return Locale.Get("item.collector.name");
            case GameItems.Fuel: return Locale.Get("item.fuel.name");
            case GameItems.Coins: return Locale.Get("item.coins.name");
            default: return string.Empty;
        }
    }

    void Awake()
    {
        cardAnim = GetComponent<Animator>();
        cardItems[0].Btn = gameObject.GetComponentInChildren<Button>("card1");
        cardItems[1].Btn = gameObject.GetComponentInChildren<Button>("card2");
        cardItems[2].Btn = gameObject.GetComponentInChildren<Button>("card3");

        cardItems[0].Icon = cardItems[0].Btn.gameObject.GetComponentInChildren<Image>("Image");
        cardItems[1].Icon = cardItems[1].Btn.gameObject.GetComponentInChildren<Image>("Image");
        cardItems[2].Icon = cardItems[2].Btn.gameObject.GetComponentInChildren<Image>("Image");
        
    }

    void OnEnable()
    {
        for (int i = 0; i < 3; i++)
        {
            var randomi = UnityEngine.Random.Range(0f, 1f);
            // The float Random.Range can return 1. A roll above the drop rate gives fuel;
            // otherwise the card gets flag 1, 2, 4 or 8, since the int overload excludes its upper
            // bound 4. E.g. at rate 0.5 a roll of 0.7 gives fuel and 0.3 gives a flag.
            var rewardedItem = (randomi > (float)ItemDroprate) ? GameItems.Fuel : (GameItems)(1 << UnityEngine.Random.Range(0, 4));
            cardItems[i].Type = rewardedItem;
            cardItems[i].name = GetItemNameByType(rewardedItem);
            cardItems[i].Btn.enabled = true;
            if (rewardedItem == GameItems.Coins)
            {
                // Coin cards hold 100 to 900 in steps of 100, since the int Range excludes 10.
                cardItems[i].quantity = UnityEngine.Random.Range(1, 10) * 100;
                cardItems[i].Icon.sprite = cardSprites[5];
            }
            else
            {
                // Icon indices follow the item: 0 to 3 for the four boosters, 4 for fuel and 5 for
                // coins.
                switch (rewardedItem)
                {
                    case GameItems.EnginePerformance: cardItems[i].Icon.sprite = cardSprites[0]; break;
                    case GameItems.RaceFirstPosition: cardItems[i].Icon.sprite = cardSprites[1]; break;
                    case GameItems.JamLuckyGates: cardItems[i].Icon.sprite = cardSprites[2]; break;
                    case GameItems.CollectorMagnet: cardItems[i].Icon.sprite = cardSprites[3]; break;
                    case GameItems.Fuel: cardItems[i].Icon.sprite = cardSprites[4]; break;
                }
                cardItems[i].quantity = 1;
            }
        }

        NextButton.gameObject.SetActive(false);
    }

    public void OnCardClick(int cardIndex)
    {
        switch (cardIndex)
        {
            case 0: cardAnim.Play("RewardCard_win1"); break;
            case 1: cardAnim.Play("RewardCard_win2"); break;
            case 2: cardAnim.Play("RewardCard_win3"); break;
        }
        itemName.text =cardItems[cardIndex].quantity + " " + cardItems[cardIndex].name;
        itemDesc.text = Locale.Get("item.won.desc");

        // Boosters and coins add the card's quantity, while fuel adds one unit through
        // IncreaseFuel whatever the quantity.
        switch (cardItems[cardIndex].Type)
        {
            case GameItems.EnginePerformance: PlayerProfile.Instance.ItemPerformanceCount += cardItems[cardIndex].quantity; break;
            case GameItems.RaceFirstPosition: PlayerProfile.Instance.ItemRaceCount += cardItems[cardIndex].quantity; break;
            case GameItems.CollectorMagnet: PlayerProfile.Instance.ItemCollectorCount += cardItems[cardIndex].quantity; break;
            case GameItems.JamLuckyGates: PlayerProfile.Instance.ItemJamCount += cardItems[cardIndex].quantity; break;
            case GameItems.Fuel: PlayerProfile.Instance.IncreaseFuel(1u); break;
            case GameItems.Coins: PlayerProfile.Instance.Coins += cardItems[cardIndex].quantity; break;
        }
        PlayerProfile.Instance.Save();

        // Disabling every card after the grant stops a second card from being claimed until
        // OnEnable deals again.
        for (int i = 0; i < 3; i++)
        {
            cardItems[i].Btn.enabled = false;
        }

        NextButton.gameObject.SetActive(true);
    }
}

/*
 * Drives one entry in the gem shop menu. SetupGemItem fills the title, reward text and price from
 * a GemItem, and loads its image plus an optional bonus image. Start keeps the first pack's reward
 * text in step with the player's gem bonus multiplier. It also hides the badge once the item's
 * world object appears among the unlocked golden IDs. Buy passes the product ID to the shop
 * manager. SetupGemItem must run before Start, because Start reads m_item.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using UniRx;

public class GemMenuItem : MonoBehaviour
{
    [Inject]
    private GameService game;

    [Inject]
    private GemShopManager gemShopManager;

    [Inject]
    private LocalizationService localization;

    [Inject]
    private GameInstantiator instantiator;

    public Text PriceString;
    public Text RewardText;
    public Text Title;

    public GameObject Badge;

    public GameObject ImageParent;
    public GameObject BadgeImageParent;

    private GemItem m_item;

    void Start()
    {
        // Update reward text each time multiplier changes
        game.Player.gemBonusMultiplier.Subscribe(_ => updateText()).AddTo(this);


        // Hide badge if already unlocked
        if (game.Player.UnlockedGoldenItemIDs.Contains(m_item.worldObject.ToString()))
        {
            Badge.SetActive(false);
        }

        // Hide badge if bought during menu open
        game.Player.UnlockedGoldenItemIDs.ObserveAdd().Where(newItem => newItem.Value.CompareTo(m_item.worldObject.ToString()) == 0).Subscribe(_ => { Badge.SetActive(false); }).AddTo(this);       
    }

    public void Buy()
    {
        gemShopManager.BuyGemItem(m_item.ProductID);
    }

    private void updateText()
    {
        // Only the first gem pack's text embeds a number, and other items keep the text set in
        // SetupGemItem. A multiplier of 1 shows 0, and a multiplier of 2 shows 2.
        if (m_item.RewardText.CompareTo("boots.gemPurchasePack01.text") == 0)
        {
            int totalGems = 0;

            // we want it to be >100% on purchase so the multiplier was already applied
            if (game.Player.gemBonusMultiplier.Value != 1)
            {
                totalGems = game.Player.gemBonusMultiplier.Value;
            }

            RewardText.text = localization.Text(m_item.RewardText, new object[] { totalGems });
        }
    }

    public void SetupGemItem(GemItem itm)
    {
        int SpecialGemPack01_Total = 0;

        // we want it to be >100% on purchase so the multiplier was already applied
        if (game.Player.gemBonusMultiplier.Value != 1)
        {
            SpecialGemPack01_Total = game.Player.gemBonusMultiplier.Value;
        }

        m_item = itm;

        Title.text = localization.Text(itm.Title);

        if (itm.RewardText.CompareTo("boots.gemPurchasePack01.text") == 0)
        {
            RewardText.text = localization.Text(itm.RewardText, new object[] { SpecialGemPack01_Total });
        }
        else if (itm.RewardText.CompareTo("boots.gemPurchasePack06.text") == 0)
        {
            // The sixth pack shows the configured box count, which is 3 by default.
            RewardText.text = localization.Text(itm.RewardText, new object[] { game.settings.GachaBoxesWithGemPurchase });
        }
        else
        {
            RewardText.text = localization.Text(itm.RewardText);
        }

        PriceString.text = itm.Price.ToString();

        // Instantiate the seed image
        string resourceIdent = "GemItems/" + m_item.ProductID;
        GameObject GemItemImage = instantiator.Instantiate(resourceIdent);
        // Passing false keeps the prefab's local position, rotation and scale relative to the new
        // parent.
        GemItemImage.transform.SetParent(ImageParent.transform, false);

        // cloned shadow/glow
        if (itm.worldObject != GemShopManager.ObType.None)
        {
            // The path appends the enum member's name, so each ObType other than None is expected
            // to have a matching bonusImg resource.
            string resourceIdent_Clone = "GemItems/bonusImg" + itm.worldObject;
            GameObject GemItemImage_Clone = instantiator.Instantiate(resourceIdent_Clone);
            GemItemImage_Clone.transform.SetParent(BadgeImageParent.transform, false);
        }
    }
}

/*
 * Drives one store button. SetupIAP binds an IAPItem and fills in the localized title, the gem
 * amount and an optional image. Once IAPService reports product data, the store's own title and
 * price replace the localized texts, and Buy passes the bound item on with the placement "store".
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UniRx;
using Zenject;




public class IAPMenuItem : MonoBehaviour
{

    [Inject]
    private IAPService IAPs;
    [Inject]
    private LocalizationService localization;
    [Inject]
    private GameService game;

    public Text PriceString;
    public Text RewardText;
    public Text Title;
    public GameObject ImageParent;

    [Inject]
    private GameInstantiator instantiator;

    private IAPItem m_item;

    private void Start()
    {
        // This localized text stays if the store never initializes or the product had no metadata.
        PriceString.text = localization.Text("CODE.IapItem.Price.Text");
        this.IAPs.ProductDataFetched
            .Where( fetched => fetched)
            .Subscribe(_ => {
                // SetupIAP must already have bound m_item when this fires.
                this.SetupIAPFromAppStore();
            })
            .AddTo(this);
    }

    public void Buy()
    {
        this.IAPs.BuyIAP(m_item, "store");
    }

    public void SetupIAP(IAPItem itm)
    {
        m_item = itm;
        Title.text = localization.Text( itm.Name );
        RewardText.text = localization.Text("CODE.IapItem.AmountOfGems.Text", itm.Reward.RewardAmount.ToString());
        if (ImageParent != null)
        {
            // A Name of "Starter" loads "IAPItems/IAPImgStarter". Passing false to SetParent keeps
            // the prefab's local position and scale.
            string asset = "IAPItems/IAPImg" + itm.Name;
            GameObject go = instantiator.Instantiate(asset);
            go.transform.SetParent(ImageParent.transform, false);
        }
    }
    public void SetupIAPFromAppStore()
    {
        // Keys are copied only when present, because asDictionary may return nothing but an Error
        // entry.
        Dictionary<string, string> descriptors = m_item.asDictionary();
        if (descriptors.ContainsKey("Title"))
        {
            Title.text = descriptors["Title"];
        }
        if (descriptors.ContainsKey("Price"))
        {
            PriceString.text = descriptors["Price"];
        }
    }

    public void closeNotEnoughGemsPopup(string exitReason)
    {
        this.game.UI.CloseNotEnoughGemsPopUp(exitReason);
    }
}

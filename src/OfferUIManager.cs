/*
 * Builds the offer panel for whatever bundle OfferManager's CurrentOffer emits, and keeps the
 * countdown text, store title and price, and popup entry points in step with player and IAP state.
 * Start wires every subscription, each tied to this component's lifetime. Each new offer goes to
 * MakeOfferObjectForBundle, which destroys the previous instances, then instantiates one main
 * prefab chosen by reward type and one extra prefab per extra reward into numbered slots. The two
 * instance fields hold what CleanUpPreviousOffer must destroy, both before a rebuild and after a
 * purchase. Buy starts a purchase, and a matching IAPCompleted event leads to CurrentOfferBought.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using UniRx;
using Big;
using UnityEngine.Advertisements;

public class OfferUIManager : MonoBehaviour
{
	[Inject] GameService game;
	[Inject] IAPService IAPs;
	[Inject] protected readonly GameInstantiator instantiator;
	[Inject] LocalizationService loc;
	[Inject] OfferManager offers;

	public Text OfferCountDownText;
	public GameObject CloudMainOfferObject;
	public GameObject SunMainOfferObject;
	public GameObject ShoeboxMainOfferObject;
	public GameObject AddToGemsMainOfferObject;
	public GameObject AddToCoinsMainOfferObject;
	public GameObject AddToShoeboxesMainOfferObject;
	public GameObject AddToSeedsMainOfferObject;
	public GameObject AddToTimeMainOfferObject;
	public Text OfferTitleText;
	public Text OfferPriceText;
	public GameObject CoinExtraOfferObject;
	public GameObject GemExtraOfferObject;
	public GameObject SeedExtraOfferObject;
	public GameObject ShoeboxExtraOfferObject;
	public GameObject TimeExtraOfferObject;
	public Transform OfferMainTransform;
	public Transform OfferResource1Transform;
	public Transform OfferResource2Transform;
	public Transform OfferResource3Transform;
	public Transform OfferResource4Transform;
	public GameObject SunPopUpOfferEntryPoint;
	public GameObject CloudPopUpOfferEntryPoint;
	public GameObject CloudExtendPopUpOfferEntryPoint;
	public GameObject CloudEventSuccesfullOfferEntryPoint;

	/// <summary>
	/// Instance of the main reward prefab currently shown; replaced on each rebuild.
	/// </summary>
	GameObject m_OfferMainGameObject;

	/// <summary>
	/// Slot number (1 to 4) mapped to the parent transform that an extra reward in that position is
	/// placed under.
	/// </summary>
	Dictionary<int, Transform> m_offerExtraResourceTransform = new Dictionary<int, Transform> ();
	/// <summary>
	/// Slot number mapped to the extra reward object built there, kept so CleanUpPreviousOffer can
	/// destroy it.
	/// </summary>
	Dictionary<int, GameObject> m_offerExtraGameObject = new Dictionary<int, GameObject> ();

	void Start() 
	{
		// The slot keys start at 1 to match the counter in MakeOfferObjectForBundle, and they are
		// filled before the offer subscription below can build anything.
		m_offerExtraResourceTransform [1] = OfferResource1Transform;
		m_offerExtraResourceTransform [2] = OfferResource2Transform;
		m_offerExtraResourceTransform [3] = OfferResource3Transform;
		m_offerExtraResourceTransform [4] = OfferResource4Transform;

		// DistinctUntilChanged rewrites the text only when the formatted string changes, not on
		// every timer tick that formats to the same value.
		game.Player.OfferTimer
			.Select (timer => game.UI.formatSeconds (timer))
			.DistinctUntilChanged ()
			.SubscribeToText (OfferCountDownText)
			.AddTo (this);

		offers.CurrentOffer.Subscribe (offer => MakeOfferObjectForBundle (offer)).AddTo(this);

		// CombineLatest fires again whenever either input changes, once both have emitted, so the
		// price is refreshed for each new bundle ID after store data is available; "none" is the
		// no-offer value PlayerData starts with.
		IAPs.ProductDataFetched
			.CombineLatest (game.Player.CurrentOfferBundleID, (fetched, bundleID) => fetched && bundleID != "none")
			.Where (shouldSetupPrice => shouldSetupPrice)
			.Subscribe (_ => SetupIAPFromAppStore ()).AddTo (this);
		// Completions for other products are ignored; the match is made against the bundle ID
		// current when the event arrives.
		IAPs.IAPCompleted
			.Select (iapTrans => iapTrans.Item)
			.Where (itm => itm.ProductID == game.Player.CurrentOfferBundleID.Value)
			.Subscribe (_ => CurrentOfferBought ()).AddTo (this);

		// Shows the sun entry point only while offers are on and the current bundle is the
		// configured sun bundle; nothing here hides it again, which is left to the OfferOn-false
		// subscription below.
		game.OfferOn.CombineLatest (game.Player.CurrentOfferBundleID, (offerOn, bundleID) => offerOn && bundleID == game.settings.BundleOfferedAfterSun)
			.Where(shouldShow => shouldShow)
			.Subscribe(_ => SunPopUpOfferEntryPoint.SetActive(true) ).AddTo(this);
		// The plot-seven bundle drives three cloud-related entry points together.
		game.OfferOn.CombineLatest (game.Player.CurrentOfferBundleID, (offerOn, bundleID) => offerOn && bundleID == game.settings.BundleOfferedPlotSeven)
			.Where(shouldShow => shouldShow)
			.Subscribe(_ => {
				CloudPopUpOfferEntryPoint.SetActive(true);
				CloudExtendPopUpOfferEntryPoint.SetActive(true);
				CloudEventSuccesfullOfferEntryPoint.SetActive(true); 
			} ).AddTo(this);

		// Switching offers off is the only path here that hides the entry points, and it also
		// closes the offer menu if it is open.
		game.OfferOn
			.Where(offerOn => !offerOn)
			.Subscribe(_ => {
				CloudEventSuccesfullOfferEntryPoint.SetActive(false);
				CloudExtendPopUpOfferEntryPoint.SetActive(false);
				CloudPopUpOfferEntryPoint.SetActive(false); 
				SunPopUpOfferEntryPoint.SetActive(false);
				if(game.UI.OfferMenu.activeInHierarchy)
					game.UI.CloseOfferMenu("offerNotOn");
			}
			).AddTo(this);
	}

	public void MakeOfferObjectForBundle(OfferData bd)
	{
		// The old objects are destroyed first, so an unknown product ID leaves the panel empty.
		CleanUpPreviousOffer ();

		IAPItem item;
		if ( IAPService.Items.TryGetValue(bd.ProductID ,out item) )
		{
			// Sun, cloud and shoebox-chance rewards show localized body text, while the others
			// show the reward amount; coins and seeds also pass the reward itself to
			// OfferResourceItem.
			switch(item.Reward.RewardType)
			{
			case IAPRewardType.multiplySun:
				m_OfferMainGameObject = InstantiateAndSetParent (SunMainOfferObject, OfferMainTransform);
				SetMainOfferTexts (loc.Text(bd.LocTitle), loc.Text(bd.LocText),null);
				break;
			case IAPRewardType.multiplyCloud:
				m_OfferMainGameObject = InstantiateAndSetParent (CloudMainOfferObject, OfferMainTransform);
				SetMainOfferTexts (loc.Text(bd.LocTitle), loc.Text(bd.LocText),null);
				break;
			case IAPRewardType.shoeboxFromAdChanceTo:
				m_OfferMainGameObject = InstantiateAndSetParent (ShoeboxMainOfferObject, OfferMainTransform);
				SetMainOfferTexts (loc.Text(bd.LocTitle), loc.Text(bd.LocText),null);
				break;
			case IAPRewardType.addToGems:
				m_OfferMainGameObject = InstantiateAndSetParent (AddToGemsMainOfferObject, OfferMainTransform);
				SetMainOfferTexts (loc.Text(bd.LocTitle), item.Reward.RewardAmount.ToString(), null);
				break;
			case IAPRewardType.multiplyCoins:
				m_OfferMainGameObject = InstantiateAndSetParent (AddToCoinsMainOfferObject, OfferMainTransform);
				SetMainOfferTexts (loc.Text(bd.LocTitle), item.Reward.RewardAmount.ToString(),item.Reward);
				break;
			case IAPRewardType.multiplySeeds:
				m_OfferMainGameObject = InstantiateAndSetParent (AddToSeedsMainOfferObject, OfferMainTransform);
				SetMainOfferTexts (loc.Text(bd.LocTitle), item.Reward.RewardAmount.ToString(),item.Reward);
				break;
			case IAPRewardType.addToShoeboxes:
				m_OfferMainGameObject = InstantiateAndSetParent (AddToShoeboxesMainOfferObject,OfferMainTransform);
				SetMainOfferTexts (loc.Text(bd.LocTitle), item.Reward.RewardAmount.ToString(),null);
				break;
			case IAPRewardType.addToTime:
				m_OfferMainGameObject = InstantiateAndSetParent (AddToTimeMainOfferObject,OfferMainTransform);
				// The amount is inserted as an argument into a localized string instead of being
				// shown on its own.
				SetMainOfferTexts (loc.Text(bd.LocTitle), loc.Text("boots.bundle.consumable.addtohours.text",new object[]{item.Reward.RewardAmount.ToString() }),null);
				break;
			default:
				break;
			}

			// k starts at 1 to match the slot keys; e.g. five extra rewards give positions 1 to 5,
			// but position 5 has no slot, so nothing is built for it.
			int k = 1;
			foreach (var r in item.ExtraRewards)
			{
				MakeExtraOfferObjectForBundle (r,k);
				k++;
			}
		}

	}

	/// <summary>
	/// Uses the product's dictionary form for store title and price; a missing key leaves that text
	/// as it was, and whichever of this and SetMainOfferTexts runs last sets the title.
	/// </summary>
	public void SetupIAPFromAppStore()
	{
		IAPItem item;
		if (IAPService.Items.TryGetValue (game.Player.CurrentOfferBundleID.Value, out item)) 
		{
			Dictionary<string, string> dict = item.asDictionary ();
			if (dict.ContainsKey ("Title"))
				OfferTitleText.text = dict ["Title"];
			if (dict.ContainsKey ("Price"))
				OfferPriceText.text = dict ["Price"];
		}
	}

	void MakeExtraOfferObjectForBundle(IAPReward r , int pos)
	{
		Transform parent;
		// A position with no slot is skipped silently.
		if (m_offerExtraResourceTransform.TryGetValue (pos, out parent)) 
		{
			switch(r.RewardType)
			{
			case IAPRewardType.addToGems:
				m_offerExtraGameObject [pos] = InstantiateAndSetParent (GemExtraOfferObject, parent);
				SetExtraOfferText (m_offerExtraGameObject [pos],r.RewardAmount.ToString(),null);
				break;
			case IAPRewardType.addToShoeboxes:
				m_offerExtraGameObject [pos] = InstantiateAndSetParent (ShoeboxExtraOfferObject, parent);
				SetExtraOfferText (m_offerExtraGameObject [pos], r.RewardAmount.ToString(),null);
				break;
			case IAPRewardType.multiplyCoins:
				m_offerExtraGameObject [pos] = InstantiateAndSetParent (CoinExtraOfferObject, parent);
				SetExtraOfferText (m_offerExtraGameObject [pos], r.RewardAmount.ToString(),r);
				break;
			case IAPRewardType.multiplySeeds:
				m_offerExtraGameObject [pos] = InstantiateAndSetParent (SeedExtraOfferObject, parent);
				SetExtraOfferText (m_offerExtraGameObject [pos], r.RewardAmount.ToString(), r);
				break;
			case IAPRewardType.addToTime:
				m_offerExtraGameObject [pos] = InstantiateAndSetParent (TimeExtraOfferObject, parent);
				SetExtraOfferText (m_offerExtraGameObject [pos], loc.Text("boots.bundle.addToTime.Text",new object[] {r.RewardAmount.ToString()}),null);
				break;
			default:
				// An unhandled reward type is only logged, and its slot stays empty.
				Debuggable.debug(this,"Invalid IAP Extra RewardType : " + r);
				break;
			}
		}

	}

	void SetExtraOfferText( GameObject g, string s, IAPReward reward = null)
	{
		// The prefab is expected to carry an OfferResourceItem component.
		OfferResourceItem r = g.GetComponent<OfferResourceItem> ();
		r.SetResourceText (s,reward);
	}

	void SetMainOfferTexts(string title ,string desc, IAPReward reward = null)
	{
		OfferTitleText.text = title;

		OfferResourceItem r = m_OfferMainGameObject.GetComponent<OfferResourceItem>();
		r.SetResourceText (desc,reward);
	}

	GameObject InstantiateAndSetParent(GameObject prefab, Transform t)
	{
		GameObject go = instantiator.Instantiate(prefab);
		// Passing false keeps the prefab's local layout relative to the slot rather than its world
		// position.
		go.transform.SetParent (t, false);
		return go;
	}

	void CleanUpPreviousOffer()
	{
		if (m_OfferMainGameObject != null)
			RXExt.DestroyAndNotify (m_OfferMainGameObject);
		foreach (GameObject extraObject in m_offerExtraGameObject.Values) 
		{
			RXExt.DestroyAndNotify (extraObject);
		}
		// Clearing the dictionary stops later cleanups from destroying the same entries again.
		m_offerExtraGameObject.Clear ();
	}

	public void Buy()
	{
		IAPItem item;
		// Does nothing unless offers are on and the current bundle ID names a known IAP item.
		if ( game.OfferOn.Value && IAPService.Items.TryGetValue(game.Player.CurrentOfferBundleID.Value, out item) )
		{
			IAPs.BuyIAP (item, "offer");
		}
	}

	private void CurrentOfferBought()
	{
		game.UI.CloseOfferMenu ("offerBought");
		CleanUpPreviousOffer ();
		// Zeroing the timer also updates the countdown text through the subscription in Start.
		game.Player.OfferTimer.Value = 0f;
	}
}

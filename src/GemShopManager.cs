using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// Sells the gem items for gems: golden farm objects, the gem bonus and shoeboxes.
/// </summary>
public class GemShopManager
{
	[Inject] private GameService game;
	[Inject] private LocalizationService loc;
	[Inject(Id = "Root")] private GameObject root;

	/// <summary>
	/// The farm objects that a gem item can turn golden; GoldenItemManager keys them by name.
	/// </summary>
	public enum ObType {
		None,
		Doghouse,
		Tractor,
		Outhouse,
		Bird,
		Boat,
		Sickle
	}

	private const string GemBonusIncome = "GemBonus";

	public Dictionary<string, GemItem> Items;

	[Inject]
	private void Init ()
	{
		Items = GemItem.parse ();

		// The gem bonus is a percentage of the gems of every store purchase; 150 adds half of
		// them again. The default multiplier 1 means no bonus.
		game.Income
			.Where (income => income.c == GameService.CurrencyType.gem
				&& income.incomeType == GameService.IncomeType.IAP.ToString ()
				&& game.Player.gemBonusMultiplier.Value > 100)
			.Subscribe (income => game.GainFunds (
				income.funds * ((game.Player.gemBonusMultiplier.Value - 100) / 100.0),
				GameService.CurrencyType.gem, GemBonusIncome, income.incomeDetail))
			.AddTo (root);
	}

	/// <summary>
	/// A dangerous item first opens the confirmation popup, whose confirm buys it.
	/// </summary>
	public void BuyGemItem (string productID)
	{
		GemItem itm;
		if (!Items.TryGetValue (productID, out itm)) {
			this.debug ("No gem item " + productID);
			return;
		}
		if (itm.Dangerous) {
			game.UI.DangerousSeedsPopup.GetComponentInChildren<DangerousSeedsPopupMgr> (true).setGemItemToBePurchased (itm);
			game.UI.OpenDangerousSeedsPopup ();
			return;
		}
		BuyGemItem (itm, false);
	}

	/// <summary>
	/// confirmed tells that the player accepted the warning of a dangerous item. A golden object
	/// already owned is not sold again.
	/// </summary>
	public void BuyGemItem (GemItem itm, bool confirmed)
	{
		string golden = itm.worldObject.ToString ();
		if (itm.worldObject != ObType.None && game.Player.UnlockedGoldenItemIDs.Contains (golden)) {
			this.debug ("Golden " + golden + " is already owned.");
			return;
		}
		if (itm.Dangerous && !confirmed) {
			this.debug ("Gem item " + itm.ProductID + " needs confirmation.");
			return;
		}
		if (!game.SpendFunds (itm.Price, GameService.CurrencyType.gem, IncomeType.GemShopPurchase.ToString (), itm.ProductID)) {
			game.UI.OpenNotEnoughGemsPopUp ();
			return;
		}

		if (itm.worldObject != ObType.None) {
			game.Player.UnlockedGoldenItemIDs.Add (golden);
		}
		switch (itm.Reward.RewardType) {
		case IAPRewardType.multiplyGems:
			game.Player.gemBonusMultiplier.Value = (int)itm.Reward.RewardAmount;
			break;
		case IAPRewardType.addToShoeboxes:
			// The shoebox manager grants the boxes and thanks the player itself.
			GameObject.Find ("GachaBoxManager").GetComponent<GachaBoxManager> ().NewPurchaseWithGems (itm.ProductID);
			return;
		}
		game.UI.MakeNotificationBannerObject (loc.Text (itm.ThankYou));
	}
}

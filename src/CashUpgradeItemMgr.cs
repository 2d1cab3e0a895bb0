using System;
using System.Linq;
using Big;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;

/// <summary>
/// One upgrade of the improvement office (the CashUpgradeItem prefab, also the quick upgrade
/// item). It is buyable while not owned and its currency covers the price; Buy pays coins for a
/// cash upgrade, and a seed upgrade first asks in the dangerous seeds popup.
/// </summary>
public class CashUpgradeItemMgr : MonoBehaviour {

	[Inject]
	private GameService game;

	[Inject]
	private BoosterTexts boosterTexts;

	public Text TitleText;
	public Text PriceText;
	public Button BuyButton;

	public UpgradeItem Item { get; private set; }

	public ReactiveProperty<bool> ItemBuyable { get; private set; }

	private bool m_seedItem;
	private IDisposable m_buyable;

	public void Setup(UpgradeItem item) {
		Item = item;
		m_seedItem = game.SeedUpgrades.levels.Contains(item);
		ReactiveProperty<BigDouble> funds = m_seedItem ? game.Player.PrestigePoints : game.Player.Money;
		ReactiveCollection<UpgradeItem> owned = m_seedItem ? game.Player.SeedUpgradeItems : game.Player.CashUpgradeItems;

		TitleText.text = boosterTexts.getTitle(item);
		PriceText.text = item.price.ToString(2);

		if (ItemBuyable == null) {
			ItemBuyable = new ReactiveProperty<bool>(false);
			ItemBuyable.SubscribeToInteractable(BuyButton).AddTo(this);
		}
		if (m_buyable != null) {
			m_buyable.Dispose();
		}
		m_buyable = funds
			.CombineLatest(owned.ObserveCountChanged(true), (f, _) => f >= item.price && !owned.Any(i => i.id == item.id))
			.Subscribe(buyable => ItemBuyable.Value = buyable)
			.AddTo(this);
	}

	public void Buy() {
		if (!ItemBuyable.Value) {
			return;
		}
		if (m_seedItem) {
			game.UI.DangerousSeedsPopup.GetComponentInChildren<DangerousSeedsPopupMgr>(true).setItemToBePurchased(Item);
			game.UI.OpenDangerousSeedsPopup();
		} else {
			game.BuyCashUpgrade(Item, plotManager());
		}
	}

	private PlotManager plotManager() {
		GameObject plot;
		return game.Plots.TryGetValue(Item.PlotName(), out plot) ? plot.GetComponent<PlotManager>() : null;
	}
}

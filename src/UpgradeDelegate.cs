using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

/// <summary>
/// One list of the improvement office (cash or seed upgrades): shows the first UpgradesShown of
/// AllUpgrades not yet in UpgradeItems (the player's owned ones) in the container, keeps the quick
/// upgrade item on the cheapest of them, and tells through UpgradeMgrs which item managers are
/// shown.
/// </summary>
public class UpgradeDelegate {

	public GameInstantiator instantiator;
	public GameObject root;
	public GameObject CashUpgradeItem;
	public GameObject UpgradeContainer;
	public GameObject QuickUpgradeItem;
	public int UpgradesShown;
	public ReactiveCollection<UpgradeItem> UpgradeItems;
	public ReactiveCollection<UpgradeItem> AllUpgrades;

	public ReactiveProperty<bool> UpgradeMgrsChange = new ReactiveProperty<bool>(true);
	public IObservable<List<CashUpgradeItemMgr>> UpgradeMgrs;

	public void Initialize() {
		UpgradeMgrs = UpgradeMgrsChange.Select(_ => shownMgrs());

		AllUpgrades.ObserveAdd().Select(_ => 0)
			.Merge(UpgradeItems.ObserveAdd().Select(_ => 0))
			.Subscribe(_ => refresh())
			.AddTo(root);

		refresh();
	}

	public void CheckQuickUpgradeItem() {
		UpgradeItem cheapest = notOwned().FirstOrDefault();
		QuickUpgradeItem.SetActive(cheapest != null);
		CashUpgradeItemMgr mgr = QuickUpgradeItem.GetComponent<CashUpgradeItemMgr>();
		if (cheapest != null) {
			mgr.Setup(cheapest);
		}
	}

	private IEnumerable<UpgradeItem> notOwned() {
		return AllUpgrades.Where(item => !UpgradeItems.Any(owned => owned.id == item.id));
	}

	/// <summary>
	/// The shown items are made anew. The old ones leave the container at once, so its child count
	/// is right before they are destroyed at the frame's end.
	/// </summary>
	private void refresh() {
		Transform container = UpgradeContainer.transform;
		for (int i = container.childCount - 1; i >= 0; i--) {
			GameObject old = container.GetChild(i).gameObject;
			old.transform.SetParent(null);
			UnityEngine.Object.Destroy(old);
		}
		foreach (UpgradeItem item in notOwned().Take(UpgradesShown).ToList()) {
			GameObject go = instantiator.Instantiate(CashUpgradeItem);
			go.transform.SetParent(container, false);
			go.GetComponent<CashUpgradeItemMgr>().Setup(item);
		}
		CheckQuickUpgradeItem();
		Observable.NextFrame()
			.Subscribe(_ => UpgradeMgrsChange.SetValueAndForceNotify(true))
			.AddTo(root);
	}

	private List<CashUpgradeItemMgr> shownMgrs() {
		Transform container = UpgradeContainer.transform;
		var mgrs = new List<CashUpgradeItemMgr>();
		for (int i = 0; i < container.childCount; i++) {
			mgrs.Add(container.GetChild(i).GetComponent<CashUpgradeItemMgr>());
		}
		return mgrs;
	}
}

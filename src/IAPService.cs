using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// The store: the items read from the "iaps" data, purchases through UnityIAPs and their outcomes.
/// Store callbacks arrive through UnityIAPs, which fills the reactive properties below.
/// </summary>
public class IAPService
{
	[Inject] private GameService game;
	[Inject(Id = "Root")] private GameObject root;

	/// <summary>
	/// Keyed by product id. Read once per run, like the store, which initializes once; a later
	/// scene's service takes over the callbacks through UnityIAPs.ReportTo.
	/// </summary>
	public static Dictionary<string, IAPItem> Items;
	private static UnityIAPs store;

	public ReactiveProperty<bool> ProductDataFetched = new ReactiveProperty<bool> (false);
	public ReactiveProperty<bool> PurchaseInProgress = new ReactiveProperty<bool> (false);
	public IAPItem CurrentlyActiveIAP;

	public ReactiveProperty<IAPStarted> IAPStarted = Observable.Never<IAPStarted> ().ToReactiveProperty ();
	public ReactiveProperty<IAPTransactionState> IAPCompleted = Observable.Never<IAPTransactionState> ().ToReactiveProperty ();
	public ReactiveProperty<IAPTransactionState> IAPValidated = Observable.Never<IAPTransactionState> ().ToReactiveProperty ();
	public ReactiveProperty<IAPNotCompleted> IAPNotCompleted = Observable.Never<IAPNotCompleted> ().ToReactiveProperty ();

	[Inject]
	private void Init ()
	{
		if (Items == null) {
			Items = parseItems ();
		}
		if (store == null) {
			store = new UnityIAPs (this, Items);
		} else {
			store.ReportTo (this);
			ProductDataFetched.Value = store.DataFetched;
		}

		// Every completed purchase of a configured product is rewarded; the receipt check only
		// decides IAPValidated, which the revenue tracking follows.
		IAPCompleted
			.Subscribe (completed => game.IAPBought (completed.Item))
			.AddTo (root);
	}

	/// <summary>
	/// Columns: product id, IAPType, name (localization key and image name), reward, extra rewards
	/// separated by commas. Rewards are "&lt;type&gt;X&lt;amount&gt;".
	/// </summary>
	private static Dictionary<string, IAPItem> parseItems ()
	{
		return TSVParser.parser.parseResource ("iaps").Skip (1)
			.Select (parts => new IAPItem (
				parts [0],
				TSVExtracting.asCustom<IAPType> (parts, 1, IAPItem.toIAPType, TSVExtracting.toError<IAPType> (parts)),
				parts [2],
				IAPReward.parseIAPReward (parts [3]),
				TSVExtracting.asCustom (parts, 4, s => s.Split (',').Select (r => IAPReward.parseIAPReward (r.Trim ())).ToList (), () => new List<IAPReward> ())))
			.ToDictionary (item => item.ProductID);
	}

	/// <summary>
	/// One purchase at a time. The outcome comes later from the store: IAPCompleted, or
	/// IAPNotCompleted for this item.
	/// </summary>
	public void BuyIAP (IAPItem itm, string placement)
	{
		if (PurchaseInProgress.Value) {
			this.debug ("Purchase of " + CurrentlyActiveIAP.ProductID + " in progress, not buying " + itm.ProductID);
			return;
		}
		CurrentlyActiveIAP = itm;
		IAPStarted.Value = new IAPStarted (itm, placement);

		if (store.StoreController == null) {
			IAPNotCompleted.Value = new IAPNotCompleted (itm, "Failed", "StoreNotInitialized");
			return;
		}
		PurchaseInProgress.SetValueAndForceNotify (true);
		store.StoreController.InitiatePurchase (itm.ProductID);
	}
}

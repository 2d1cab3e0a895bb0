/*
 * Runs the cash and seed upgrade shop and keeps it in step with game state. Start builds two
 * UpgradeDelegate instances and wires reactive streams. Added owned items raise banners, and plot
 * unlocks merge new upgrades into each delegate's price-ordered list. The buyable counts of both
 * delegates drive a badge that hides once the office panel closes. Start looks up the UIManager on
 * a GameObject named "HUD", so that object must exist when Start runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Zenject;
using System;
using UniRx;
using UniRx.Triggers;
using System.Linq;

public class ImprovementManager : MonoBehaviour {
    
    [Inject]
    protected readonly GameInstantiator instantiator;
    [Inject]
    private GameService game;
    [Inject]
    private BoosterTexts boosterTexts;
    [Inject]
    private PlayerData player;
    [Inject]
    private AchievementService achis;

    public int SeedUpgradesShown = 20;
    public GameObject SeedUpgradeContainer;

    public int CashUpgradesShown = 20;
    public GameObject CashUpgradeItem;
    public GameObject CashUpgradeContainer;

    public GameObject QuickCashUpgradeItem;
    public GameObject QuickSeedUpgradeItem;

    public GameObject AvailableUpgradesNotification;
    public GameObject ImprovementOffice;

    public GameObject GoogleAchievementsButton;


    UpgradeDelegate CashDelegate;
    UpgradeDelegate SeedDelegate;

    private UIManager m_UI;

	void Start () {
        this.m_UI = GameObject.Find("HUD").GetComponent<UIManager>();

        // Both delegates share the CashUpgradeItem prefab. They differ in container, quick item,
        // shown count, owned items and the upgrade list of the current farm.
        CashDelegate = new UpgradeDelegate
        {
            instantiator = this.instantiator,
            root = this.gameObject,
            CashUpgradeItem = this.CashUpgradeItem,
            UpgradeContainer = this.CashUpgradeContainer,
            QuickUpgradeItem = this.QuickCashUpgradeItem,
            UpgradesShown = this.CashUpgradesShown,
            UpgradeItems = game.Player.CashUpgradeItems,
            AllUpgrades = new ReactiveCollection<UpgradeItem>(game.CashUpgradesForCurrentFarm())
        };
        SeedDelegate = new UpgradeDelegate
        {
            instantiator = instantiator,
            root = this.gameObject,
            CashUpgradeItem = this.CashUpgradeItem,
            UpgradeContainer = this.SeedUpgradeContainer,
            QuickUpgradeItem = this.QuickSeedUpgradeItem,
            UpgradesShown = this.SeedUpgradesShown,
            UpgradeItems = game.Player.SeedUpgradeItems,
            AllUpgrades = new ReactiveCollection<UpgradeItem>(game.SeedUpgradesForCurrentFarm())
        };

        this.CashDelegate.Initialize();
        this.SeedDelegate.Initialize();

        InitializeUpgradeAvailable();

        // An add to either owned collection shows a banner for the added item's booster.
        this.player.CashUpgradeItems
            .ObserveAdd()
            .Merge(this.player.SeedUpgradeItems.ObserveAdd())
            .Subscribe(ev =>
            {
                this.m_UI.MakeNotificationBannerObject(this.boosterTexts.itemBought(ev.Value.booster));

            }).AddTo(this);

        this.bindGoogleAchievementsButton();

        game.UnlockedPlots
            .ObserveAdd()
            .Subscribe( _ => 
            {
                SetNewUpgradesForCurrentFarm(game.CashUpgradesForCurrentFarm(), CashDelegate);
                SetNewUpgradesForCurrentFarm(game.SeedUpgradesForCurrentFarm(), SeedDelegate);
            }).AddTo(this);
	}

    void SetNewUpgradesForCurrentFarm(List<UpgradeItem> currentItems, UpgradeDelegate del)
    {
        // Except skips upgrades that are already listed and collapses duplicates within the new
        // list.
        var itemsToAdd = currentItems.Except(del.AllUpgrades.ToList()).ToList();
        for (var itemNew = 0; itemNew < itemsToAdd.Count; itemNew++)
        {
            var inserted = false;
            // Each new upgrade goes before the first existing one that costs as much or more, so
            // an ascending list stays ascending. Prices 10, 50, 200 plus 60 give 10, 50, 60, 200,
            // while 500 finds no such neighbour and is appended.
            for (var itemOld = 0; itemOld < del.AllUpgrades.Count; itemOld++)
            {
                if (del.AllUpgrades[itemOld].price >= itemsToAdd[itemNew].price)
                {
                    del.AllUpgrades.Insert(itemOld, itemsToAdd[itemNew]);
                    inserted = true;
                    break;
                }
            }
            if (!inserted)
                del.AllUpgrades.Add(itemsToAdd[itemNew]);
        }
        del.CheckQuickUpgradeItem();
        // When the container holds more children than UpgradesShown, the index childCount - i
        // counts back from the last child, so the surplus is removed from the end.
        if (del.UpgradeContainer.transform.childCount > del.UpgradesShown)
        {
            // We destroy the last added upgrade's gameobject
            for (var i = 1; i <= del.UpgradeContainer.transform.childCount - del.UpgradesShown; i++)
            {
                var go = del.UpgradeContainer.transform.GetChild(del.UpgradeContainer.transform.childCount - i).gameObject;
                RXExt.DestroyAndNotify(go);
            }
        }
        // The change is force-notified one frame later, so subscribers fire even when the value is
        // already true.
        Observable.NextFrame()
            .Subscribe(_ =>
            {
                del.UpgradeMgrsChange.SetValueAndForceNotify(true);
            }).AddTo(this);
    } 

    void bindGoogleAchievementsButton()
    {
        this.GoogleAchievementsButton.GetComponent<Button>()
            .OnClickAsObservable()
            .Subscribe( _ =>
            {
                this.achis.ShowAchievementsUI();
            }).AddTo(this);
    }

    IObservable<int> itemsAvailable(IObservable<List<CashUpgradeItemMgr>> mgrsObs)
    {
        // For each new list of managers, CombineLatest waits until every ItemBuyable has emitted
        // and then counts the true values; true, false, true gives 2. Switch drops the previous
        // list's subscription, and DistinctUntilChanged suppresses repeated counts.
        return mgrsObs.Select(mgrs =>
                mgrs.Select(m => m.ItemBuyable)
                    .CombineLatest()
                    .Select( availables =>
                        availables.Aggregate(0, (a, b) => a + (b ? 1 : 0))
                    )
            )
            .Switch()
            .DistinctUntilChanged();
    }

    IObservable<bool> anyItemAvailable(IObservable<List<CashUpgradeItemMgr>> mgrsObs)
    {
        return itemsAvailable(mgrsObs)
            .Select( i => i > 0);
    }

    public void InitializeUpgradeAvailable()
    {
        ReactiveProperty<int> availableCounts = this.itemsAvailable(this.CashDelegate.UpgradeMgrs)
                .CombineLatest(this.itemsAvailable(this.SeedDelegate.UpgradeMgrs), (a, b) => a + b)
                .ToReactiveProperty();
        // minimumSeen is the count already acknowledged. It is lowered when the count drops below
        // it and set to the current count when ImprovementOffice is disabled, and the badge shows
        // while the count exceeds it. A count of 3 with minimum 0 shows the badge, and closing the
        // office sets the minimum to 3 and hides it. A fourth buyable item shows it again, and
        // dropping to 2 lowers the minimum to 2.
        ReactiveProperty<int> minimumSeen = new ReactiveProperty<int>(0);

        availableCounts.Where( a => a < minimumSeen.Value )
            .Subscribe(m => minimumSeen.Value = m)
            .AddTo(this);

        this.ImprovementOffice.OnDisableAsObservable()
            .Subscribe ( _ => minimumSeen.Value = availableCounts.Value)
            .AddTo(this);

        IObservable< bool> availableNotification = availableCounts.CombineLatest(minimumSeen, (avail, min) => avail > min)
            .DistinctUntilChanged();

        availableNotification.Subscribe( isActive => this.AvailableUpgradesNotification.SetActive(isActive))
            .AddTo(this);
    }
}

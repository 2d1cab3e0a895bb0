/*
 * The HUD binds the player's and game's reactive figures to texts, builds one planting panel per
 * plot, the language buttons and the gem shop items in Start, and turns swipes and taps into
 * reactive properties that other code subscribes to. Menus are opened through OpenMenu, which
 * pushes them onto m_openMenus; closeMenu takes them off and publishes a MenuExit, and
 * updateBackButton prunes the list and shows the back button only while it holds a menu. Banners
 * and planting panels are instantiated from prefabs; banners destroy themselves after
 * BannerSeconds. Start must run before PlotSwiped or FriendFarmerToggleChanged, since both use
 * objects it looks up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Big;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Zenject;

/// <summary>
/// The HUD: the player's figures, the menus opened and closed over the farm (each close reports a
/// MenuExit), banners, the planting panels over the plots, and the taps that the game counts.
/// </summary>
public class UIManager : MonoBehaviour
{
    [Inject] GameService game;
    [Inject] PlayerData player;
    [Inject] LocalizationService loc;
    [Inject] GameInstantiator instantiator;
    [Inject] PlayerGoals goals;
    [Inject] GemShopManager gemShop;

    /// <summary>Seconds a banner stays on screen.</summary>
    public float BannerSeconds = 3f;

    // Figures
    public Text MoneyText;
    public Text SeedsText;
    public Text GemsText;
    public Text LevelText;
    public Text RainTimerText;
    public Text PayDayTimerText;
    public Text TutorialGoalText;
    public GameObject TutorialGoal;

    // Entry points and buttons
    public Button BackButton;
    public GameObject PayDayButton;
    public Toggle FriendFarmerToggle;
    public GameObject MoleEntryPoint;
    public GameObject PlotDiscStateOffice;

    // Menus
    public GameObject ChooseCropMenu;
    public GameObject CloudSyncMenu;
    public GameObject DangerousSeedsPopup;
    public GameObject NotEnoughGemsPopUp;
    public GameObject OfferMenu;
    public GameObject WelcomeBackPopup;
    public GameObject PayDayImminentMenu;
    public GameObject ThanksPopupMenu;
    public GameObject BundleThanksPopupMenu;
    public GameObject MoleMenu;
    public GameObject MoleInboxTab;
    public GameObject MoleSendTab;
    public GameObject XpromoPopup;
    public GameObject LanguageConfirmation;
    public GameObject UpgradeMenu;
    public GameObject ImprovementOffice;
    public GameObject GemShop;
    public GameObject FarmMastery;
    public GameObject SettingsMenu;
    public GameObject PlayerStatsMenu;
    public GameObject SunProfitsPopup;
    public Text SunProfitsText;
    public GameObject DebugMenu;

    // Made by the HUD
    public GameObject NotificationBannerPrefab;
    public GameObject ShoeboxBannerPrefab;
    public Transform BannerParent;
    public GameObject UpgradePanelPrefab;
    public Transform UpgradePanelParent;
    public GameObject LanguageButtonPrefab;
    public Transform LanguageButtonParent;
    public GameObject IAPMenuItemPrefab;
    public GameObject GemMenuItemPrefab;

    /// <summary>Plot names of collect swipes, and of swipes during the harvest event.</summary>
    public ReactiveProperty<string> CollectSwipes = Observable.Never<string>().ToReactiveProperty();
    public ReactiveProperty<string> HarvestSwipes = Observable.Never<string>().ToReactiveProperty();

    /// <summary>Names of the farm's objects that were tapped; null before the first.</summary>
    public ReactiveProperty<string> ObjectClicks = new ReactiveProperty<string>();

    public Subject<MenuExit> MenuExits = new Subject<MenuExit>();

    public ReactiveProperty<bool> ShowMoleEntryPoint = new ReactiveProperty<bool>(false);
    public ReactiveProperty<bool> ShowPlotDiscStateOffice = new ReactiveProperty<bool>(false);

    /// <summary>
    /// Menus in the order they were opened; the last entry is the top one that the back button
    /// closes. Entries for menus hidden by other code are pruned in updateBackButton.
    /// </summary>
    List<GameObject> m_openMenus = new List<GameObject>();
    /// <summary>
    /// Keyed by the plot's farm position, so DestroyUpgradePanelObject can find a panel from the
    /// position alone.
    /// </summary>
    Dictionary<int, GameObject> m_upgradePanels = new Dictionary<int, GameObject>();
    FriendFarmerManager m_ffm;
    HarvestManager m_hm;
    /// <summary>
    /// True only while the upgrade menu is open because of a strong press, so the release closes
    /// only a menu that the press opened.
    /// </summary>
    bool m_upgradeMenuFrom3DTouch;

    void Start()
    {
        // Scene objects are found by name; if either is missing, GetComponent is called on null
        // and Start throws.
        m_ffm = GameObject.Find("Facebook").GetComponent<FriendFarmerManager>();
        m_hm = GameObject.Find("HarvestManager").GetComponent<HarvestManager>();

        // Each figure is re-rendered on every change, and AddTo ends the subscription when this
        // object is destroyed.
        player.Money.Select(m => BigString.ToString(m, 2)).SubscribeToText(MoneyText).AddTo(this);
        player.PrestigePoints.Select(s => BigString.ToString(s, 2)).SubscribeToText(SeedsText).AddTo(this);
        player.Gems.Select(g => BigString.ToString(g)).SubscribeToText(GemsText).AddTo(this);
        game.PlayerXp.PlayerLevel.Select(l => l.ToString()).SubscribeToText(LevelText).AddTo(this);
        // Both timers go through formatSeconds, so a negative timer shows as "0s".
        player.RainTimer.Select(t => formatSeconds(t)).SubscribeToText(RainTimerText).AddTo(this);
        player.PayDayTimer.Select(t => formatSeconds(t)).SubscribeToText(PayDayTimerText).AddTo(this);

        goals.CurrentGoal.Select(g => g != null).SubscribeToActive(TutorialGoal).AddTo(this);
        // The text is only updated while a goal exists, so the hidden goal object keeps the last
        // description.
        goals.CurrentGoal.Where(g => g != null).Select(g => g.description).SubscribeToText(TutorialGoalText).AddTo(this);
        // The mail box and its gift count appear once the tutorial is done.
        goals.CurrentGoal.Select(g => g == null).Subscribe(show => ShowMoleEntryPoint.Value = show).AddTo(this);
        ShowMoleEntryPoint.SubscribeToActive(MoleEntryPoint).AddTo(this);
        ShowPlotDiscStateOffice.SubscribeToActive(PlotDiscStateOffice).AddTo(this);

        // Set once from the current toggle and timer; afterwards only FriendFarmerToggleChanged
        // updates it, so a timer change alone does not show or hide the button.
        PayDayButton.SetActive(FriendFarmerToggle.isOn && player.PayDayTimer.Value >= 0);

        game.SelectCropForPlot.Subscribe(_ => OpenChooseCropMenu()).AddTo(this);

        // When the sun goes down, its profits wait in a popup to be claimed.
        game.SunEventOn.Skip(1).Where(on => !on && game.SunEventProfit > 0L).Subscribe(_ => {
            // Reached only on a change to off after the value current at subscription (Skip(1)),
            // and only with profit above zero; ClaimSunProfits zeroes it so the popup does not
            // reopen without new profit.
            SunProfitsText.text = BigString.ToString(game.SunEventProfit, 2);
            OpenMenu(SunProfitsPopup);
        }).AddTo(this);

        // One panel per plot manager present at start; later plots need MakeUpgradePanelObject
        // called for them.
        foreach (PlotManager pm in game.PlotManagers()) {
            MakeUpgradePanelObject(pm.Data.Name, pm);
        }

        for (int i = 0; i < loc.SupportedLanguages.Count; i++) {
            GameObject button = instantiator.Instantiate(LanguageButtonPrefab);
            button.name = "Language" + loc.SupportedLanguages[i];
            button.transform.SetParent(LanguageButtonParent, false);
            // The index i is passed on, so each button's position in the list matches its position
            // in SupportedLanguages.
            button.GetComponent<UILanguageButton>().Setup(i, loc, game);
        }

        // The gem shop lists the store's gem packs, then the gem items, each set up before its Start.
        foreach (IAPItem itm in IAPService.Items.Values.Where(i => i.Reward.RewardType == IAPRewardType.addToGems)) {
            GameObject item = instantiator.Instantiate(IAPMenuItemPrefab);
            item.name = itm.Name;
            // The gem shop must have children named IAPItems and GemItems; Find is repeated for
            // every item.
            item.transform.SetParent(GemShop.transform.Find("IAPItems"), false);
            item.GetComponent<IAPMenuItem>().SetupIAP(itm);
        }
        foreach (GemItem itm in gemShop.Items.Values) {
            GameObject item = instantiator.Instantiate(GemMenuItemPrefab);
            item.name = itm.ProductID;
            item.transform.SetParent(GemShop.transform.Find("GemItems"), false);
            item.GetComponent<GemMenuItem>().SetupGemItem(itm);
        }

        BackButton.onClick.AddListener(OnBackButton);
        updateBackButton();
    }

    /// <summary>
    /// Hours are total hours: 3725 gives "1h2m5s", 65 gives "1m5s", anything below 1 "0s".
    /// </summary>
    public string formatSeconds(float seconds)
    {
        // Negative inputs clamp to zero. Minutes still show when hours do, e.g. 3605 gives
        // "1h0m5s"; hours have no cap at 24, so 90000 gives "25h0m0s"; fractions are dropped, so
        // 59.9 gives "59s".
        var timeSpan = TimeSpan.FromSeconds(Mathf.Max(0f, seconds));
        var hs = (int)timeSpan.TotalHours;
        var hours = hs > 0 ? String.Format("{0}h", hs) : String.Empty;
        var minutes = hs > 0 || timeSpan.Minutes > 0 ? String.Format("{0}m", timeSpan.Minutes) : String.Empty;
        return hours + minutes + timeSpan.Seconds + "s";
    }

    /// <summary>
    /// Where a farm point appears on the HUD's canvas.
    /// </summary>
    public Vector3 OverPlot(Vector3 worldPosition)
    {
        // The point goes to the main camera's viewport (0 to 1 on each axis), then from that
        // viewport to a world point of the UI camera; z is set to 0 to keep it on the canvas
        // plane.
        Vector3 onHud = game.UICamera.ViewportToWorldPoint(Camera.main.WorldToViewportPoint(worldPosition));
        return new Vector3(onHud.x, onHud.y, 0f);
    }

    #region Taps

    /// <summary>
    /// A swipe over a plot: a harvest swipe while the harvest event is on, a collect swipe else.
    /// </summary>
    public void PlotSwiped(string plotName)
    {
        if (m_hm.HarvestEventOnGoing.Value) {
            // Forced notify, so two swipes in a row over the same plot both emit.
            HarvestSwipes.SetValueAndForceNotify(plotName);
        } else {
            CollectSwipes.SetValueAndForceNotify(plotName);
        }
    }

    public void ObjectClicked(string objectName)
    {
        ObjectClicks.SetValueAndForceNotify(objectName);
    }

    public void FriendFarmerToggleChanged(bool isOn)
    {
        FriendFarmerToggle.isOn = isOn;
        // Besides the toggle, this shows or hides the friend farmer panels and recomputes whether
        // the pay day button shows.
        m_ffm.ShowPanels(isOn);
        PayDayButton.SetActive(isOn && player.PayDayTimer.Value >= 0);
    }

    #endregion

    #region Menus

    /// <summary>
    /// Shows a menu over the others; the back button closes the last one opened.
    /// </summary>
    public void OpenMenu(GameObject menu)
    {
        // Removing first moves a menu that is already open to the top instead of listing it twice.
        m_openMenus.Remove(menu);
        m_openMenus.Add(menu);
        menu.SetActive(true);
        updateBackButton();
    }

    void closeMenu(GameObject menu, string exitReason)
    {
        // A menu counts as open if it is active or still listed; closing a menu that was neither
        // publishes no MenuExit.
        bool wasOpen = menu.activeSelf || m_openMenus.Contains(menu);
        m_openMenus.Remove(menu);
        menu.SetActive(false);
        updateBackButton();
        if (wasOpen) {
            // Published after the list and back button are updated, so subscribers see the state
            // after the close.
            MenuExits.OnNext(new MenuExit(menu.name, exitReason));
        }
    }

    void updateBackButton()
    {
        // Drops destroyed menus and menus hidden elsewhere, so the back button never targets a
        // menu that is not showing.
        m_openMenus.RemoveAll(m => m == null || !m.activeSelf);
        BackButton.gameObject.SetActive(m_openMenus.Count > 0);
    }

    public void OnBackButton()
    {
        if (m_openMenus.Count > 0) {
            closeMenu(m_openMenus[m_openMenus.Count - 1], "BackButton");
        }
    }

    public void OpenChooseCropMenu() { OpenMenu(ChooseCropMenu); }
    public void CloseChooseCropMenu(string exitReason = "CropChosen") { closeMenu(ChooseCropMenu, exitReason); }

    public void OpenCloudSyncMenu() { OpenMenu(CloudSyncMenu); }
    public void CloseCloudSyncMenu(string exitReason) { closeMenu(CloudSyncMenu, exitReason); }

    public void OpenDangerousSeedsPopup() { OpenMenu(DangerousSeedsPopup); }
    public void CloseDangerousSeedsPopup(string exitReason) { closeMenu(DangerousSeedsPopup, exitReason); }

    public void OpenNotEnoughGemsPopUp() { OpenMenu(NotEnoughGemsPopUp); }
    public void CloseNotEnoughGemsPopUp(string exitReason) { closeMenu(NotEnoughGemsPopUp, exitReason); }

    public void OpenOfferMenu() { OpenMenu(OfferMenu); }
    public void CloseOfferMenu(string exitReason) { closeMenu(OfferMenu, exitReason); }

    public void OpenWelcomeBackPopUp() { OpenMenu(WelcomeBackPopup); }
    public void CloseWelcomeBackPopup(string exitReason) { closeMenu(WelcomeBackPopup, exitReason); }

    public void OpenPayDayImminentMenuFromStartUp() { OpenMenu(PayDayImminentMenu); }

    public void OpenThanksPopupMenu() { OpenMenu(ThanksPopupMenu); }

    public void OpenBundleThanksPopupMenu() { OpenMenu(BundleThanksPopupMenu); }

    public void OpenMoleMenu()
    {
        // The inbox tab is the default; OpenMoleSendTab opens the same menu on the send tab.
        MoleInboxTab.SetActive(true);
        MoleSendTab.SetActive(false);
        OpenMenu(MoleMenu);
    }

    public void OpenMoleSendTab()
    {
        MoleInboxTab.SetActive(false);
        MoleSendTab.SetActive(true);
        OpenMenu(MoleMenu);
    }

    public void CloseMoleMenu(string exitReason) { closeMenu(MoleMenu, exitReason); }

    /// <summary>
    /// Shows the popup with the content of the given app: the child named by its code.
    /// </summary>
    public void OpenXpromoPopup(string app)
    {
        foreach (Transform content in XpromoPopup.transform) {
            // Only the child whose name equals app is shown; an unknown code leaves every child
            // hidden.
            content.gameObject.SetActive(content.name == app);
        }
        OpenMenu(XpromoPopup);
    }

    public void ToggleLanguageConfirmation(bool show)
    {
        if (show) {
            OpenMenu(LanguageConfirmation);
        } else {
            closeMenu(LanguageConfirmation, "LanguageNotConfirmed");
        }
    }

    public void OpenUpgradeMenu() { OpenMenu(UpgradeMenu); }
    public void CloseUpgradeMenu(string exitReason) { closeMenu(UpgradeMenu, exitReason); }

    /// <summary>
    /// A strong press shows the planting panels; unless they were open already, lifting every
    /// touch hides them again.
    /// </summary>
    public void ShowUpgradeMenuFrom3DTouch()
    {
        // If the menu is already open, the flag stays false and ForceHideUpgradeMenu leaves it
        // open.
        if (!UpgradeMenu.activeSelf) {
            m_upgradeMenuFrom3DTouch = true;
            OpenUpgradeMenu();
        }
    }

    public void ForceHideUpgradeMenu()
    {
        if (m_upgradeMenuFrom3DTouch) {
            m_upgradeMenuFrom3DTouch = false;
            CloseUpgradeMenu("3DTouchReleased");
        }
    }

    public void OpenImprovementOffice() { OpenMenu(ImprovementOffice); }
    public void CloseImprovementOffice(string exitReason) { closeMenu(ImprovementOffice, exitReason); }

    public void OpenGemShop() { OpenMenu(GemShop); }

    public void OpenFarmMastery() { OpenMenu(FarmMastery); }

    public void OpenSettingsMenu() { OpenMenu(SettingsMenu); }

    public void OpenPlayerStatsMenu() { OpenMenu(PlayerStatsMenu); }

    public void OpenDebugMenu() { OpenMenu(DebugMenu); }
    public void CloseDebugMenu(string exitReason) { closeMenu(DebugMenu, exitReason); }

    /// <summary>
    /// Pays out what the sun earned and closes its popup.
    /// </summary>
    public void ClaimSunProfits()
    {
        // The profit is zeroed after the payout so a later sunset without new profit does not
        // reopen the popup.
        game.ClaimSunEventFunds();
        game.SunEventProfit = 0L;
        closeMenu(SunProfitsPopup, "SunProfitsClaimed");
    }

    #endregion

    #region Banners

    public void MakeNotificationBannerObject(string text)
    {
        makeBanner(NotificationBannerPrefab, text);
    }

    public void MakeShoeboxNotificationBannerObject(string text)
    {
        makeBanner(ShoeboxBannerPrefab, text);
    }

    void makeBanner(GameObject prefab, string text)
    {
        this.debug("Banner: " + text);
        GameObject banner = instantiator.Instantiate(prefab);
        banner.transform.SetParent(BannerParent, false);
        banner.GetComponent<NotificationItemPlant>().SetupNotification(text);
        // Tied to the banner, so the timer is dropped if the banner is destroyed before it fires.
        Observable.Timer(TimeSpan.FromSeconds(BannerSeconds))
            .Subscribe(_ => Destroy(banner))
            .AddTo(banner);
    }

    #endregion

    #region Planting panels

    /// <summary>
    /// The planting panel of a plot, over the plot, named by its farm position.
    /// </summary>
    public void MakeUpgradePanelObject(string plotName, PlotManager pm)
    {
        int position = pm.Data.FarmPosition;
        GameObject panel = instantiator.Instantiate(UpgradePanelPrefab);
        panel.name = "UpgradePanel" + position;
        panel.transform.SetParent(UpgradePanelParent, false);
        // The position is computed once at creation and does not follow later camera moves.
        panel.transform.position = OverPlot(pm.transform.position);
        panel.GetComponent<UpgradeManager>().SetupPanel(pm);
        // A second panel for the same position replaces the entry in the dictionary.
        m_upgradePanels[position] = panel;
    }

    public void DestroyUpgradePanelObject(int farmPosition)
    {
        GameObject panel;
        if (m_upgradePanels.TryGetValue(farmPosition, out panel)) {
            m_upgradePanels.Remove(farmPosition);
            // Removed from the dictionary first; DestroyAndNotify hides the panel at once and
            // destroys it at the end of the frame.
            panel.DestroyAndNotify();
        }
    }

    #endregion
}

/*
 * Drives menus, buttons, touch input and scene loading through scripted Run commands, then checks
 * the player data, the visible objects and the Screen text. Most tests reach game features through
 * the debug menu via the Menu helper, which opens it and taps named DebugMenuManager methods. Test
 * hooks stand in for outside services: XPromoPlugin records cross-promotion actions and lists
 * installed apps, and Social counts how often the achievements screen opens. A few tests at the
 * end call parsing and helper methods directly, with no Start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Big;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UiTests : GameTest
{
	const string Debug = "menus/debugMenu";

	/// <summary>
	/// Opens the debug menu once, then taps each named method in order. For example, "UnlockAll"
	/// becomes "tap menus/debugMenu DebugMenuManager.UnlockAll".
	/// </summary>
	void Menu(params string[] taps)
	{
		Run("tap HUD UIManager.OpenDebugMenu");
		Run(taps.Select(t => "tap " + Debug + " DebugMenuManager." + t).ToArray());
	}

	[Fact]
	public void DebugMenuChangesTheFigures()
	{
		Start();
		Menu("debugAddGems", "debugAddSeeds", "debugAddSeeds", "debugAddBoxes", "UnlockAll", "LevelPlots", "toggleSkipGachaSequence", "toggleAlwaysGiveUnique", "toggleFPS");
		Assert.Equal(150, Player.Gems.Value.ToInt());
		Assert.Equal(30, Player.PrestigePoints.Value.ToInt());
		Assert.Equal(50, Player.UnopenedNormalGachaBoxes.Value);
		Assert.False(Player.FarmState["Carrots"].Locked.Value);
		Assert.Equal(CardLevel.Silver, Player.CardDatas.First(c => c.IngredientName == "Carrots").CardLevels.Value);
		Assert.True(Game.settings.SkipGachaBoxSequence && Find<DebugMenuManager>().SkipGachaSequenceToggle.isOn);
		Assert.True(Game.settings.GachaAlwaysFits && Find<DebugMenuManager>().AlwaysGiveUniqueToggle.isOn);
		Assert.False(Find<FPSGraphC>().enabled);

		// With a farmer on Carrots, crop builds up on its own, so each time skip below must raise
		// AccumulatedCrop further than the one before.
		Player.FarmState["Carrots"].Farmer.Value = true;
		Player.Money.Value = 2;
		Menu("debugAddMoney");
		Assert.Equal(1782, Player.Money.Value.ToInt());
		var crop = Player.FarmState["Carrots"].AccumulatedCrop.Value;
		Menu("debugAdd30s");
		var after30s = Player.FarmState["Carrots"].AccumulatedCrop.Value;
		Menu("debugAdd2h");
		var after2h = Player.FarmState["Carrots"].AccumulatedCrop.Value;
		Menu("debugAdd1w");
		Assert.True(crop < after30s && after30s < after2h && after2h < Player.FarmState["Carrots"].AccumulatedCrop.Value);

		Menu("DBGAddFriendFarmer");
		Assert.Equal("Ärde 1235", Player.FriendFarmers["1235"].Name);
		Assert.Contains("1235", Player.FarmState["Carrots"].FriendFarmers);
		Player.UnlockedAchievementIDs.Add("a1");
		// ResetAchis must empty the unlocked achievement list. DBGLogout is tapped in the same
		// menu session.
		Menu("ResetAchis", "DBGLogout");
		Assert.Empty(Player.UnlockedAchievementIDs);
	}

	[Fact]
	public void DebugMenuLoadsSavesAndResetsThePlayer()
	{
		Start();
		Player.Gems.Value = 5;
		// ManualLoad puts the current save JSON, at save version 2, into ManualSaveText, which is
		// how the gem count appears on Screen.
		Menu("ManualLoad");
		Assert.Contains("menus/debugMenu/ManualSaveText: {\"SaveFileVersion\":2,", Screen);
		Assert.Contains("\"Gems\":\"5e0\"", Screen);

		var field = Find<DebugMenuManager>().ManualSaveText;
		// Editing the text field and tapping ManualSave loads the edited JSON as the player. After
		// a second, both the data and the HUD show 66 gems.
		field.text = field.text.Replace("\"Gems\":\"5e0\"", "\"Gems\":\"66e0\"");
		Menu("ManualSave");
		Run("wait 1");
		Assert.Equal(66, Player.Gems.Value.ToInt());
		Assert.Equal("66", TextAt("HUD/GemsText"));

		// ResetSave replaces the player with a new one: 0 gems and session 1.
		Menu("ResetSave");
		Run("wait 1");
		Assert.Equal(0, Player.Gems.Value.ToInt());
		Assert.Equal(1, Player.SessionNumber.Value);
	}

	[Fact]
	public void CrossPromotionOpensThePopupTheStoreAndRotatesApps()
	{
		var acts = new List<string>();
		// The subscription records every cross-promotion action as "action app". Disposing it at
		// the end of the using block stops the recording before the list is compared.
		using (XPromoPlugin.XPromoActions.Subscribe(a => acts.Add(a.Action + " " + a.App)))
		{
			Start();
			var ui = Find<UIManager>();
			Run("tap HUD/XPromoManager XPromoManager.DoCrossPromo");
			Assert.True(ui.XpromoPopup.activeSelf);
			Run("tap HUD/XPromoManager XPromoManager.GotoStoreForXPromoGame", "tap HUD/XPromoManager XPromoManager.GotoFBPage");
			Assert.True(Host.Find("HUD/XPromoManager/BA").activeSelf);
			// Tapping the manager's BA button moves BA into the popup and shows CA in its place in
			// the manager. After 30 seconds the manager shows SA.
			Run("tap HUD/XPromoManager/BA XPromoButton.OnButton");
			Assert.True(Host.Find("HUD/XpromoPopup/BA").activeSelf);
			Assert.False(Host.Find("HUD/XPromoManager/BA").activeSelf);
			Assert.True(Host.Find("HUD/XPromoManager/CA").activeSelf);
			Run("tap HUD/XpromoPopup/BA/StoreButton XPromoStoreButton.OnButton", "wait 30");
			Assert.True(Host.Find("HUD/XPromoManager/SA").activeSelf);

			XPromoPlugin.InstalledApps.Add("BUILDAWAY");
			// Marking BUILDAWAY as installed makes DoCrossPromo open the app instead of the store.
			// The finally block clears the list so no other test sees the app as installed.
			try { Run("tap HUD/XPromoManager XPromoManager.DoCrossPromo"); }
			finally { XPromoPlugin.InstalledApps.Clear(); }
		}
		Assert.Equal(new[] { "OpenStore BUILDAWAY", "OpenURL https://www.facebook.com/farmawaygame/", "OpenStore BA", "OpenApp BUILDAWAY" }, acts);
	}

	[Fact]
	public void PlayerStatsFollowATapAndGifts()
	{
		Start();
		Run("tap HUD UIManager.OpenPlayerStatsMenu", "wait 0.2");
		Assert.Equal("0", TextAt("HUD/PlayerStatsMenu/lifetimeTaps"));
		Assert.Equal("Seedling", TextAt("HUD/PlayerStatsMenu/playerTitle"));
		Run("tap HUD UIManager.PlotSwiped Carrots", "wait 0.2");
		Assert.Equal("1", TextAt("HUD/PlayerStatsMenu/lifetimeTaps"));

		// Logging in and opening all gifts gives two opened gifts. The open stats menu then shows
		// 2.
		Run("tap Facebook FacebookManager.LoginFromFarmersDialog", "wait 2", "tap HUD/GiftingManager GiftingManager.OpenAllGifts", "wait 3");
		Assert.Equal(2, Player.LifeTimeGiftsOpened);
		Assert.Equal("2", TextAt("HUD/PlayerStatsMenu/giftsOpened"));
	}

	[Fact]
	public void AStrongPressOpensTheUpgradeMenuAndLiftingEveryTouchClosesIt()
	{
		Start();
		var menu = Find<UIManager>().UpgradeMenu;
		// The menu is closed first so the light press starts from a known state. The first touch
		// argument is the press strength: 0.5 stays light, 0.8 opens the menu.
		Run("tap HUD UIManager.CloseUpgradeMenu", "touch 0.5 1");
		try
		{
			Assert.False(menu.activeSelf);   // a light press
			Run("touch 0.8 1");
			Assert.True(menu.activeSelf);
			Run("touch 0.5 1");
			Assert.True(menu.activeSelf);    // the touch is still down
			Run("untouch");
			Assert.False(menu.activeSelf);
		}
		finally { Run("untouch"); }
	}

	[Fact]
	public void AchievementsButtonSignsInAndShowsThem()
	{
		Start();
		Run("tap HUD UIManager.OpenImprovementOffice",
			"tap HUD/ImprovementOffice/GoogleAchievementsButton Button.OnPointerClick");
		// The first tap signs in, saves the permission and the app version it was asked for, and
		// shows the achievements screen. The second tap shows it again.
		Assert.Equal(1, Social.achievementsUIShown);
		Assert.True(Player.AchievementServicePermissionState);
		Assert.Equal(Application.version, Player.AchievementPermissionAskedVersion);
		Run("tap HUD/ImprovementOffice/GoogleAchievementsButton Button.OnPointerClick");
		Assert.Equal(2, Social.achievementsUIShown);
	}

	[Fact]
	public void MenuHelpersBackKeyTabsOneAtATimeAndBanners()
	{
		Start();
		var ui = Find<UIManager>();
		// Escape closes only the topmost menu, the mole menu, and leaves settings open.
		Run("tap HUD UIManager.OpenSettingsMenu", "tap HUD UIManager.OpenMoleMenu", "key Escape");
		Assert.False(ui.MoleMenu.activeSelf);
		Assert.True(ui.SettingsMenu.activeSelf);

		Run("tap HUD UIManager.OpenMoleMenu", "tap HUD/MoleMenu TabSwitcher.ActivateTab HUD/MoleMenu/MoleSendTab");
		Assert.True(ui.MoleSendTab.activeSelf);
		Assert.False(ui.MoleInboxTab.activeSelf);

		int clicks = 0;
		var claim = Host.Find("HUD/SunProfitsPopup/ClaimButton").GetComponent<OneAtATimeButton>();
		claim.OnClick.AddListener(() => clicks++);
		Run("tap HUD UIManager.OpenMenu HUD/SunProfitsPopup");
		var button = claim.GetComponent<Button>();
		// Two clicks in a row count once. After 0.2 seconds and reopening the popup, a third click
		// counts again, which gives 2 in all.
		button.OnPointerClick(null); button.OnPointerClick(null);
		Run("wait 0.2", "tap HUD UIManager.OpenMenu HUD/SunProfitsPopup");
		button.OnPointerClick(null);
		Assert.Equal(2, clicks);

		var plot = new GameObject("plotImg");
		ui.MakeNotificationBannerObject("Hello");
		var banner = ui.BannerParent.GetChild(ui.BannerParent.childCount - 1);
		banner.GetComponent<NotificationItemPlant>().SetupNotification("Hi", null, plot);
		Assert.Equal("Hi", banner.GetComponent<NotificationItemPlant>().NotificationText.text);
		Assert.Equal(banner.GetComponent<NotificationItemPlant>().PlotImgNode, plot.transform.parent);
		Run("tap " + Host.PathOf(banner) + "/CloseButton Button.OnPointerClick");
		Run("wait 0.2");
		// Unity's == treats a destroyed object as null, so this checks that the close button
		// destroyed the banner.
		Assert.True(banner == null);
	}

	[Fact]
	public void HoldTouchMaskStepAndPetHelpers()
	{
		Start();
		var amounts = new List<long>();
		Host.Find("HUD/UpgradeMenu/HoldButton").GetComponent<ButtonHold>().OnHold.AddListener(amounts.Add);
		Run("hold HUD/UpgradeMenu/HoldButton 1");
		int held = amounts.Count;
		Run("wait 1");
		// While the button is held, OnHold fires many times, and the last amount equals the number
		// of calls. After release, no more calls come.
		Assert.True(held > 1 && amounts.Last() == held);
		Assert.Equal(held, amounts.Count);

		Run("tap HUD UIManager.OpenGemShop");
		int touched = 0;
		Service<TouchDetector>().ScreenTouched.Subscribe(_ => touched++);
		Assert.False(Find<TouchDetectorManager>().IsRaycastLocationValid(Vector2.zero, null));
		Assert.True(Find<Touchable>().IsRaycastLocationValid(Vector2.zero, null));
		// The touch detector's raycast check returns false, while the Touchable accepts the point
		// and raises ScreenTouched once.
		Assert.Equal(1, touched);

		Run("tap HUD UIManager.OpenFarmMastery");
		var mask = Find<ParentMask>();
		((RectTransform)mask.transform).sizeDelta = new Vector2(50, 50);
		((RectTransform)mask.transform.parent).sizeDelta = new Vector2(100, 100);
		mask.transform.localPosition = new Vector3(20, 0, 0);
		mask.sourceTexture.Value = Sprite.Create(new Texture2D(200, 100), new Rect(0, 0, 200, 100), Vector2.zero);
		// The crop size scales by texture over parent size: a 200x100 texture over a 100x100
		// parent doubles the mask's 50 width to 100 and keeps its 50 height.
		Assert.Equal(new Rect(40, 25, 100, 50), mask.GetComponent<Image>().sprite.rect);

		var step = Host.Find("HUD/TutorialGoal/MegaReward");
		Run("tap HUD/TutorialGoal/MegaReward MegaRewardStepManager.Init 2");
		Assert.False(step.activeSelf);
		Player.MegaPlayerGoalStep.Value = 2;
		// A step set up for goal 2 stays hidden until MegaPlayerGoalStep becomes 2. It then shows
		// at once, without a wait.
		Assert.True(step.activeSelf);

		Player.DurableMarketSeedMultiplier.Value = 2;
		var cat = Engine.AllComponents.OfType<Animator>().First(a => a.name.StartsWith("petsSceneCat"));
		Player.SunTimer.Value = 10;
		// With a seed multiplier of 2, a cat animator exists and a running sun timer sets its Sun
		// parameter. No dog animator exists.
		Assert.Equal(true, cat.recordedParameters["Sun"]);
		Assert.DoesNotContain(Engine.AllComponents.OfType<Animator>(), a => a.name.StartsWith("petsSceneDog"));
	}

	[Fact]
	public void TheFirstExceptionShowsOnScreen()
	{
		Start();
		// ManualSave with no loaded text must end in an exception. The first exception is drawn on
		// screen as a GUI.Box.
		Run("tap HUD UIManager.OpenDebugMenu", "tap menus/debugMenu DebugMenuManager.ManualSave", "wait 0.1");
		Assert.Contains("GUI.Box: ", Screen);
	}

	[Fact]
	public void SceneManagerLoadsMainWithItsArguments()
	{
		Start();
		var args = new MainArguments();
		FarmAway.SceneManager.LoadLevel("Main", args);
		Run("wait 1");
		Assert.Same(args, FarmAway.SceneManager.Arguments(() => new MainArguments()));
		// Arguments returns the stored object only when its type matches the requested one;
		// otherwise it returns the fallback's value.
		Assert.Equal("fallback", FarmAway.SceneManager.Arguments(() => "fallback"));   // wrong type
		var oldManager = Find<GameManager>();

		AsyncOperation held = null;
		FarmAway.SceneManager.LoadLevelAsync("Main").Subscribe(op => held = op);
		Run("wait 1");
		// The async load stops before activation. The old GameManager lives until the caller sets
		// allowSceneActivation. The load then finishes, destroys the old manager, clears the
		// arguments and builds a scene with nine plots again.
		Assert.False(held.isDone || held.allowSceneActivation);   // held until the caller's transition ends
		Assert.True(oldManager != null);
		held.allowSceneActivation = true;
		Run("wait 1");
		Assert.True(held.isDone && oldManager == null);
		Assert.Null(FarmAway.SceneManager.arguments);
		Assert.Equal(9, Game.Plots.Count);
	}

	[Theory]
	[InlineData("addToGemsX1.5", IAPRewardType.addToGems, 1.5f)]
	[InlineData("noSuchTypeX5", null, 0f)]
	[InlineData("addToGems", null, 0f)]
	public void IAPRewardsParse(string raw, IAPRewardType? type, float amount)
	{
		// A reward string is the type name, "X", then the amount. An unknown type or a missing "X"
		// part makes parsing throw.
		if (type == null) { Assert.ThrowsAny<Exception>(() => IAPReward.parseIAPReward(raw)); return; }
		var r = IAPReward.parseIAPReward(raw);
		Assert.Equal(type, r.RewardType);
		Assert.Equal(amount, r.RewardAmount);
	}

	[Fact]
	public void OperatorHelpers()
	{
		Assert.True(L.or(false, true) && !L.and(true, false));
		Assert.Equal(7L, L.plus(3L, 4L));
		Assert.Equal(12.0, L.multiply(3.0, 4.0));
		Assert.Throws<SystemException>(() => L.throwA<int>("boom"));
	}
}

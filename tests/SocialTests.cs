/*
 * Drives the Facebook side of the game and its follow-ups: login turning friends into farmers,
 * friend farmers starting pay day, opening and sending gifts with cooldowns, the gift weights
 * table, reminders scheduled on pause, and the events sent to the analytics recorders.
 * StartLoggedIn logs in after Start and waits 2 s, which lets friends and gifts load before a test
 * reads them.
 */
using System.Collections.Generic;
using System.Linq;
using Analytics;
using Area730.Notifications;
using OmniataSDK;
using Xunit;

public class SocialTests : GameTest
{
	const string Login = "tap Facebook FacebookManager.LoginFromFarmersDialog";
	const string Panel = "Facebook/FriendFarmerPanelParent/FriendFarmerPanel";

	void StartLoggedIn()
	{
		Start();
		Run(Login);
		Host.Wait(2);
	}

	/// <summary>
	/// Resolved from the running scene's container each time it is read, so it follows a reloaded
	/// scene.
	/// </summary>
	GiftingService Gifting { get { return Service<GiftingService>(); } }

	[Fact]
	public void LoginMakesPlayingFriendsFarmersAndAFriendOnAPlotStartsPayDay()
	{
		StartLoggedIn();
		Assert.Equal("100000000000001", Player.FBId.Value);
		Assert.Equal(new[] { "Alex", "Jo" }, Player.FriendFarmers.Values.Select(f => f.Name).OrderBy(n => n));
		// −1 means pay day has not started: logging in alone does not start it.
		Assert.Equal(-1f, Player.PayDayTimer.Value);

		// The first friend farmer placed starts the pay-day timer at the full PayDayTime. A second
		// tap on the same panel leaves its count at 3.
		Run("tap HUD UIManager.FriendFarmerToggleChanged true", "tap " + Panel + "1/AddButton Button.OnPointerClick");
		Host.Wait(1);
		Assert.Equal("3", TextAt(Panel + "1/Count"));
		Assert.InRange(Player.PayDayTimer.Value, Game.settings.PayDayTime - 5, Game.settings.PayDayTime);
		Run("tap " + Panel + "1/AddButton Button.OnPointerClick");
		Host.Wait(1);
		Assert.Equal("3", TextAt(Panel + "1/Count"));

		Run("tap Facebook FacebookManager.SendAppInvite", "tap Facebook FacebookManager.Logout");
		Host.Wait(1);
		var facebook = Service<FacebookService>();
		Assert.StartsWith("Success", facebook.FBAppInviteSuccess.Value);
		Assert.False(facebook.IsLoggedToFacebook.Value);
	}

	[Fact]
	public void PayDayStartsWithTheFirstFriendFarmerOnlyAndAnotherAccountDropsTheFormerFarmers()
	{
		StartLoggedIn();
		Run("tap HUD UIManager.FriendFarmerToggleChanged true", "tap " + Panel + "1/AddButton Button.OnPointerClick");
		Host.Wait(50);
		float timer = Player.PayDayTimer.Value;
		// After 50 s the timer has run down. Adding a second friend must leave it where it was
		// instead of restarting it.
		Assert.True(timer < Game.settings.PayDayTime - 40);
		Run("tap " + Panel + "2/AddButton Button.OnPointerClick");
		Host.Wait(1);
		Assert.Equal("3", TextAt(Panel + "2/Count"));
		Assert.InRange(Player.PayDayTimer.Value, timer - 2, timer);

		Run("tap Facebook FacebookManager.Logout");
		// Logging in as a different account drops the former farmers. The timer goes back to −1
		// and the first panel's count to 0, while the friends list is built again.
		Player.FBId.Value = "another account";
		Run(Login);
		Host.Wait(2);
		Assert.Equal(-1f, Player.PayDayTimer.Value);
		Assert.Equal("0", TextAt(Panel + "1/Count"));
		Assert.Equal(new[] { "Alex", "Jo" }, Player.FriendFarmers.Values.Select(f => f.Name).OrderBy(n => n));
	}

	[Fact]
	public void OpeningGiftsRewardsThePlayerAndSendingPutsFriendsOnCooldown()
	{
		StartLoggedIn();
		// Two friends and the "mole" developer gift are waiting.
		Assert.Equal(new[] { "100000000000002", "100000000000003", "mole" }, Gifting.ReceiveItems.Select(i => i.Gift.FromID).OrderBy(id => id));
		var rewards = Gifting.ReceiveItems.Select(i => i.Gift.data.reward.RewardType).ToList();

		Run("tap HUD UIManager.OpenMoleMenu", "tap HUD/GiftingManager GiftingManager.OpenAllGifts");
		Host.Wait(3);
		Assert.Equal(2, Player.LifeTimeGiftsOpened);
		// Open-all leaves the developer's gift, which its own button opens.
		Run("tap " + Host.PathOf(Gifting.ReceiveItems.Single(i => i.Gift.FromID == "mole").transform) + " Button.OnPointerClick");
		Host.Wait(1);
		Assert.Equal(3, Player.LifeTimeGiftsOpened);
		// Each addToGems gift is worth 5 gems. Seed and coin gifts show up as balances above zero.
		Assert.Equal(5 * rewards.Count(r => r == IAPRewardType.addToGems), Player.Gems.Value.ToInt());
		Assert.Equal(rewards.Contains(IAPRewardType.multiplySeeds), Player.PrestigePoints.Value > 0);
		Assert.Equal(rewards.Contains(IAPRewardType.multiplyCoins), Player.Money.Value > 0);
		Assert.Contains("mole_1", Player.MoleGiftsOpened);

		// Consumed requests and the opened developer gift stay gone after a refresh.
		Run("pause", "resume");
		Host.Wait(2);
		// After the pause and resume, the receive list stays empty.
		Assert.Empty(Gifting.ReceiveItems);

		Assert.Equal(2, Gifting.SendItems.Count);
		Run("tap HUD/GiftingManager GiftingManager.SendGiftAllFriends");
		Host.Wait(2);
		Assert.Empty(Gifting.SendItems);
		// Sending to all friends empties the send list and stamps each friend's GiftTimeStamp.
		Assert.Equal(2, Player.LifeTimeGiftsSent);
		Assert.All(Player.FriendFarmers.Values, f => Assert.True(f.GiftTimeStamp > 0));
	}

	[Theory]
	[InlineData(60, 0)]
	[InlineData(24 * 60 * 60 + 60, 2)]
	public void FriendsComeBackToTheSendListOnceTheirCooldownPassed(int secondsAway, int listed)
	{
		StartLoggedIn();
		Run("tap HUD/GiftingManager GiftingManager.SendGiftAllFriends");
		Host.Wait(2);
		Run("pause", "wait " + secondsAway, "resume");
		Host.Wait(2);
		Assert.Equal(listed, Gifting.SendItems.Count);
	}

	[Fact]
	public void TheDailyGiftPopupComesAtANewSessionOncePerCooldown()
	{
		StartLoggedIn();
		// A 400 s pause starts a new session, so the popup opens on the send tab and is stamped. A
		// second new session right after does not show it again.
		Run("pause", "wait 400", "resume");
		Host.Wait(1);
		Assert.True(Host.Find("HUD/MoleMenu/MoleSendTab").activeInHierarchy);
		Assert.True(Player.GiftsPopUpTimeStamp > 0);

		Run("tap HUD UIManager.CloseMoleMenu", "pause", "wait 400", "resume");
		Host.Wait(1);
		Assert.False(Host.Find("HUD/MoleMenu").activeSelf);
	}

	[Theory]
	[InlineData(0, new[] { 31, 0, 26, 11, 11 })]
	[InlineData(9, new[] { 31, 26, 26, 11, 11 })]
	public void GiftRewardsFollowTheWeightsTableAndNeedAFullFarmForShoeboxes(int plotsUnlocked, int[] shares)
	{
		Start();
		Player.MostPlotsUnlocked.Value = plotsUnlocked;
		var types = new[] { IAPRewardType.addToGems, IAPRewardType.addToShoeboxes, IAPRewardType.multiplyCoins, IAPRewardType.multiplySeeds, IAPRewardType.addToTime };
		const int draws = 20000;
		var drawn = Enumerable.Range(0, draws).Select(_ => Gifting.RandomizeGift().reward.RewardType).ToList();
		for (int i = 0; i < types.Length; i++)
			Assert.InRange(drawn.Count(t => t == types[i]) / (double)draws, shares[i] / (double)shares.Sum() - 0.02, shares[i] / (double)shares.Sum() + 0.02);
	}

	[Fact]
	public void PauseSchedulesRemindersNamingAFriendAndResumeCancelsThem()
	{
		StartLoggedIn();
		AndroidNotifications.Scheduled.Clear();
		Run("pause");
		// Pausing schedules 11 reminders. At least one names a friend, and the earliest is due
		// after one day.
		Assert.Equal(11, AndroidNotifications.Scheduled.Count);
		Assert.Contains(AndroidNotifications.Scheduled, n => n.Body.Contains("Alex") || n.Body.Contains("Jo"));
		Assert.Equal(1, AndroidNotifications.Scheduled.Min(n => n.Delay.TotalDays));
		Run("resume");
		Assert.Empty(AndroidNotifications.Scheduled);
	}

	[Fact]
	public void EventsReachTheAnalyticsWithTheirGlobalParametersAndLaunchesAreCounted()
	{
		// The records are cleared before Start, so the launch made by Start is counted.
		Flurry.Events.Clear();
		Omniata.Events.Clear();
		AppsFlyer.Events.Clear();
		StartLoggedIn();
		Run("tap GameManager GameManager.ShowSunAd");
		Host.Wait(2);
		Run("tap HUD/GiftingManager GiftingManager.OpenAllGifts");
		Host.Wait(3);
		Run("tap HUD UIManager.OpenGemShop", "tap HUD/GemShop/IAPItems/0 IAPMenuItem.Buy");
		Host.Wait(1);

		Dictionary<string, string> login = Flurry.Events.Last(e => e.Name == "FB_Login_Callback").Parameters;
		Assert.Equal("True", login["FB_Login_Success"]);
		Assert.Equal("True", login["Logged_FB"]);
		Assert.Contains(Flurry.Events, e => e.Name == "Ad_Watched");
		Assert.Contains(Flurry.Events, e => e.Name == "IAP_Not_Complete");
		Assert.DoesNotContain(Flurry.Events, e => e.Name == "Friend_Invited");
		Run("tap HUD UIManager.FriendFarmerToggleChanged true", "tap " + Panel + "1/AddButton Button.OnPointerClick", "wait 1");
		Assert.Equal("FB_Request", Flurry.Events.Single(e => e.Name == "Friend_Invited").Parameters["Invite_Type"]);
		Player.UnlockedAchievementIDs.Add("first");
		Assert.Equal("first", Flurry.Events.Single(e => e.Name == "Achievement_Unlocked").Parameters["Achievement_Name"]);
		Assert.Contains(Flurry.Events, e => e.Name == "Gift_Opened" && e.Parameters["SenderType"] == "FBFriend");
		// Every event so far falls in the first session.
		Assert.Equal("1", Omniata.Events.Last(e => e.Name == "Gift_Opened").Parameters["Session_Number"]);

		Assert.Single(AppsFlyer.Events);
		// A 10 s pause does not count as a new launch, but a 400 s pause does, which makes two.
		Run("pause", "wait 10", "resume", "pause", "wait 400", "resume");
		Assert.Equal(2, AppsFlyer.Events.Count);
	}
}

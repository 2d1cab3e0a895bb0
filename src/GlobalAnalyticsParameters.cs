/*
 * Fills caller-supplied string dictionaries with player, session, social and device metrics for
 * three analytics targets, reading every value from injected game services and player data. Each
 * Add method only appends keys, so calling one twice on the same dictionary throws on the first
 * repeated key, as Dictionary.Add rejects keys already present. Large currency values are sent
 * either as their power-of-ten exponent floored at zero or as a float expansion through
 * bigDoubleToLongString.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

/// <summary>
/// The service fields are set by Zenject injection, so the Add methods need an instance resolved
/// from the container before they run.
/// </summary>
public class GlobalAnalyticsParameters : GameAnalyticsParameters
{
    [Inject]
    FacebookService FBService;

    [Inject]
    GachaService gachaService;

    [Inject]
    GameService game;

    [Inject]
    PlayerData player;

    [Inject]
    TimeService timeService;

    public void AddFlurryParameters(Dictionary<string, string> p)
    {
        p.Add ("Purchases",player.PurchasesMade.ToString());		
        p.Add ("Logged_FB", FBService.IsLoggedToFacebook.Value.ToString());
        p.Add ("Harvests_Done", player.HarvestsDone.Value.ToString());
    }

    public void AddOmniataParameters (Dictionary<string, string> p)
    {
        p.Add ("Player_Level", game.PlayerXp.PlayerLevel.Value.ToString());
        p.Add ("Friends_Invited", player.InvitesSent.ToString());
        p.Add ("FTUE_Stage", player.PlayerGoalStep.ToString());
        // Only the exponent of each big number is sent, floored at 0: a value of 5×10^12 sends
        // "12", and any value whose exponent is negative sends "0".
        p.Add ("Session_Earnings", Mathf.Max(player.SessionEarnings.exponent,0).ToString());
        p.Add ("Harvest_Earnings", Mathf.Max(player.GenerationLifeTimeEarnings.Value.exponent,0).ToString());
        p.Add ("Lifetime_Earnings", Mathf.Max(player.LifetimeEarnings.Value.exponent,0).ToString());
        p.Add ("Current_Money", Mathf.Max(player.Money.Value.exponent,0).ToString());
        p.Add ("Current_Seeds", Mathf.Max(player.PrestigePoints.Value.exponent,0).ToString());
        p.Add ("Cumulative_Seeds", Mathf.Max(player.CumulativePrestigePoints.exponent,0).ToString());
        p.Add ("Session_Taps", player.TapsInSession.ToString());
        p.Add ("Harvest_Taps", player.TapsInHarvest.ToString());
        p.Add ("Lifetime_Taps", player.TapsInLifetime.ToString());
        p.Add ("Current_Gems", bigDoubleToLongString(player.Gems.Value));
        p.Add ("Cumulative_Gems", bigDoubleToLongString(player.CumulativeGems));
        p.Add ("Cash_Upgrades", player.CashUpgradeItems.Count.ToString ());
        p.Add ("Seed_Upgrades", player.SeedUpgradeItems.Count.ToString ());
        p.Add ("Current_Plots_Unlocked", game.UnlockedPlots.Count.ToString ());
        p.Add ("Most_Plots_Unlocked", player.MostPlotsUnlocked.Value.ToString ());

        // Each plot's production amount is truncated to int before being summed, so amounts of 2.7
        // and 3.9 add up to 5, not 6.
        int totalPlotsLevel = 0;
        foreach (var item in game.UnlockedPlots)
        {
            totalPlotsLevel += (int)item.State.ProductionAmount.Value;
        }
        p.Add ("Plot_Levels", totalPlotsLevel.ToString ());
        // A rain timer of exactly zero reports false; any other value, negative ones included,
        // reports true.
        p.Add ("Cloud_Active", player.RainTimer.Value == 0 ? "false":"true");
        p.Add ("Online", (Application.internetReachability != NetworkReachability.NotReachable).ToString ());
        p.Add ("Sound", player.SoundsOn.ToString ());
        p.Add ("Music", player.MusicOn.ToString ());

        p.Add ("Session_Number", player.SessionNumber.Value.ToString());
        p.Add ("App_Version", Application.version);
        p.Add ("Days_Retained", player.DaysRetained.ToString());

        // The tick difference becomes a TimeSpan, and the cast drops partial minutes, so a gap of
        // 54,000,000,000 ticks (90 minutes) sends 90.
        int minutesInSession = (int)new System.TimeSpan (timeService.NowTicks() - player.LastSessionStart.Value).TotalMinutes;
        p.Add ("Minutes_In_Session", minutesInSession.ToString());
        int minutesInHarvest = (int)new System.TimeSpan (timeService.NowTicks() - player.LastHarvestTime).TotalMinutes;
        // When MinutesSinceHarvest is zero, the time since LastHarvestTime is sent; otherwise the
        // stored minutes plus this session's minutes, so 30 stored and 15 in session send 45.
        p.Add ("Minutes_In_Harvest", player.MinutesSinceHarvest == 0 ? minutesInHarvest.ToString():(minutesInSession+player.MinutesSinceHarvest).ToString());
        long totalMinutes = player.MinutesInGame + minutesInSession;
        p.Add ("Minutes_In_Lifetime", totalMinutes.ToString());
        // Integer division floors the hours, so 119 lifetime minutes report 1.
        p.Add ("Hours_In_Lifetime", ((int)(totalMinutes/60)).ToString());

        p.Add ("Ads_Session", player.AdsInSession.ToString());
        p.Add ("Ads_Harvest", player.AdsInHarvest.ToString());
        p.Add ("Ads_Lifetime", player.AdsInLifetime.ToString());
        // A null friends list sends -1, kept apart from an empty list's 0; the list is fetched a
        // second time to read its count.
        if (FBService.GetFriendsPlayingGame () == null) 
        {
            p.Add ("Friends_Playing", "-1");
        }
        else
        {
            p.Add ("Friends_Playing", FBService.GetFriendsPlayingGame ().Count.ToString() );
        }
        p.Add ("Friend_Farmers", player.FriendFarmers.Count.ToString ());
        p.Add ("Review_State", player.ReviewState.Value.ToString ());
        p.Add ("Has_Reviewed", player.HasReviewed.Value.ToString ());
        p.Add ("Notifications_Decided", player.NotificationDecision.Value.ToString ());
        p.Add ("Collection_Level", gachaService.CurrentCollectionLevel.ToString ());
        p.Add ("Platinum_Level", gachaService.CurrentPlatinumLevel.ToString ());
        p.Add ("Collection_Progress", gachaService.CurrentLevelIngredients.Value.ToString ());
        p.Add ("Unopened_Gacha", player.UnopenedNormalGachaBoxes.Value.ToString ());
        p.Add ("Gifts_Waiting", FacebookService.gifts == null? "0":FacebookService.gifts.Count().ToString());
        p.Add ("Lifetime_Gifts_Opened", player.LifeTimeGiftsOpened.ToString ());
        p.Add ("Lifetime_Gifts_Sent", player.LifeTimeGiftsSent.ToString ());
        // The genuineness key is added only where the platform can run the check, so receivers may
        // not get it at all.
        if (Application.genuineCheckAvailable) 
        {
            p.Add ("AppGenuine", Application.genuine.ToString ());
        }
        p.Add ("BA_Installed", XPromoPlugin.checkForExternalApp("BUILDAWAY").ToString());
        p.Add ("MA_Installed", XPromoPlugin.checkForExternalApp("MINEAWAY").ToString());
        p.Add ("X_Promoted_Game", game.settings.XPromotedApp);
    }

    public void AddFacebookParameters (Dictionary<string, object> p)
    {
        // The harvest count is sent as the level, stored as a string although the dictionary takes
        // object values.
        p.Add ("fb_level", player.HarvestsDone.Value.ToString());
    }

    /// <summary>
    /// Expands a numerator/exponent pair into a plain decimal string: numerator 3.5 with exponent 4
    /// gives 3.5×10^4, sent as "35000". A numerator of zero or below returns "0" without using the
    /// exponent.
    /// </summary>
    string bigDoubleToLongString (Big.BigDouble input)
    {
        long exponent = input.exponent;
        double numerator = input.numerator;
        if (numerator <= 0)
        {
            return "0";
        }
        return ((float)numerator*Mathf.Pow(10,exponent)).ToString ();
    }
}

/*
 * Turns events from many game services into analytics.trackEvent calls, each with an event name
 * and a dictionary of string properties. Zenject injects the services, and Initialize then finds
 * two scene managers by name and sets up every subscription once. Each subscription is bound to
 * the root GameObject through AddTo, so it ends when that object is destroyed. Beyond reporting,
 * the class also writes some player state: first-session timestamps, the lifetime-earnings digit
 * count, invites sent, the most plots unlocked, and the per-harvest counters that HarvestDone
 * resets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Big;
using UnityEngine;
using Zenject;
using UniRx;

/// <summary>
/// Zenject calls Initialize after all [Inject] fields are filled, so the services can be used
/// there.
/// </summary>
public class GameAnalytics : IInitializable {

    /// <summary>
    /// Every subscription below is added to this object, so destroying it disposes them all
    /// together.
    /// </summary>
    [Inject(Id = "Root")] GameObject root;

    [Inject] FacebookService FBService;
    [Inject] GachaService gachaService;
    [Inject] GiftingService giftingService;
    [Inject] BaseData Data;
    [Inject] GameService game;
    [Inject] IAPService IAPs;
    [Inject] AdService Ads;
    [Inject] AnalyticsService analytics;
    [Inject] CloudSaveManager cloudSaveManager;
    [Inject] TimeService timeService;

    /// <summary>
    /// Found in Initialize and null until then; the subscriptions read its HarvestAdFailed stream.
    /// </summary>
    HarvestManager m_hm;

    GachaBoxManager m_gm;

    public void Initialize() {
        // GameObject.Find returns null when no active object has that name, and GetComponent then
        // throws. Both managers must be set before subscribeToObservables, which subscribes to
        // their streams.
        m_hm = GameObject.Find("HarvestManager").GetComponent<HarvestManager>();
        m_gm = GameObject.Find("GachaBoxManager").GetComponent<GachaBoxManager>();
        subscribeToObservables();
    }

    void subscribeToObservables() {
        // An InstallTime of zero marks the first session. The three timestamps each come from a
        // separate NowTicks call.
        if (game.Player.InstallTime == 0) {
            // This first session
            game.Player.LastHarvestTime = timeService.NowTicks();
            game.Player.LastSessionStart.Value = timeService.NowTicks();
            game.Player.InstallTime = timeService.NowTicks();
        }

        // LTEDigits only ever rises. With LTEDigits at 5, an exponent of 7 sets it to 7, and a
        // later exponent of 6 is filtered out. Each rise also fires the New_LTE_Digit event
        // subscribed below.
        game.Player.LifetimeEarnings
            .Where(lte => game.Player.LTEDigits.Value < (int)lte.exponent)
            .Subscribe(lte => {
                game.Player.LTEDigits.Value = (int)lte.exponent;
            })
            .AddTo(root);

        // Skip(1) drops the first value, which for a reactive property is its current value at
        // subscription. The same stream is subscribed again further down to send Friend_Invited.
        FBService.FBAppInviteSuccess
            .Skip(1)
            .Subscribe(_ => {
                game.Player.InvitesSent++;
            })
            .AddTo(root);
            
        game.Player.PlayerGoalStep
            .Skip(1)
            .Subscribe(goal => {
                analytics.trackEvent("FTUE_Stage_Started", new Dictionary<string,string>() {
                {"Stage_Started", goal.ToString()}}, 0);
            })
            .AddTo(root);

        game.Player.LTEDigits.Skip(1).Subscribe(_ => {
            analytics.trackEvent("New_LTE_Digit", null, 0);
        }).AddTo(root);

        game.PlayerXp.PlayerLevel.Skip(1).Subscribe(_ => {
            analytics.trackEvent("Level_Up", null, 0);
        }).AddTo(root);

        // Only a positive seed count counts as a completed harvest; zero or negative values are
        // ignored.
        game.seedsFromPrestige
            .Where(seeds => seeds > 0)
            .Subscribe(seeds => {
                HarvestDone(seeds);
            })
            .AddTo(root);

        // Fires on every change in the count of unlocked plots and reports the last plot in the
        // list.
        game.UnlockedPlots.ObserveCountChanged()
            .Where(count => count > 0)
            .Select(count => game.UnlockedPlots[count - 1])
            .Subscribe(plotManager => {
                // FirstTime is computed before MostPlotsUnlocked is updated on the next line, and
                // that order matters. With a max of 3 and a count of 4, it reports "True" and the
                // max becomes 4; reaching 4 again later reports "False".
                analytics.trackEvent("Plot_Unlocked", new Dictionary<string, string>() {
                {"PlotID", game.UnlockedPlots.Count.ToString()},
                {"PlotType", plotManager.Data.Name},
                { "FirstTime", (game.Player.MostPlotsUnlocked.Value < game.UnlockedPlots.Count).ToString() }}, 0);
                game.Player.MostPlotsUnlocked.Value = Math.Max(game.UnlockedPlots.Count, game.Player.MostPlotsUnlocked.Value);
            })
            .AddTo(root);

        // Only gem income is tracked. The event value is the BigDouble numerator cast to float,
        // without its exponent.
        game.Income
          .Where(fundsGained => fundsGained.c == GameService.CurrencyType.gem)
          .Subscribe(fundsGained => {
              analytics.trackEvent("Gem_Income", fundsGained.asDictionary(), (float)fundsGained.funds.numerator);
          })
          .AddTo(root);

        game.Spend
          .Where(fundsSpent => fundsSpent.c == GameService.CurrencyType.gem)
          .Subscribe(fundsSpent => {
              analytics.trackEvent("Gem_Spend", fundsSpent.asDictionary(), (float)fundsSpent.price.numerator);
          })
          .AddTo(root);

        IAPs.IAPStarted
            .Subscribe(iapStarted => {
                analytics.trackEvent("IAP_Started", iapStarted.asDictionary(), 0);
            }).AddTo(root);

        IAPs.IAPNotCompleted
            .Subscribe(iapNotComplete => {
                analytics.trackEvent("IAP_Not_Complete", iapNotComplete.asDictionary(), 0);
            }).AddTo(root);

        IAPs.IAPCompleted
            .Subscribe(iapComplete => {
                analytics.trackEvent("IAP_Complete", iapComplete.asDictionary(), 0);
            }).AddTo(root);

        IAPs.IAPValidated
            .Subscribe(iapValidated => {
                analytics.trackEvent("IAP_Validated", iapValidated.asDictionary(), 0);
            }).AddTo(root);

        game.UI.MenuExits
          .Subscribe(dialogClosed => {
              analytics.trackEvent("Dialog_Closed", dialogClosed.asDictionary(), 0);
          })
          .AddTo(root);

        Ads.AdStarted
            .Subscribe(adStarted => {
                analytics.trackEvent("Ad_Started", adStarted.asDictionary(), 0);
            }).AddTo(root);

        Ads.AdsFailed
            .Subscribe(adFailed => {
                analytics.trackEvent("Ad_Failed", adFailed.asDictionary(), 0);
            }).AddTo(root);

        // Harvest ad failures come from HarvestManager rather than AdService, so their properties
        // are built here. They use the tractor placement and network "None" but share the
        // Ad_Failed event name.
        m_hm
            .HarvestAdFailed
            .Subscribe(adFailed => {
                analytics.trackEvent("Ad_Failed", new Dictionary<string, string>() {
                {"Placement", AdPlacement.tractor.ToString()},
                {"Network", "None"},
                {"Result", adFailed.ToString()}},
                0);
            })
            .AddTo(root);

        Ads.AdsWatched
            .Subscribe(adWatched => {
                analytics.trackEvent("Ad_Watched", adWatched.asDictionary(), 0);
            }).AddTo(root);

        // As with plots, the newest achievement is taken to be the last ID in the list.
        game.Player.UnlockedAchievementIDs.ObserveCountChanged()
            .Where(count => count > 0)
            .Select(count => game.Player.UnlockedAchievementIDs[count - 1])
            .Subscribe(id => {
                analytics.trackEvent("Achievement_Unlocked", new Dictionary<string, string>() {
                {"Achievement_Name", id.ToString()}}, 0);
            })
            .AddTo(root);

        // Skips the first value and also drops the "none" location.
        FBService.LoginLocation
            .Skip(1)
            .Where(loc => loc.CompareTo("none") != 0)
            .Subscribe(location => {
                analytics.trackEvent("FB_Login_Clicked", new Dictionary<string, string>() {
                {"Login_Location", location}}, 0);
            })
            .AddTo(root);

        FBService.IsLoggedToFacebook
        .Skip(1)
        .Subscribe(success => {
            analytics.trackEvent("FB_Login_Callback", new Dictionary<string, string> {
            {"FB_Login_Success", success.ToString()}}, 0);
        })
        .AddTo(root);

        game.FriendFarmerAdded
            .Skip(1)
            .Subscribe(_ => {
                analytics.trackEvent("Friend_Invited", new Dictionary<string, string>() {
                {"Invite_Type", "FB_Request"}}, 0);
            })
            .AddTo(root);

        FBService.FBAppInviteSuccess
            .Skip(1)
            .Subscribe(response => {
                analytics.trackEvent("Friend_Invited", new Dictionary<string, string>() {
                {"Invite_Type", "FB_AppInvite"},
                {"Response", response}}, 0);
            })
            .AddTo(root);

        FBService.FBAppInviteCallack
            .Skip(1)
            .Subscribe(response => {
                analytics.trackEvent("Friend_InviteCallback", new Dictionary<string, string>() {
                {"Response", response}}, 0);
            })
            .AddTo(root);

        FBService.FBAppInviteAttempt
            .Skip(1)
            .Subscribe(type => {
                analytics.trackEvent("Friend_InviteAttempt", new Dictionary<string, string>() {
                {"Invite_Type", type}}, 0);
            })
            .AddTo(root);

        game.UI.ObjectClicks
          .Skip(1)
          .Subscribe(objectClicked => {
              analytics.trackEvent("Object_Tapped", new Dictionary<string,string>() {
              {"Object_Tapped", objectClicked}}, 0);
          })
          .AddTo(root);

        m_gm.NewGachaBoxes
        .Subscribe(newBox => {
            analytics.trackEvent("GachaBoxGained", newBox.asDictionary(), 0);
        }).AddTo(root);

        gachaService.AddedPieces
        .Subscribe(added => {
            analytics.trackEvent("NewPuzzlePiece", added.asDictionary(), 0);
        }).AddTo(root);

        gachaService.DuplicatePieces
        .Subscribe(dup => {
            analytics.trackEvent("DuplicatePieces", dup.asDictionary(), 0);
        }).AddTo(root);

        gachaService.CurrentCollectionLevel
        .Skip(1)
        .Subscribe(level => {
            analytics.trackEvent("NewCollectionLevel", new Dictionary<string,string>() {
            {"New_Collection_level", level.ToString()}}, 0);
        }).AddTo(root);

        gachaService.CurrentPlatinumLevel
        .Skip(1)
        .Subscribe(level => {
            analytics.trackEvent("NewPlatinumLevel", new Dictionary<string,string>() {
            {"New_Plat_level", level.ToString()}}, 0);
        }).AddTo(root);

        // ToList takes the cards present at this moment, so only those cards get a PuzzleUpgrade
        // subscription.
        game.Player.CardDatas.ToList().ForEach(card => {
            card.CardLevels
            .Skip(1)
            .Subscribe(lvl => {
                analytics.trackEvent("PuzzleUpgrade", new Dictionary<string,string>() {
                {"Puzz_Level", lvl.ToString()},
                {"Crop_Name", card.IngredientName}}, 0);
            }).AddTo(root);
        });

        // This stream is static on XPromoPlugin, not an injected service.
        XPromoPlugin.XPromoActions.Subscribe(action => {
            analytics.trackEvent("X_Promo_Action", action.asDictionary(), 0);
        }).AddTo(root);

        giftingService.GiftOpened
        .Subscribe(giftOpened => {
            analytics.trackEvent("Gift_Opened", giftOpened.asDictionary(), 0);
        }).AddTo(root);

        giftingService.GiftSent
        .Subscribe(giftSent => {
            analytics.trackEvent("Gift_Sent", giftSent.asDictionary(), 0);
        }).AddTo(root);

        cloudSaveManager.cloudSyncEvents
                .Subscribe(conflict => {
                   analytics.trackEvent("Sync_Conflict", conflict.asDictionary(), 0f);
                }).AddTo(root);
    }

    /// <summary>
    /// Returns the advertising ID, or "not found" when the call throws or returns null.
    /// </summary>
    string attributionId() {
        string id = null;
        try {
            id = AttributionID.GetAdId();
        } catch (Exception) {
            // we have to catch any exception for compatibility with
            // unity plugin in editor.
        }
        return id != null ? id : "not found";
    }

    void HarvestDone(BigDouble seeds) {
        // Each part is cast to float and clamped at zero before formatting. A numerator of 1.5
        // with an exponent of 12 gives "1.5" and "12".
        analytics.trackEvent("Harvest_Done", new Dictionary<string, string>() {
        {"GainedSeedsNumerator", Mathf.Max((float)seeds.numerator, 0f).ToString()},
        {"GainedSeedsExponent", Mathf.Max((float)seeds.exponent, 0f).ToString()}},
        0);
        // Plot earnings are reported before the harvest counters below are reset.
        trackPlotEarnings();
        // Starts the per-harvest counters and the harvest timer over for the next harvest.
        game.Player.TapsInHarvest = 0;
        game.Player.AdsInHarvest = 0;
        game.Player.LastHarvestTime = timeService.NowTicks();
        game.Player.MinutesSinceHarvest = 0;
    }

    void trackPlotEarnings() {
        Dictionary<string, string> props = new Dictionary<string, string>();
        foreach (KeyValuePair<string, GameObject> plotKv in game.Plots) {
            PlotManager pm = plotKv.Value.GetComponent<PlotManager>();
            // Profit for the plot's current production amount, divided by its ingredient ready
            // time, gives profit per second.
            BigDouble profitPerSecond = pm.profit(pm.State.ProductionAmount.Value) / (BigDouble)pm.IngredientReadyTime.Value;

            // Only the exponent is reported, so a profit of 2e6 per second gives "6". A
            // non-positive exponent becomes "0", and a plot without a farmer also reports "0".
            string expsPerSec = profitPerSecond.exponent > 0 ? profitPerSecond.exponent.ToString() : "0";
            if (!pm.State.Farmer.Value) {
                expsPerSec = "0";
            }

            // Dictionary.Add throws if two plots share a Data.Name, because the key is built from
            // that name.
            props.Add("Plot_" + pm.Data.Name + "ExpPerSec", expsPerSec);
        }
        // All plots go out in one event, with one property per plot.
        analytics.trackEvent("PlotExpsOnHarvest", props, 0);
    }
}

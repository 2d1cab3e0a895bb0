/*
 * Decides when to show a purchase offer and which bundle to offer, using a table of offers keyed
 * by product id. Two one-shot triggers call CreateOffer after a delay: leaving the sun menu after
 * claiming uses an id from GiveBundleIDAfterSun, and the first harvest with one plot unlocked uses
 * GiveBundleIDAfterHarvest. CreateOffer starts the player's offer timer and sets
 * CurrentOfferBundleID, whose subscription publishes the matching OfferData through CurrentOffer.
 * When OfferOn turns false, the bundle id resets to "none". All subscriptions are tied to the root
 * object's lifetime.
 */
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

public class OfferManager : IInitializable
{
    [Inject]
    GameService game;
    [Inject]
    PlayerData player;
    [Inject(Id = "Root")]
    GameObject root;

    public Dictionary<string, OfferData> Items;

    /// <summary>
    /// Holds no offer until the bundle-id subscription in Initialize assigns one.
    /// </summary>
    public ReactiveProperty<OfferData> CurrentOffer = Observable.Never<OfferData>().ToReactiveProperty();

    private float m_delayTimer;

    /// <summary>
    /// Zenject calls this injection method before Initialize, so Items is ready before any
    /// subscription can look up an offer.
    /// </summary>
    [Inject]
    private void Init()
    {
        Items = parseOfferData();
    }

    private static Dictionary<string, OfferData> parseOfferData()
    {
        var lines = TSVParser.parser.parseResource("offers").Skip(1);
        // Skip(1) drops the header; the columns are product id, duration, title key, text key and
        // thank-you key. Duplicate product ids make ToDictionary throw.
        var items = lines.Select(line => new OfferData(line[0], float.Parse(line[1]), line[2], line[3], line[4])).ToList();
        return items.ToDictionary(t => t.ProductID, t => t);
    }

    /// <summary>
    /// Take(1) makes each trigger fire at most once per Initialize. OfferOn is checked when the
    /// event arrives and again in CreateOffer after the delay, since an offer may have started
    /// meanwhile. The harvest trigger needs both the plot count and HarvestsDone to have emitted,
    /// and fires when the latest count change reported exactly one unlocked plot while harvests are
    /// above zero.
    /// </summary>
    public void Initialize ()
    {
        m_delayTimer = game.settings.OfferDelayAfterTrigger;
        // Debug builds wait only 3 seconds before creating an offer.
        if (game.settings.DebugBuild) { m_delayTimer = 3; }

        // User exits sun menu
        game.UI.MenuExits.Where(exit => exit.exitReason == "SunProfitsClaimed" && !game.OfferOn.Value)
            .Take(1).Delay(System.TimeSpan.FromSeconds(m_delayTimer))
            .Subscribe(_ => CreateOffer(GiveBundleIDAfterSun()))
            .AddTo(root);

        // User gets first harvest of first unlocked plot
        game.UnlockedPlots.ObserveCountChanged()
            .Select(count => count == 1)
            .CombineLatest(player.HarvestsDone, (firstUnlocked, harvests) => firstUnlocked && harvests > 0)
            .Where(firstUnlockedAndHarvested => firstUnlockedAndHarvested && !game.OfferOn.Value)
            .Take(1).Delay(System.TimeSpan.FromSeconds(m_delayTimer))
            .Subscribe(_ => CreateOffer(GiveBundleIDAfterHarvest()))
            .AddTo(root);

        // An id that is unknown or already owned zeroes the offer timer instead of being
        // published; "none" is the reset value and is ignored.
        game.Player.CurrentOfferBundleID
            .Where(bundleID => bundleID != "none")
            .Do(bundleID => Debuggable.debug(this, "setting current offer bundleID to " + bundleID))
            .Subscribe(bundleID => {
                    OfferData offer;
                    if (Items.TryGetValue(bundleID, out offer) && !game.Player.OwnedDurableBundleIDs.Contains(bundleID))
                    {
                        CurrentOffer.Value = offer;
                    }
                    else
                    {
                        game.Player.OfferTimer.Value = 0;
                    }
                })
            .AddTo(root);

        // Resets the id when the offer ends, so the next offer starts from "none".
        game.OfferOn
            .Where(offerOn => !offerOn)
            .Subscribe(_ => game.Player.CurrentOfferBundleID.Value = "none")
            .AddTo(root);
    }

    private void CreateOffer(string id, string debugMsg = "")
    {
        Debuggable.debug(this, "Check if there is a valid offer for " + id + debugMsg);
        OfferData offer;

        // An empty id from either Give method means there is nothing to offer; an id missing from
        // the table is ignored as well.
        if (!game.OfferOn.Value && !string.IsNullOrEmpty(id) && Items.TryGetValue(id, out offer))
        {
            // Start timer and set ID
            game.Player.OfferTimer.Value = offer.OfferDuration;
            // Force-notify makes the bundle-id subscription run even when the same id is set
            // again.
            game.Player.CurrentOfferBundleID.SetValueAndForceNotify(id);
        }
    }

    /// <summary>
    /// Branches are tried in order, and a placement is recorded as shown even if its bundle is
    /// already owned, so each fixed placement is used once. Nine plots also satisfy the seven-plot
    /// branch, so the nine-plot offer comes only on a later call, after the seven-plot placement is
    /// recorded. Only when all three fixed placements are recorded does a random roll, which always
    /// passes in debug builds, pick any unowned bundle from the table. Returns empty when nothing
    /// applies.
    /// </summary>
    private string GiveBundleIDAfterHarvest()
    {
        string bundleID = string.Empty;
        if (game.Player.MostPlotsUnlocked.Value >= 7 && !game.Player.OffersShown.Contains(OfferPlacement.afterPlotSevenHarvest))
        {
            game.Player.OffersShown.Add(OfferPlacement.afterPlotSevenHarvest);
            if (!game.Player.OwnedDurableBundleIDs.Contains(game.settings.BundleOfferedPlotSeven))
            {
                bundleID = game.settings.BundleOfferedPlotSeven;
            }
        }
        else if (game.Player.MostPlotsUnlocked.Value >= 9 && !game.Player.OffersShown.Contains(OfferPlacement.afterPlotNineHarvest))
        {
            game.Player.OffersShown.Add(OfferPlacement.afterPlotNineHarvest);
            if (!game.Player.OwnedDurableBundleIDs.Contains(game.settings.BundleOfferedPlotNine))
            {
                bundleID = game.settings.BundleOfferedPlotNine;
            }
        } 
        else if (game.Player.OffersShown.Contains(OfferPlacement.afterFirstSun) 
            && game.Player.OffersShown.Contains(OfferPlacement.afterPlotSevenHarvest) 
            && game.Player.OffersShown.Contains(OfferPlacement.afterPlotNineHarvest))
        {
            double pickNumber = GachaService.RandomDouble(0.0, 1.0);

            if (game.settings.ShowOfferAfterHarvestChance > pickNumber || game.settings.DebugBuild)
            {
                List<string> allIDsList = Items.Keys.ToList().Except(game.Player.OwnedDurableBundleIDs).ToList();
                if (allIDsList.Count > 0)
                {
                    var rand = GachaService.RandomNumber(0, allIDsList.Count);
                    bundleID = allIDsList.ElementAt(rand);
                }
            }
        }
        return bundleID;
    }

    /// <summary>
    /// Offers the configured bundle only the first time; the placement is recorded even if that
    /// bundle is owned.
    /// </summary>
    private string GiveBundleIDAfterSun()
    {
        string bundleID = string.Empty;
        if (!game.Player.OffersShown.Contains(OfferPlacement.afterFirstSun))
        {
            game.Player.OffersShown.Add(OfferPlacement.afterFirstSun);
            if (!game.Player.OwnedDurableBundleIDs.Contains(game.settings.BundleOfferedAfterSun))
            {
                bundleID = game.settings.BundleOfferedAfterSun;
            }
        }
        return bundleID;
    }

    /// <summary>
    /// Converts a JSON array of placement names; null gives an empty list and an unknown name makes
    /// Enum.Parse throw.
    /// </summary>
    public static List<OfferPlacement> JSONToOfferPlacements(JSONObject obj)
    {
        List<OfferPlacement> tempList = new List<OfferPlacement>();
        if (obj != null)
        {
            for (int i = 0; i < obj.Count; i++)
            {
                OfferPlacement place = (OfferPlacement)System.Enum.Parse(typeof(OfferPlacement), obj[i].str);

                tempList.Add(place);
            }
        }
        return tempList;
    }

    /// <summary>
    /// Reads each element's string value; null gives an empty list.
    /// </summary>
    public static List<string> JSONToOwnedDurableBundleIDs(JSONObject obj)
    {
        List<string> tempList = new List<string>();

        if (obj != null)
        {
            for (int i = 0; i < obj.Count; i++)
            {
                tempList.Add(obj[i].str);
            }
        }

        return tempList;
    }
}

/// <summary>
/// One offer table row; the Loc fields hold localization keys.
/// </summary>
public class OfferData
{
    public string ProductID;
    public float OfferDuration;
    public string LocTitle;
    public string LocText;
    public string LocThankYou;

    public OfferData(string id, float duration, string title, string text, string thanks)
    {
        ProductID = id;
        OfferDuration = duration;
        LocTitle = title;
        LocText = text;
        LocThankYou = thanks;
    }
}

/*
 * Holds the game's tunable values as serialized public fields with code defaults, plus a few
 * constants and getter-only properties. JSONToSettings builds a fresh instance in which each
 * listed field takes the value under its JSON key. When that value is absent, the field falls back
 * through a supplied function to the matching field of a defaults instance. Fields the loader does
 * not list, along with the constants and properties, are never read from JSON. FlurrySettings is
 * the nested key holder that the loader also fills.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;

[System.Serializable]
public class GameSettings : BaseSettings
{

    /// <summary>
    /// Constants are compile-time values that are baked into the code using them, so no JSON or
    /// serialized data can change them.
    /// </summary>
    public const long DATA_VERSION = 3L;
    public const long SAVE_FILE_VERSION = 2L;

    public const bool MANAGE_ANDROID_PERSISTENT_DATA_PATH = true;

    public const bool OVERRIDE_UTC_WITH_LOCAL_TIME = true;

    /// <summary>
    /// Getter-only properties like this one return fixed values and are not read from JSON.
    /// </summary>
    public string UnityAdsAppId
    {
        get { return "YOUR_UNITY_ADS_APP_ID"; }
    }

    public string AdColonyZoneId
    {
        get { return "YOUR_ADCOLONY_ZONE_ID"; }
    }

    public string AdColonyAppId
    {
        get { return "YOUR_ADCOLONY_APP_ID"; }
    }

    public string AdColonyAppVersion
    {
        get { return "version:1.0,store:google"; }
    }

    public int OmniataChannelConfigId
    {
        get { return 7; }        
    }

    /// <summary>
    /// Read on each access from the running app's bundle identifier rather than stored.
    /// </summary>
    public string AppsFlyerAppId
    {
        get {
            return Application.bundleIdentifier;
        }
    }      

    /// <summary>
    /// The public fields below are serialized with the object, and most of them can also be
    /// replaced through JSONToSettings.
    /// </summary>
    public bool DebugBuild = false;

    public bool SkipGachaBoxSequence = false;
    public bool GachaAlwaysFits = false;

    public int PlotAmount = 9;

    public int gemRewardForLevelUp = 15;

    public float PrestigeProfitMultiplierBasePercentage = 2f;

    public int PrestigePointFormulaDenominatorExp = 12;

    public float PrestigePointFormulaRoot = 0.37f;

    public int PrestigePointFormulaIntersect = 0;

    /// <summary>
    /// Chance values are floats read from JSON under the same names; their defaults range from
    /// 0.0004 to 0.6.
    /// </summary>
    public float GachaBoxOnHarvestSwipeChance = 0.02f;
    public float GachaBoxOnCollectSwipeChance = 0.0004f;
    public float GachaBoxOnAdWatchedChance = 0.6f;

    public int GachaBoxesWithGemPurchase = 3;

    public int GemsFromDuplicates = 3;
    /// <summary>
    /// Loaded from the JSON key GachaBoxesWithCoinPurchase, not from a key matching this field's
    /// name.
    /// </summary>
    public int CoinGachaMultiplier = 3;

    public int MinimumExponentForCashGachaPurchase = 19;

    public int PuzzleWidthUnlock = 2;
    public int PuzzleWidthBronze = 2;
    public int PuzzleWidthSilver = 3;
    public int PuzzleWidthGold = 3;
    public int PuzzleWidthPlatinum = 4;

    public int PieceWeightLegendary = 1;
    public int PieceWeightRare = 2;
    public int PieceWeightUncommon = 3;
    public int PieceWeightCommon = 4;

    /// <summary>
    /// JSONToSettings does not read these five bonus values, so a loaded instance always keeps
    /// these initializer values, whatever defaults holds.
    /// </summary>
    public int PercentBonusForBronze = 100;
    public int PercentBonusForSilver = 500;
    public int PercentBonusForGold = 2500;
    public int PercentBonusForPlatinum = 20000;
    public int AdditionalBonusForPlantinum = 60000;


    public float RainDuration = 14400f;
    public float MaxRainDuration = 115200f;
    public float RainBonusX = 2.0f;
    public float SunDuration = 20f;
    public float SunBonusX = 2.0f;
    public int MaxFriendFarmersPerPlot = 100;
    public float PayDayTime = 604800f;

    public float RudolfTime = 86400f;

    /// <summary>
    /// Not read by JSONToSettings: a loaded instance gets a fresh OmniataSettings with its
    /// initializer keys, not the one held by defaults.
    /// </summary>
    public OmniataSettings Omniata = new OmniataSettings();

    /// <summary>
    /// Loaded through a nested object initializer, which sets the two keys on the FlurrySettings
    /// this field already creates instead of replacing that object.
    /// </summary>
    public FlurrySettings Flurry = new FlurrySettings();

    public string BundleOfferedAfterSun = "com.selnevan.boots.bundle1";
    public string BundleOfferedPlotSeven = "com.selnevan.boots.bundle2";
    public string BundleOfferedPlotNine = "com.selnevan.boots.bundle3";

    public float OfferDelayAfterTrigger = 30;
    public float ShowOfferAfterHarvestChance = .2f;

    /// <summary>
    /// These minimums are longs, so they can hold values beyond int range; the defaults are
    /// 150000000 coins and 200 seeds.
    /// </summary>
    public long OfferMinCoins = 150000000;
    public long OfferMinSeeds = 200;

    public long GiftMinCoins = 1000;
    public long GiftMinSeeds = 3;

    /// <summary>
    /// 24 * 60 * 60 is a constant int expression, 86400, widened to float; by default both
    /// cooldowns equal RudolfTime.
    /// </summary>
    public float GiftingPopupCooldown = 24 * 60 * 60;
    public float GiftSendCooldown = 24 * 60 * 60;

    public string MinimumSupportedVersionIos = "1.0.1";
    public string MinimumSupportedVersionAndroid = "1.2";

    /// <summary>
    /// The cross-promotion settings are a single app string, a store flag, a duration and a list,
    /// and JSON can override all four.
    /// </summary>
    public string XPromotedApp = "BUILDAWAY";

    public bool XPromoDirectToAppStore = false;

    public float XPromoDuration = 30f;

    /// <summary>
    /// Each instance starts with its own three-entry list.
    /// </summary>
    public List<string> XPromotedApps = new List<string> { "BA", "CA", "SA" };

    public string FacebookPage = "https://www.facebook.com/farmawaygame/";

	public string CloudSyncUrl = "https://cloudsync.example/";

    public string FacebookAppId = "YOUR_FACEBOOK_APP_ID";


    public int NonUniquePieceCollisionRetries = 1;

    public string IosUpdateUrl = "itms-apps://itunes.apple.com/app/id1018795567";

    public string AndroidUpdateUrl = "market://details?id=com.selnevan.boots";


    /// <summary>
    /// Returns the Android value on every platform; MinimumSupportedVersionIos is not consulted
    /// here.
    /// </summary>
    public string MinimumSupportedVersion {
        get {
            return MinimumSupportedVersionAndroid;
        }
    }

    /// <summary>
    /// Only reads defaults and never changes it. Each listed field reads its JSON key and, through
    /// the lambda, falls back to the same field of defaults.
    /// </summary>
    public static GameSettings JSONToSettings(JSONObject j, GameSettings defaults)
    {
        // Fields left out of this initializer keep the class's own initializer values, not those
        // of defaults. XPromotedApps is built by taking the str of each element in the JSON list.
        return new GameSettings
        {
            DebugBuild = j.asBool("DebugBuild", () => defaults.DebugBuild),
            SkipGachaBoxSequence = j.asBool("SkipGachaBoxSequence", () => defaults.SkipGachaBoxSequence),
            GachaAlwaysFits = j.asBool("GachaAlwaysFits", () => defaults.GachaAlwaysFits),

            PlotAmount = j.asInt("PlotAmount", () => defaults.PlotAmount),

            gemRewardForLevelUp = j.asInt("gemRewardForLevelUp", () => defaults.gemRewardForLevelUp),

            PrestigeProfitMultiplierBasePercentage = j.asFloat("PrestigeProfitMultiplierBasePercentage", () => defaults.PrestigeProfitMultiplierBasePercentage),
            PrestigePointFormulaDenominatorExp = j.asInt("PrestigePointFormulaDenominatorExp", () => defaults.PrestigePointFormulaDenominatorExp),
            PrestigePointFormulaRoot = j.asFloat("PrestigePointFormulaRoot", () => defaults.PrestigePointFormulaRoot),
            PrestigePointFormulaIntersect = j.asInt("PrestigePointFormulaIntersect", () => defaults.PrestigePointFormulaIntersect),

            GachaBoxOnHarvestSwipeChance = j.asFloat("GachaBoxOnHarvestSwipeChance", () => defaults.GachaBoxOnHarvestSwipeChance),
            GachaBoxOnCollectSwipeChance = j.asFloat("GachaBoxOnCollectSwipeChance", () => defaults.GachaBoxOnCollectSwipeChance),
            GachaBoxOnAdWatchedChance = j.asFloat("GachaBoxOnAdWatchedChance", () => defaults.GachaBoxOnAdWatchedChance),

            GachaBoxesWithGemPurchase = j.asInt("GachaBoxesWithGemPurchase", () => defaults.GachaBoxesWithGemPurchase),

            GemsFromDuplicates = j.asInt("GemsFromDuplicates", () => defaults.GemsFromDuplicates),

            CoinGachaMultiplier = j.asInt("GachaBoxesWithCoinPurchase", () => defaults.CoinGachaMultiplier),

            MinimumExponentForCashGachaPurchase = j.asInt("MinimumExponentForCashGachaPurchase", () => defaults.MinimumExponentForCashGachaPurchase),

            PuzzleWidthUnlock = j.asInt("PuzzleWidthUnlock", () => defaults.PuzzleWidthUnlock),
            PuzzleWidthBronze = j.asInt("PuzzleWidthBronze", () => defaults.PuzzleWidthBronze),
            PuzzleWidthSilver = j.asInt("PuzzleWidthSilver", () => defaults.PuzzleWidthSilver),
            PuzzleWidthGold = j.asInt("PuzzleWidthGold", () => defaults.PuzzleWidthGold),
            PuzzleWidthPlatinum = j.asInt("PuzzleWidthPlatinum", () => defaults.PuzzleWidthPlatinum),

            PieceWeightLegendary = j.asInt("PieceWeightLegendary", () => defaults.PieceWeightLegendary),
            PieceWeightRare = j.asInt("PieceWeightRare", () => defaults.PieceWeightRare),
            PieceWeightUncommon = j.asInt("PieceWeightUncommon", () => defaults.PieceWeightUncommon),
            PieceWeightCommon = j.asInt("PieceWeightCommon", () => defaults.PieceWeightCommon),

            RainDuration = j.asFloat("RainDuration", () => defaults.RainDuration),
            MaxRainDuration = j.asFloat("MaxRainDuration", () => defaults.MaxRainDuration),
            RainBonusX = j.asFloat("RainBonusX", () => defaults.RainBonusX),

            SunDuration = j.asFloat("SunDuration", () => defaults.SunDuration),
            SunBonusX = j.asFloat("SunBonusX", () => defaults.SunBonusX),

            MaxFriendFarmersPerPlot = j.asInt("MaxFriendFarmersPerPlot", () => defaults.MaxFriendFarmersPerPlot),
                                      
            PayDayTime = j.asFloat("PayDayTime", () => defaults.PayDayTime),
 
            RudolfTime = j.asFloat("RudolfTime", () => defaults.RudolfTime),

            Flurry = { 
                FlurryIosApiKey = j.asString("FlurryIosApiKey", () => defaults.Flurry.FlurryIosApiKey),
                FlurryAndroidApiKey = j.asString("FlurryAndroidApiKey", () => defaults.Flurry.FlurryAndroidApiKey)
            },

            BundleOfferedAfterSun = j.asString("BundleOfferedAfterSun", () => defaults.BundleOfferedAfterSun),
            BundleOfferedPlotSeven = j.asString("BundleOfferedPlotSeven", () => defaults.BundleOfferedPlotSeven),
            BundleOfferedPlotNine = j.asString("BundleOfferedPlotNine", () => defaults.BundleOfferedPlotNine),
            OfferDelayAfterTrigger = j.asFloat("OfferDelayAfterTrigger", () => defaults.OfferDelayAfterTrigger),

            ShowOfferAfterHarvestChance = j.asFloat("ShowOfferAfterHarvestChance", () => defaults.ShowOfferAfterHarvestChance),

            OfferMinCoins = j.asLong("OfferMinCoins", () => defaults.OfferMinCoins),
            OfferMinSeeds = j.asLong("OfferMinSeeds", () => defaults.OfferMinSeeds),

            GiftMinCoins = j.asLong("GiftMinCoins", () => defaults.GiftMinCoins),
            GiftMinSeeds = j.asLong("GiftMinSeeds", () => defaults.GiftMinSeeds),

            GiftingPopupCooldown = j.asFloat("GiftingPopupCooldown", () => defaults.GiftingPopupCooldown),
            GiftSendCooldown = j.asFloat("GiftSendCooldown", () => defaults.GiftSendCooldown),

            MinimumSupportedVersionIos = j.asString("MinimumSupportedVersionIos", () => defaults.MinimumSupportedVersionIos),
            MinimumSupportedVersionAndroid = j.asString("MinimumSupportedVersionAndroid", () => defaults.MinimumSupportedVersionAndroid),

            XPromotedApp = j.asString("XPromotedApp", () => defaults.XPromotedApp),
            XPromoDirectToAppStore = j.asBool("XPromoDirectToAppStore", () => defaults.XPromoDirectToAppStore),
            XPromoDuration = j.asFloat("XPromoDuration", () => defaults.XPromoDuration),
            XPromotedApps = j.asCustom("XPromotedApps", a => a.list.Select(app => app.str).ToList(), () => defaults.XPromotedApps),

            FacebookPage = j.asString("FacebookPage", () => defaults.FacebookPage),

            IosUpdateUrl = j.asString("IosUpdateUrl", () => defaults.IosUpdateUrl),
            AndroidUpdateUrl = j.asString("AndroidUpdateUrl", () => defaults.AndroidUpdateUrl),

            CloudSyncUrl = j.asString("CloudSyncUrl", () => defaults.CloudSyncUrl),

            FacebookAppId = j.asString("FacebookAppId", () => defaults.FacebookAppId),

            NonUniquePieceCollisionRetries = j.asInt("NonUniquePieceCollisionRetries", () => defaults.NonUniquePieceCollisionRetries),
        };
    }
}


/// <summary>
/// Holds the two platform analytics keys, which JSONToSettings fills from JSON keys of the same
/// names.
/// </summary>
public class FlurrySettings
{
    public string FlurryIosApiKey = "YOUR_FLURRY_IOS_API_KEY";
    public string FlurryAndroidApiKey = "YOUR_FLURRY_ANDROID_API_KEY";
}

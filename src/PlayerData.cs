/*
 * Holds one player's saved state: currencies, progress counters, timers, offer and
 * durable-purchase state, and gift data, with reactive properties for values that UI code
 * subscribes to. The constructor sets every starting value, using sentinels such as "none" for no
 * current offer or permission asked, -1 for some counters and timers, and 1 for multipliers. Two
 * static helpers work on a loaded player: one shifts stored timestamps by a cloud-save offset, the
 * other turns experience into a level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using Big;

public class PlayerData : BaseData
{
	public long LastHarvestTime;
	public long MinutesSinceHarvest;

	public ReactiveProperty<BigDouble> CoinGachaPrice;
	public ReactiveProperty<int> UnopenedNormalGachaBoxes;
	public ReactiveProperty<int> gemBonusMultiplier;
	public ReactiveProperty<int> HarvestsDone;
	public ReactiveProperty<int> MostPlotsUnlocked;
	public ReactiveProperty<float> Experience;
	public ReactiveProperty<BigDouble> PrestigePoints;
	public BigDouble CumulativePrestigePoints;
	public ReactiveProperty<BigDouble> GenerationLifeTimeEarnings;
	public ReactiveProperty<BigDouble> Money;
	public BigDouble SessionEarnings;
	public ReactiveProperty<BigDouble> LifetimeEarnings;
	public ReactiveProperty<int> LTEDigits;
	public ReactiveProperty<BigDouble> Gems;
	public BigDouble CumulativeGems;

	public Dictionary<string,PlotState> FarmState;

	public ReactiveCollection<CardData> CardDatas;
	public ReactiveCollection<UpgradeItem> CashUpgradeItems;
	public ReactiveCollection<UpgradeItem> SeedUpgradeItems;
	public ReactiveCollection<string> UnlockedAchievementIDs;
	public ReactiveCollection<string> UnlockedGoldenItemIDs;

	public Dictionary<string, FriendFarmer> FriendFarmers;

	public ReactiveProperty<float> RainTimer;
	public ReactiveProperty<float> SunTimer;
	public ReactiveProperty<float> FixHarvestTimer;
	public ReactiveProperty<float> PayDayTimer;
	public ReactiveProperty<float> RudolfTimer;

	public bool ShowHarvestEndEvent;

	public int AdsInHarvest;

	public int TapsInSession;
	public int TapsInHarvest;
	public int TapsInLifetime;

	public int InvitesSent;

	public ReactiveProperty<int> PlayerGoalStep;
	public ReactiveProperty<int> MegaPlayerGoalStep;
	public ReactiveProperty<int> PlayerGoalsCompleted;
	public ReactiveProperty<int> LifetimeShoeboxes;

	public List<string> CurrentPlotNames;
	public List<string> NonDefaultPlotsDiscoveredThisSeason;

	public bool AchievementServicePermissionState;
	public string AchievementPermissionAskedVersion;

	public List<OfferPlacement> OffersShown;
	public ReactiveProperty<float> OfferTimer;
	/// <summary>
	/// "none" means no current offer; OfferUIManager checks for this value before fetching prices.
	/// </summary>
	public ReactiveProperty<string> CurrentOfferBundleID;
	public List<string> OwnedDurableBundleIDs;
	public ReactiveProperty<float> DurableSunBonusMultiplier;
	public ReactiveProperty<float> DurableCloudBonusMultiplier;
	public float DurableShoeboxFromAdChance; //-1 default for null
	public ReactiveProperty<float> DurableMarketSeedMultiplier;
	public ReactiveProperty<float> DurableOfflineCoinMultiplier;

	public int LifeTimeGiftsSent;
	public int LifeTimeGiftsOpened;
	public long GiftsPopUpTimeStamp;
	public List<string> MoleGiftsOpened;

	/// <summary>
	/// nowTicks goes to the base class and also starts the harvest clock, so a new player counts
	/// from creation.
	/// </summary>
	public PlayerData(long nowTicks)
		:base(nowTicks)
	{
		LastHarvestTime = nowTicks;
		MinutesSinceHarvest = 0;
		CoinGachaPrice = new ReactiveProperty<BigDouble>( (BigDouble)0 );
		UnopenedNormalGachaBoxes = new ReactiveProperty<int>(0);
		gemBonusMultiplier = new ReactiveProperty<int>( 1 );
		HarvestsDone = new ReactiveProperty<int>(0);
		MostPlotsUnlocked = new ReactiveProperty<int>(0);
		Experience = new ReactiveProperty<float>(0);
		PrestigePoints = new ReactiveProperty<BigDouble>((BigDouble)0);
		CumulativePrestigePoints = new BigDouble(0.0);
		Money = new ReactiveProperty<BigDouble>( (BigDouble)0 );
		Gems = new ReactiveProperty<BigDouble>( (BigDouble)0 );
		CumulativeGems = new BigDouble (0.0);
		GenerationLifeTimeEarnings = new ReactiveProperty<BigDouble>( (BigDouble)0 );
		SessionEarnings = new BigDouble (0.0);
		LifetimeEarnings = new ReactiveProperty<BigDouble>( (BigDouble)0 );
		LTEDigits = new ReactiveProperty<int>( 0 );
		FarmState = new Dictionary<string, PlotState> ();
		SeedUpgradeItems = new ReactiveCollection<UpgradeItem> ();
		CashUpgradeItems = new ReactiveCollection<UpgradeItem> ();
		CardDatas = new ReactiveCollection<CardData> ();
		UnlockedAchievementIDs = new ReactiveCollection<string>();
		UnlockedGoldenItemIDs = new ReactiveCollection<string> ();
		FriendFarmers = new Dictionary<string, FriendFarmer> ();
		RainTimer = new ReactiveProperty<float> (0f);
		SunTimer = new ReactiveProperty<float>(0f);
		FixHarvestTimer = new ReactiveProperty<float>(0f);
		// Starts at -1, while the other timers start at 0.
		PayDayTimer = new ReactiveProperty<float>(-1f);
		RudolfTimer = new ReactiveProperty<float>(0f);
		ShowHarvestEndEvent = false;
		AdsInHarvest = 0;
		TapsInSession = 0;
		TapsInHarvest = 0;
		TapsInLifetime = 0;
		InvitesSent = 0;
		// Starts at -1, while MegaPlayerGoalStep starts at 0.
		PlayerGoalStep = new ReactiveProperty<int> (-1);
		MegaPlayerGoalStep = new ReactiveProperty<int> (0);
		PlayerGoalsCompleted = new ReactiveProperty<int> (0);
		LifetimeShoeboxes = new ReactiveProperty<int> (0);
		CurrentPlotNames = new List<string> ();
		NonDefaultPlotsDiscoveredThisSeason = new List<string> ();
		AchievementServicePermissionState = false;
		AchievementPermissionAskedVersion = "none";
		OffersShown = new List<OfferPlacement> ();
		// Created without an initial value, so it holds 0f.
		OfferTimer = new ReactiveProperty<float> ();
		CurrentOfferBundleID = new ReactiveProperty<string> ("none");
		OwnedDurableBundleIDs = new List<string>();
		DurableSunBonusMultiplier = new ReactiveProperty<float> (1f);
		DurableCloudBonusMultiplier = new ReactiveProperty<float> (1f);
		DurableShoeboxFromAdChance = -1f;
		DurableMarketSeedMultiplier = new ReactiveProperty<float> (1f);
		DurableOfflineCoinMultiplier = new ReactiveProperty<float> (1f);
		LifeTimeGiftsSent = 0;
		LifeTimeGiftsOpened = 0;
		GiftsPopUpTimeStamp = 0L;
		MoleGiftsOpened = new List<string> ();
	}

	/// <summary>
	/// Mutates the given instance in place and returns it, moving every plot's FarmingStarted back
	/// by offset ticks.
	/// </summary>
	public static BaseData CloudSaveOffsetAdjuster(long offset, BaseData baseData)
	{
		PlayerData player = baseData as PlayerData;
		foreach (var item in player.FarmState.Values) 
		{
			item.FarmingStarted.Value = new DateTime (item.FarmingStarted.Value.Ticks - offset);
		}
		foreach (var item in player.FriendFarmers.Values) {
			// A gift stamp is shifted only when it exceeds the offset; e.g. 500 with offset 200
			// becomes 300, while 150 stays 150.
			if (item.GiftTimeStamp > offset)
				item.GiftTimeStamp -= offset;
		}
		return player;
	}

	/// <summary>
	/// Counts leading levels whose threshold is at most the player's XP, so the list must be in
	/// ascending order; e.g. thresholds 0, 100, 250 with XP 120 give 2, and a first threshold above
	/// the XP gives 0.
	/// </summary>
	public static int GetXpLevel( PlayerData player , List<PlayerXpLevel> xpLevels)
	{
		float xp = player.Experience.Value;
		return xpLevels.TakeWhile ( xpl => xpl.level <= xp ).ToArray ().Length;
	}
}

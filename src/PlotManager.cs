using System;
using System.Collections.Generic;
using System.Linq;
using Big;
using UnityEngine;
using UniRx;
using Zenject;

/// <summary>
/// One plot of the farm (the Plot prefab). An unlocked plot grows its crop in rounds of
/// IngredientReadyTime seconds; a round ripens one crop, or RainBonusCrop crops while it rains.
/// The farmer sells every crop as it ripens; without a farmer the ripe crop waits on the plot, and
/// the plot grows no further, until a collect swipe sells it. Time away piles crop up on the plot
/// (accumulatedProfit) for the player to collect. A crop sells for BaseProfit per planted stack,
/// times the milestone and upgrade boosters, the seeds' bonus, the crop's mastery and the sun.
/// </summary>
public class PlotManager : MonoBehaviour {

	[Inject]
	private GameService game;

	[Inject]
	private TimeService timeService;

	[Inject]
	private FacebookService facebook;

	public PlotData Data { get; private set; }
	public PlotState State { get; private set; }

	/// <summary>
	/// The unlock price while locked; otherwise the price of the stacks one planting purchase buys.
	/// </summary>
	public ReactiveProperty<BigDouble> StackPrice { get; private set; }

	/// <summary>
	/// How many stacks one planting purchase buys: 1, 10, or as many as the money pays (at least 1),
	/// following GameService.CurrentUpgradeStep.
	/// </summary>
	public ReactiveProperty<int> StackAmount { get; private set; }

	public ReactiveProperty<float> IngredientReadyTime { get; private set; }

	/// <summary>
	/// What the crop waiting on the plot sells for.
	/// </summary>
	public ReactiveProperty<BigDouble> accumulatedProfit { get; private set; }

	private List<Booster> m_upgradeBoosters;
	private float m_progress;
	private bool m_active;

	public void SetupFarm(PlotData data, PlotState state) {
		Data = data;
		State = state;

		m_upgradeBoosters = game.Player.CashUpgradeItems.Concat(game.Player.SeedUpgradeItems)
			.Where(item => item.PlotName() == data.Name)
			.Select(item => item.booster)
			.ToList();

		IngredientReadyTime = new ReactiveProperty<float>(readyTime());
		StackAmount = new ReactiveProperty<int>(1);
		StackPrice = new ReactiveProperty<BigDouble>(data.Economy.IngredientUnlockPrice);
		accumulatedProfit = new ReactiveProperty<BigDouble>(new BigDouble(0));

		// The round that was growing when the game was saved goes on where it was.
		if (game.Player.LastSaved > 0) {
			float grown = (float)new TimeSpan(game.Player.LastSaved - state.FarmingStarted.Value.Ticks).TotalSeconds;
			m_progress = Mathf.Clamp(grown / IngredientReadyTime.Value, 0f, 0.99f);
		}

		State.ProductionAmount.Select(_ => 0)
			.Merge(game.CurrentCashUpgrades.currentCutTimeMultiplier.Select(_ => 0))
			.Merge(game.CurrentSeedUpgrades.currentCutTimeMultiplier.Select(_ => 0))
			.Subscribe(_ => IngredientReadyTime.Value = readyTime())
			.AddTo(this);

		State.ProductionAmount.Select(_ => 0)
			.Merge(State.Locked.Select(_ => 0))
			.Merge(game.Player.Money.Select(_ => 0))
			.Merge(game.CurrentUpgradeStep.Select(_ => 0))
			.Subscribe(_ => updateStackPrice())
			.AddTo(this);

		State.AccumulatedCrop.Select(_ => 0)
			.Merge(State.ProductionAmount.Select(_ => 0))
			.Merge(game.Player.PrestigePoints.Select(_ => 0))
			.Merge(game.CurrentCashUpgrades.currentProfitMultiplier.Select(_ => 0))
			.Merge(game.CurrentSeedUpgrades.currentProfitMultiplier.Select(_ => 0))
			.Subscribe(_ => accumulatedProfit.Value = profit(State.AccumulatedCrop.Value))
			.AddTo(this);

		game.UI.CollectSwipes
			.Where(plotName => plotName == Data.Name)
			.Subscribe(_ => Collect())
			.AddTo(this);
	}

	void Update() {
		if (!m_active || State.Locked.Value || State.ProductionAmount.Value <= 0f) {
			return;
		}
		bool farmer = State.Farmer.Value;
		if (!farmer && State.AccumulatedCrop.Value > 0f) {
			return; // the ripe crop waits for its swipe
		}

		m_progress += Time.deltaTime / IngredientReadyTime.Value;
		if (m_progress < 1f) {
			return;
		}

		float rounds = farmer ? Mathf.Floor(m_progress) : 1f;
		m_progress = farmer ? m_progress - rounds : 0f;
		float crop = rounds * game.RainBonusCrop();
		if (farmer) {
			sell(crop, "Farmer");
		} else {
			State.AccumulatedCrop.Value += crop;
		}
		markRoundStart();
	}

	void OnDestroy() {
		game.UnlockedPlots.Remove(this);
	}

	/// <summary>
	/// A tap on the plot: a locked plot starts the choice of its crop.
	/// </summary>
	public void OnMouseDown() {
		if (State.Locked.Value) {
			game.StartCropSelection(this);
		}
	}

	/// <summary>
	/// A tap on the plot's friend-farmer spot asks Facebook friends to farm here.
	/// </summary>
	public void AddFriendFarmerClicked() {
		if (State.FriendFarmers.Count < game.settings.MaxFriendFarmersPerPlot) {
			facebook.onAddFriendFarmerClicked(this);
		}
	}

	public void Unlock() {
		this.debug("Unlock " + Data.Name);
		State.Locked.Value = false;
		State.AccumulatedCrop.Value = 0f;
		m_progress = 0f;
		markRoundStart();
		game.PlayerXp.AddExperience(PlayerXp.XpPerUnlock);
	}

	public void ActivateFarm() {
		m_active = true;
		if (!game.UnlockedPlots.Any(pm => pm == this)) {
			game.UnlockedPlots.Add(this);
		}
	}

	public void AddToProduction(int stacks) {
		State.ProductionAmount.Value += stacks;
		game.PlayerXp.AddExperience(stacks * PlayerXp.XpPerStack);
	}

	public void AddCashUpgrade(UpgradeItem item) {
		addBooster(item.booster);
	}

	public void AddSeedUpgrade(UpgradeItem item) {
		addBooster(item.booster);
	}

	private void addBooster(Booster booster) {
		if (booster.BoosterType == BoosterType.farmer) {
			State.Farmer.Value = true;
		}
		m_upgradeBoosters.Add(booster);
		IngredientReadyTime.Value = readyTime();
		accumulatedProfit.Value = profit(State.AccumulatedCrop.Value);
	}

	/// <summary>
	/// The crop that time grows on this plot: time / IngredientReadyTime rounds, the time with rain
	/// counting RainBonusCrop times. Without a farmer one crop ripens at most and only while none
	/// waits.
	/// </summary>
	public float CalculateProductionRounds(float time, float timeWithRain) {
		if (State.Locked.Value || State.ProductionAmount.Value <= 0f || time <= 0f) {
			return 0f;
		}
		float rain = timeWithRain > 0f ? game.RainBonusCrop() : 1f;
		float rounds = (time + Mathf.Min(timeWithRain, time) * (rain - 1f)) / IngredientReadyTime.Value;
		if (State.Farmer.Value) {
			return rounds;
		}
		return State.AccumulatedCrop.Value <= 0f && m_progress + rounds >= 1f ? rain : 0f;
	}

	/// <summary>
	/// What crops sell for, without the sun.
	/// </summary>
	public BigDouble profit(float crops) {
		if (crops <= 0f || State.Locked.Value) {
			return new BigDouble(0);
		}
		double multiplier = (double)crops * State.ProductionAmount.Value
			* boosterProduct(BoosterType.profit)
			* game.CurrentCashUpgrades.currentProfitMultiplier.Value
			* game.CurrentSeedUpgrades.currentProfitMultiplier.Value
			* masteryMultiplier();
		return Data.Economy.BaseProfit * multiplier * game.PrestigeMultiplier(game.Player.PrestigePoints.Value);
	}

	/// <summary>
	/// Time away: the crop grown, times the durable offline bonus, piles up on the plot.
	/// </summary>
	public void AdvanceFarmingRounds(float time, float timeWithRain) {
		float crop = CalculateProductionRounds(time, timeWithRain) * game.Player.DurableOfflineCoinMultiplier.Value;
		if (crop <= 0f) {
			return;
		}
		if (!State.Farmer.Value) {
			m_progress = 0f;
			markRoundStart();
		}
		State.AccumulatedCrop.Value += crop;
	}

	/// <summary>
	/// A bought time skip: the farmer sells at once what the time grows; without a farmer the crop
	/// ripens on the plot.
	/// </summary>
	public void TimeSkip(float time) {
		if (State.Farmer.Value) {
			sell(CalculateProductionRounds(time, 0f), "TimeSkip");
		} else {
			AdvanceFarmingRounds(time, 0f);
		}
	}

	/// <summary>
	/// The crop waiting on the plot is sold.
	/// </summary>
	public void Collect() {
		float crop = State.AccumulatedCrop.Value;
		if (crop <= 0f) {
			return;
		}
		State.AccumulatedCrop.Value = 0f;
		sell(crop, "Collect");
		if (!State.Farmer.Value) {
			m_progress = 0f;
			markRoundStart();
		}
	}

	/// <summary>
	/// Sold crop pays coins; during the sun it pays sun times as much into the sun profit that the
	/// player claims when the sun ends.
	/// </summary>
	private void sell(float crop, string how) {
		if (crop <= 0f) {
			return;
		}
		BigDouble coins = profit(crop) * game.SunBonusMultiplier();
		if (game.SunEventOn.Value) {
			game.GainSunFunds(coins);
		} else {
			game.GainFunds(coins, GameService.CurrencyType.coin, how, Data.Name);
		}
	}

	/// <summary>
	/// The next milestone above the planted stacks; none after the last.
	/// </summary>
	public IObservable<MileStone> NextMileStone() {
		return State.ProductionAmount
			.Select(amount => Data.Economy.MileStones.FirstOrDefault(m => m.Amount > amount))
			.Where(m => m != null);
	}

	/// <summary>
	/// How far the planted stacks have come from the last milestone to the next, 0 to 1.
	/// </summary>
	public IObservable<float> NextMileStoneObs() {
		return State.ProductionAmount.Select(amount => {
			var next = Data.Economy.MileStones.FirstOrDefault(m => m.Amount > amount);
			if (next == null) {
				return 1f;
			}
			var last = Data.Economy.MileStones.LastOrDefault(m => m.Amount <= amount);
			float from = last == null ? 0f : last.Amount;
			return (amount - from) / (next.Amount - from);
		});
	}

	private float readyTime() {
		return Data.Economy.IngredientReadyTime / (boosterProduct(BoosterType.cutTime)
			* game.CurrentCashUpgrades.currentCutTimeMultiplier.Value
			* game.CurrentSeedUpgrades.currentCutTimeMultiplier.Value);
	}

	/// <summary>
	/// The boosters of the milestones reached and of this plot's own upgrades, multiplied.
	/// </summary>
	private float boosterProduct(BoosterType type) {
		float product = 1f;
		foreach (var m in Data.Economy.MileStones) {
			if (m.Amount <= State.ProductionAmount.Value && m.Booster.BoosterType == type) {
				product *= m.Booster.Multiplier;
			}
		}
		foreach (var b in m_upgradeBoosters) {
			if (b.BoosterType == type) {
				product *= b.Multiplier;
			}
		}
		return product;
	}

	/// <summary>
	/// The crop's mastery card adds its level's percent to the profit; every platinum level past the
	/// first adds more.
	/// </summary>
	private double masteryMultiplier() {
		var card = game.Player.CardDatas.FirstOrDefault(c => c.IngredientName == Data.Name);
		if (card == null) {
			return 1.0;
		}
		var s = game.settings;
		switch (card.CardLevels.Value) {
		case CardLevel.Bronze:
			return 1.0 + s.PercentBonusForBronze / 100.0;
		case CardLevel.Silver:
			return 1.0 + s.PercentBonusForSilver / 100.0;
		case CardLevel.Gold:
			return 1.0 + s.PercentBonusForGold / 100.0;
		case CardLevel.Platinum:
			return 1.0 + (s.PercentBonusForPlatinum + (double)s.AdditionalBonusForPlantinum * Math.Max(0, card.PlatinumLevels.Value - 1)) / 100.0;
		default:
			return 1.0;
		}
	}

	private void updateStackPrice() {
		if (State.Locked.Value) {
			StackAmount.Value = 1;
			StackPrice.Value = Data.Economy.IngredientUnlockPrice;
			return;
		}
		int stacks = 1;
		switch (game.CurrentUpgradeStep.Value) {
		case GameService.UpgradeStep.Ten:
			stacks = 10;
			break;
		case GameService.UpgradeStep.Max:
			stacks = affordableStacks(game.Player.Money.Value);
			break;
		}
		StackAmount.Value = stacks;
		StackPrice.Value = priceOfStacks(stacks);
	}

	/// <summary>
	/// The next stack costs BasePrice × PriceGrowth^(stacks planted − 1); n stacks cost the sum of
	/// that geometric row.
	/// </summary>
	private BigDouble priceOfStacks(int stacks) {
		double growth = Data.Economy.PriceGrowth;
		BigDouble next = Data.Economy.BasePrice * growthPow(State.ProductionAmount.Value - 1f);
		return next * (growthPow(stacks) - 1) / (growth - 1.0);
	}

	/// <summary>
	/// The most stacks the money pays, at least 1: n = log(money × (growth − 1) / next + 1) / log(growth).
	/// </summary>
	private int affordableStacks(BigDouble money) {
		double growth = Data.Economy.PriceGrowth;
		BigDouble next = Data.Economy.BasePrice * growthPow(State.ProductionAmount.Value - 1f);
		BigDouble ratio = money * (growth - 1.0) / next + 1;
		int stacks = (int)Math.Min(100000.0, Math.Floor(log10(ratio) / Math.Log10(growth)));
		if (stacks > 1 && priceOfStacks(stacks) > money) {
			stacks--;
		}
		return Math.Max(1, stacks);
	}

	/// <summary>
	/// PriceGrowth^power, kept as a power of ten so that many stacks do not overflow.
	/// </summary>
	private BigDouble growthPow(double power) {
		double exponent = power * Math.Log10(Data.Economy.PriceGrowth);
		double whole = Math.Floor(exponent);
		return BigDouble.create(Math.Pow(10.0, exponent - whole), (long)whole);
	}

	private static double log10(BigDouble value) {
		double numerator = value.numerator;
		return numerator <= 0.0 ? 0.0 : Math.Log10(numerator) + (double)value.exponent;
	}

	private void markRoundStart() {
		long grown = (long)(m_progress * IngredientReadyTime.Value * TimeSpan.TicksPerSecond);
		State.FarmingStarted.Value = new DateTime(timeService.NowTicks() - grown);
	}
}

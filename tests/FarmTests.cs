/*
 * Plays whole game sessions through taps and waits to check the farm economy. It covers collecting
 * a ripe crop, farmer sales under rain and sun, and stack prices that rise 7% per stack. It also
 * covers paying to unlock plots, upgrades bought with coins and seeds, the harvest that turns
 * earnings into seeds, offline earnings, and tutorial goals with level-up gems. Unlock and Plot
 * wrap the UI paths, and D turns BigDouble values into doubles for comparison.
 */
using System.Globalization;
using System.Linq;
using Big;
using Xunit;

public class FarmTests : GameTest
{
	const string Panel = "HUD/UpgradeMenu/UpgradePanelParent/UpgradePanel1";

	PlotManager Plot(string crop) { return Game.Plots[crop].GetComponent<PlotManager>(); }

	/// <summary>The player taps the locked plot and picks its crop on the card.</summary>
	void Unlock(string crop)
	{
		Run("tap Farm/Plots/" + crop + " PlotManager.OnMouseDown", "wait 0.2",
			"tap HUD/ChooseCropMenu/cardContainer/Card" + crop + " Button.OnPointerClick", "wait 0.2");
	}

	/// <summary>
	/// Converts through BigDouble's ToString(6) text, parsed with the invariant culture so the
	/// decimal point reads the same in every locale.
	/// </summary>
	static double D(BigDouble v) { return double.Parse(v.ToString(6), CultureInfo.InvariantCulture); }

	[Fact]
	public void ARipeCropWaitsForTheCollectSwipe()
	{
		Start();
		Unlock("Carrots");
		Run("wait 3");
		Assert.Equal(1f, Plot("Carrots").State.AccumulatedCrop.Value); // one ripe crop waits, growth stops
		Assert.Equal(0, Player.Money.Value.ToInt());

		Run("tap HUD UIManager.PlotSwiped Carrots", "wait 0.1");
		Assert.Equal(2, Player.Money.Value.ToInt()); // profit 1 x bronze mastery 2
		Assert.Equal("2", TextAt("HUD/MoneyText"));
		Assert.Equal(1, Player.TapsInLifetime);
		Assert.Equal(0f, Plot("Carrots").State.AccumulatedCrop.Value);
	}

	[Theory]
	[InlineData(false, false, 20, 0)] // the farmer sells 10 rounds of 1.2 s
	[InlineData(true, false, 40, 0)]  // rain: two crops a round
	[InlineData(false, true, 0, 40)]  // sun: twice the coins, held as sun profit
	public void WeatherMultipliesTheFarmersSales(bool rain, bool sun, int coins, int sunProfit)
	{
		Start();
		Unlock("Carrots");
		// After 1.5 s the 1.2 s crop is ripe; swiping collects it and restarts growth, so the
		// measured rounds begin at a known moment.
		Run("wait 1.5", "tap HUD UIManager.PlotSwiped Carrots"); // the next round starts now
		Player.Money.Value = 0;
		Plot("Carrots").State.Farmer.Value = true;
		if (rain) Player.RainTimer.Value = 100;
		if (sun) Player.SunTimer.Value = 20;
		// 12.5 s covers ten 1.2 s rounds (12 s) but not eleven (13.2 s). Ten crops at 2 coins each
		// give 20, rain doubles the crops to 40, and sun doubles the coins but books them as sun
		// profit.
		Run("wait 12.5");
		Assert.Equal(coins, Player.Money.Value.ToInt());
		Assert.Equal(sunProfit, Game.SunEventProfit.ToInt());
	}

	[Fact]
	public void PlantingBuysStacksWhileMoneyLastsAndTheStepSetsHowMany()
	{
		Start();
		Unlock("Carrots");
		Player.Money.Value = 10;
		// The first stack costs 4 coins.
		Assert.Equal("4", TextAt(Panel + "/m_addToStackPrice"));
		Run("tap " + Panel + " UpgradeManager.AddToStack", "tap " + Panel + " UpgradeManager.AddToStack",
			"tap " + Panel + " UpgradeManager.AddToStack", "wait 0.1");
		Assert.Equal(3f, Plot("Carrots").State.ProductionAmount.Value); // 4 + 4.28 paid, 4.58 not affordable
		// 10 - 4 - 4.28 = 1.72. Prices go 4 x 1.07^n, so the third is 4 x 1.07^2, about 4.58,
		// which is more than what is left. The unlock's single stack plus two bought makes 3.
		Assert.Equal(1.72, D(Player.Money.Value), 6);
		Assert.Equal("4.58", TextAt(Panel + "/m_addToStackPrice"));
		Assert.Equal("3", TextAt(Panel + "/m_growingAmountText"));

		Player.Money.Value = 100;
		Run("tap HUD/UpgradeMenu/PlantingToggle UIPlantingToggle.OnEnableTen", "wait 0.1");
		Assert.Equal("63.27", TextAt(Panel + "/m_addToStackPrice")); // 4.58 x (1.07^10 - 1) / 0.07
		Run("tap " + Panel + " UpgradeManager.ButtonHeld", "tap " + Panel + " UpgradeManager.ButtonHeld", "wait 0.1");
		// 100 covers one ten-stack at 63.27, but the next one costs about 124, so the two held
		// taps add only 10: 3 + 10 = 13.
		Assert.Equal(13f, Plot("Carrots").State.ProductionAmount.Value);

		Player.Money.Value = 1000;
		Run("tap HUD/UpgradeMenu/PlantingToggle UIPlantingToggle.OnEnableMax", "wait 0.1");
		// In max mode StackAmount is the number of stacks the current money can buy. The check
		// that the remaining money is below the next price shows that nothing affordable was left
		// unbought.
		int max = Plot("Carrots").StackAmount.Value;
		Run("tap " + Panel + " UpgradeManager.AddToStack", "wait 0.1");
		Assert.Equal(13f + max, Plot("Carrots").State.ProductionAmount.Value);
		Assert.True(Player.Money.Value >= 0 && Player.Money.Value < Plot("Carrots").StackPrice.Value);
	}

	[Fact]
	public void HoldingTheAddStackButtonBuysStacksUntilTheMoneyRunsOut()
	{
		Start();
		Unlock("Carrots");
		Player.Money.Value = 50;
		Run("hold " + Panel + "/m_addStackButton 3");
		Assert.Equal(10f, Plot("Carrots").State.ProductionAmount.Value); // 4 + 4.28 + ... + 6.87 paid, 7.35 not affordable
		Assert.Equal("7.35", TextAt(Panel + "/m_addToStackPrice"));
		// The nine stacks cost 4 x (1.07^9 - 1) / 0.07, about 47.912, so 50 leaves 2.088035. The
		// next price, 4 x 1.07^9, is about 7.35.
		Assert.Equal(2.088035, D(Player.Money.Value), 6);
	}

	[Fact]
	public void ALockedPlotUnlocksWithTheChosenCropWhenPaid()
	{
		Start();
		Unlock("Carrots");
		Run("tap Farm/Plots/Cows PlotManager.OnMouseDown", "wait 0.2");
		Assert.False(Game.UI.ChooseCropMenu.activeSelf); // 50 coins needed
		Game.ActivateAndUnlockPlotWithCrop(Plot("Cows"), "Cows");
		// Calling the unlock directly with no money still leaves the plot locked.
		Assert.True(Plot("Cows").State.Locked.Value);

		Player.Money.Value = 60;
		Unlock("Cows");
		Assert.False(Game.UI.ChooseCropMenu.activeSelf);
		Assert.False(Plot("Cows").State.Locked.Value);
		// 60 - 50 = 10 after paying for the cows plot.
		Assert.Equal(10, Player.Money.Value.ToInt());
		Assert.Equal(2, Game.UnlockedPlots.Count);
		Assert.Contains("UpgradePanel2/m_addToStackPrice: 60", Screen);
	}

	[Fact]
	public void UpgradesBuyBoostersWithCoinsAndSeedsAndTheBadgeShowsWhatIsAffordable()
	{
		Start();
		Unlock("Carrots");
		var badge = Find<ImprovementManager>().AvailableUpgradesNotification;
		Assert.False(badge.activeSelf);
		Player.Money.Value = 200;
		Run("wait 0.2");
		Assert.True(badge.activeSelf);

		Run("tap HUD UIManager.OpenImprovementOffice", "wait 0.1", "tap HUD/ImprovementOffice/QuickCashUpgradeItem CashUpgradeItemMgr.Buy", "wait 0.1");
		Assert.True(Plot("Carrots").State.Farmer.Value);
		// The first quick cash upgrade hires the farmer for 150 of the 200 coins.
		Assert.Equal(50, Player.Money.Value.ToInt());
		Assert.Contains("Farmer hired!", Screen);
		Player.Money.Value = 5000;
		Run("tap HUD/ImprovementOffice/QuickCashUpgradeItem CashUpgradeItemMgr.Buy", "wait 0.1");
		Assert.Equal(6, Plot("Carrots").profit(1).ToInt()); // 1 x bronze 2 x Carrots profit 3

		Player.PrestigePoints.Value = 35;
		// A seed purchase first opens the warning popup and spends nothing; each confirm buys one
		// upgrade, and the two together use all 35 seeds.
		Run("tap HUD/ImprovementOffice/QuickSeedUpgradeItem CashUpgradeItemMgr.Buy", "wait 0.1");
		Assert.True(Game.UI.DangerousSeedsPopup.activeSelf);
		Assert.Equal(35, Player.PrestigePoints.Value.ToInt());
		Run("tap HUD/DangerousSeedsPopup DangerousSeedsPopupMgr.confirm", "wait 0.1",
			"tap HUD/ImprovementOffice/QuickSeedUpgradeItem CashUpgradeItemMgr.Buy", "wait 0.1",
			"tap HUD/DangerousSeedsPopup DangerousSeedsPopupMgr.confirm", "wait 0.1");
		Assert.Equal(0, Player.PrestigePoints.Value.ToInt());
		Assert.Equal(new[] { "seed_profit1", "seed_speed1" }, Player.SeedUpgradeItems.Select(i => i.id));
		Assert.Equal(0.6f, Plot("Carrots").IngredientReadyTime.Value, 4); // 1.2 / 2
		Assert.Equal(12, Plot("Carrots").profit(1).ToInt()); // and x2 for all

		Player.Money.Value = 1e8;
		Run("wait 0.2");
		Assert.True(badge.activeSelf);
		Run("tap HUD UIManager.CloseImprovementOffice x", "wait 0.1");
		Assert.False(badge.activeSelf); // what was affordable when the office closed counts as seen
	}

	[Fact]
	public void HarvestTurnsEarningsIntoSeedsResetsTheFarmAndSeedsRaiseProfit()
	{
		Start();
		Unlock("Carrots");
		Game.GainFunds(1e12, GameService.CurrencyType.coin);
		Player.PrestigePoints.Value = 100;
		Run("tap HarvestManager HarvestManager.TractorClicked", "wait 0.1");
		// 1337 next seeds show as "1.33K", so the display cuts 1.337 to two decimals rather than
		// rounding it up.
		Assert.Equal("1.33K", TextAt("HarvestManager/HarvestEventPanel/NextSeedsText"));

		Run("tap GameManager GameManager.DoPrestige", "wait 1");
		Assert.Equal(1437, Player.PrestigePoints.Value.ToInt()); // 100 + 1337 x (1e12 / 1e12)^0.37
		Assert.Equal(0, Player.Money.Value.ToInt());
		Assert.Equal(0, Player.GenerationLifeTimeEarnings.Value.ToInt());
		Assert.Equal(1, Player.HarvestsDone.Value);
		Assert.Equal(1, Player.SessionNumber.Value); // the reload goes on with the session
		Assert.True(Plot("Carrots").State.Locked.Value);
		Assert.True(Find<HarvestManager>().HarvestEndEvent.activeSelf);
		Run("wait 2.5");
		// 1437 seeds likewise show as "1.43K".
		Assert.Equal("1.43K", TextAt("HarvestManager/HarvestEndEvent/PostEventUIAnim/SeedsText"));
		// The multiplier is 1 + 0.01 x 1437 x 2 = 29.74.
		Assert.Equal("x29.74", TextAt("HarvestManager/HarvestEndEvent/PostEventUIAnim/MultiplierText"));

		Unlock("Carrots");
		Run("wait 2", "tap HUD UIManager.PlotSwiped Carrots", "wait 0.1");
		Assert.Equal(59.48, D(Player.Money.Value), 2); // 2 x (1 + 0.01 x 1437 x 2)
	}

	[Fact]
	public void TimeAwayPaysTheCropGrownAndTheWelcomeBackPopupShowsIt()
	{
		Start();
		Unlock("Carrots");
		Plot("Carrots").State.Farmer.Value = true;
		Player.RainTimer.Value = 14400;
		Run("pause", "wait 3600", "resume", "wait 0.3");
		Assert.InRange(Player.RainTimer.Value, 10798f, 10800f); // an hour off the rain, a second ticked since
		float crop = Plot("Carrots").State.AccumulatedCrop.Value;
		Assert.InRange(crop, 6000f, 6001f); // 3600 s of rain, 2 crops per 1.2 s
		Assert.True(Game.UI.WelcomeBackPopup.activeSelf);
		// Each collected crop pays 2 coins (profit 1 x bronze mastery 2), so the popup shows twice
		// the grown crop.
		Assert.Equal(2 * crop, double.Parse(TextAt("HUD/WelcomeBackPopup/GoldEarnedText"), CultureInfo.InvariantCulture), 1);

		var before = D(Player.Money.Value);
		Run("tap HUD UIManager.PlotSwiped Carrots", "wait 0.1");
		// The crop keeps growing after the popup's figure, so the collection may pay a little more
		// than twice that figure, but never less.
		Assert.True(D(Player.Money.Value) - before >= 2 * crop);
	}

	[Fact]
	public void TutorialGoalsAdvanceAndLevelUpsPayGems()
	{
		Start();
		Assert.Equal("Unlock the carrots", TextAt("HUD/TutorialGoal/TutorialGoalText"));
		Unlock("Carrots");
		Assert.Equal(1, Player.PlayerGoalStep.Value);
		Assert.Equal("Unlock the cows", TextAt("HUD/TutorialGoal/TutorialGoalText"));

		Player.Money.Value = 50;
		Unlock("Cows");
		Game.GainFunds(1000, GameService.CurrencyType.coin);
		Run("wait 0.2");
		Assert.Equal(3, Player.PlayerGoalStep.Value); // unlock cows, then collect 1000
		Assert.Equal(3, Player.PlayerGoalsCompleted.Value);
		// Completing goals pays no gems; gems come only from level-ups.
		Assert.Equal(0, Player.Gems.Value.ToInt());
		Assert.Equal("1", TextAt("HUD/LevelText"));

		for (int i = 0; i < 5; i++) Run("tap " + Panel + " UpgradeManager.AddToStack"); // 20 xp from unlocks, 5 from stacks
		Run("wait 0.1");
		Assert.Equal("2", TextAt("HUD/LevelText"));
		// Reaching level 2 pays 15 gems.
		Assert.Equal(15, Player.Gems.Value.ToInt());
	}
}

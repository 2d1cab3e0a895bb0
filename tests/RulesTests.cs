/*
 * Checks the game's number rules, mostly through GameService after a fresh Start: the harvest-seed
 * formula (tuned through cached settings), the seed profit multiplier, the spending margin, time
 * away with rain, and BigDouble rounding, arithmetic and text. The BigDouble tests never call
 * Start, so they run without a scene. Settings JSON must be written before Start, because Start is
 * what reads it.
 */
using System;
using Big;
using Xunit;

public class RulesTests : GameTest
{
	[Theory]
	[InlineData(4e6, 0, 2674)]  // GameService's example: 1337 x (4e6 / 1e6)^0.5
	[InlineData(2.5e5, 0, 669)] // 668.5 rounds up
	[InlineData(0, 7, 7)]       // no earnings give the intercept
	public void HarvestSeedsFollowTheFormula(double earnings, int intercept, int seeds)
	{
		// The cached settings give the formula its denominator exponent, root and intercept.
		// Worked row: 2.5e5 / 1e6 = 0.25, its square root is 0.5, and 1337 × 0.5 = 668.5, which
		// must come back as 669.
		CacheSettings("{\"PrestigePointFormulaDenominatorExp\":6,\"PrestigePointFormulaRoot\":0.5,\"PrestigePointFormulaIntersect\":" + intercept + "}");
		Start();
		Assert.Equal(new BigDouble(seeds), Game.calculateNewPrestigePoints(earnings));
	}

	[Theory]
	[InlineData(0, 1)]
	[InlineData(100, 3)]    // 1 + 0.01 x 100 x 2%
	public void SeedsMultiplyProfit(double seeds, double multiplier)
	{
		Start();
		Assert.Equal(new BigDouble(multiplier), Game.PrestigeMultiplier(seeds));
	}

	[Theory]
	[InlineData(GameService.CurrencyType.coin, 99.995, 100, true, -0.005)] // a shortfall under 0.01 passes
	[InlineData(GameService.CurrencyType.coin, 99.98, 100, false, 99.98)]
	[InlineData(GameService.CurrencyType.seed, 100, 100, true, 0)]
	[InlineData(GameService.CurrencyType.gem, 5, 10, false, 5)]
	public void SpendingPassesWhileTheBalanceStaysAboveMinusOneHundredth(GameService.CurrencyType c, double balance, double price, bool paid, double left)
	{
		Start();
		// Picks the reactive balance that matches the currency: coin is Money, seed is
		// PrestigePoints, and anything else is Gems.
		var funds = c == GameService.CurrencyType.coin ? Player.Money : c == GameService.CurrencyType.seed ? Player.PrestigePoints : Player.Gems;
		funds.Value = balance;
		Assert.Equal(paid, Game.SpendFunds(price, c));
		// The balance goes through ToString(6) and an invariant-culture parse. This makes 99.995 −
		// 100 compare as −0.005 to six places, whatever the decimal separator.
		Assert.Equal(left, double.Parse(funds.Value.ToString(6), System.Globalization.CultureInfo.InvariantCulture), 6);
		// A successful spend must publish a Spend record with the same price and currency. A
		// refused spend must leave none that matches.
		Assert.Equal(paid, Game.Spend.Value != null && Game.Spend.Value.price == price && Game.Spend.Value.c == c);
	}

	[Theory]
	[InlineData(true, 0, 0, 250)]     // 300 s / 1.2 s a round
	[InlineData(true, 120, 120, 350)] // 120 s of rain count twice
	[InlineData(true, 600, 300, 500)] // rain outlasts the time away
	[InlineData(false, 120, 120, 2)]  // without a farmer one round ripens, doubled by rain
	public void TimeAwayGrowsCropWithRain(bool farmer, float rainLeft, float rainyAway, float crop)
	{
		Start();
		// Taps the carrots plot, waits for the crop menu and picks the carrots card, so the plot
		// is growing before time is advanced.
		Run("tap Farm/Plots/Carrots PlotManager.OnMouseDown", "wait 0.1", "tap HUD/ChooseCropMenu/cardContainer/CardCarrots Button.OnPointerClick");
		var plot = Game.Plots["Carrots"].GetComponent<PlotManager>();
		plot.State.Farmer.Value = farmer;
		Player.RainTimer.Value = rainLeft;
		Player.SunTimer.Value = 5;
		// Simulates 300 s away. Worked row two: 300 / 1.2 = 250 rounds, plus 120 s of rain counted
		// again (120 / 1.2 = 100), gives 350. The 5 s of sun is fully used up.
		Game.AdvanceGame(300);
		Assert.Equal(rainyAway, Game.lastSecsAwayWithRain);
		Assert.Equal(crop, plot.State.AccumulatedCrop.Value, 3);
		// The rain timer loses the whole time away but stops at zero: 600 − 300 leaves 300, while
		// 120 − 300 leaves 0.
		Assert.Equal(Math.Max(0, rainLeft - 300), Player.RainTimer.Value);
		Assert.Equal(0f, Player.SunTimer.Value);
	}

	[Theory]
	[InlineData(37714.825124999999, 37715)] // the seed reward's example
	[InlineData(-2.5, -3)]
	[InlineData(1e25, 1e25)]                // past the limit: left as it is
	public void RoundSmallRoundsHalvesAwayFromZero(double value, double rounded)
	{
		// Halves round away from zero, so −2.5 becomes −3 and not −2.
		Assert.Equal(new BigDouble(rounded), new BigDouble(value).RoundSmall(200));
	}

	[Fact]
	public void BigDoubleAddsMultipliesAndComparesPastDoublesRange()
	{
		BigDouble coins = 0;
		for (int i = 0; i < 10; i++) coins += 2; // sales of whole coins add up exactly
		Assert.Equal(new BigDouble(20), coins);
		// The same value is compared against an int, a double and a long, so each operator
		// overload is exercised.
		Assert.True(coins >= 20 && coins <= 20.0 && !(coins > 20L));
		Assert.Equal(131069, new BigDouble(131069).ToInt());
		// ToInt clamps to int.MaxValue instead of overflowing when the value is 1e20.
		Assert.Equal(int.MaxValue, new BigDouble(1e20).ToInt());
		// 99.995 − 100 = −0.005, which stays above −0.01. That is the margin the spending theory
		// relies on.
		Assert.True(new BigDouble(99.995) - 100 > -0.01);
		Assert.Equal(new BigDouble(0), new BigDouble(5) - 5);

		// create takes a mantissa and a power of ten. 1e300 × 5e300 = 5e600, which is far past
		// double.MaxValue.
		var huge = BigDouble.create(1, 300) * BigDouble.create(5, 300); // 5e600
		Assert.Equal(BigDouble.create(5, 600), huge);
		Assert.True(huge > double.MaxValue && -huge < 0);
		// Next to 5e600, an added 1e6 is below the precision and disappears.
		Assert.Equal(huge, huge + 1e6);
		// 5e600 / 2.5e300 = 2e300.
		Assert.Equal(BigDouble.create(2, 300), huge / BigDouble.create(2.5, 300));
		Assert.Equal(new BigDouble(2000), BigDouble.Pow(4e6, 0.5));
		Assert.Equal(huge, BigDouble.Max(1, huge));
	}

	[Theory]
	[InlineData(1234567, 2, "1234567", "1.23M")]
	[InlineData(999999.99, 2, "999999.99", "999.99K")] // cut, never rounded up
	[InlineData(1.15, 2, "1.15", "1.15")]
	[InlineData(-1500, 1, "-1500", "-1.5K")]
	[InlineData(1e15, 2, "1e15", "1aa")]
	[InlineData(3.5e21, 2, "3.5e21", "3.5ac")]
	public void AmountsReadPlainOrWithSuffixes(double value, int decimals, string plain, string readable)
	{
		// The plain form keeps the given decimals. The readable form uses K and M, then letter
		// pairs from 1e15 on: 1e15 is "1aa" and 3.5e21 is "3.5ac".
		Assert.Equal(plain, new BigDouble(value).ToString(decimals));
		Assert.Equal(readable, BigString.ToString(value, decimals));
	}
}

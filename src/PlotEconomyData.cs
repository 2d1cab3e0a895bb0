using System.Collections.Generic;
using System.Globalization;
using Big;

/// <summary>
/// The numbers of one crop. Unlocking costs IngredientUnlockPrice and plants the first stack; the
/// next stack costs BasePrice and every further one PriceGrowth times the one before. A round of
/// growing takes IngredientReadyTime seconds and ripens BaseProfit coins per planted stack.
/// </summary>
public class PlotEconomyData
{
	public BigDouble IngredientUnlockPrice;
	public BigDouble BasePrice;
	public float PriceGrowth;
	public float IngredientReadyTime;
	public BigDouble BaseProfit;
	public List<MileStone> MileStones;

	/// <summary>
	/// Big numbers are written in the data as plain or E notation decimals, e.g. 1.5E12.
	/// </summary>
	public static BigDouble asBig(string[] parts, int index)
	{
		return TSVExtracting.asCustom<BigDouble>(parts, index,
			s => new BigDouble(double.Parse(s, CultureInfo.InvariantCulture)),
			TSVExtracting.toError<BigDouble>(parts));
	}
}

/// <summary>
/// What a booster improves: profit multiplies the coins of a crop, cutTime divides its growing
/// time, seedBoost adds its excess over 1 as percent to every seed's profit bonus, farmer hires
/// the plot's farmer who collects each ripe crop by himself.
/// </summary>
public enum BoosterType
{
	profit,
	cutTime,
	seedBoost,
	farmer
}

using System.Collections.Generic;

/// <summary>
/// The upgrades bought with seeds, from the "seedupgrades" data.
/// </summary>
public class SeedUpgrades
{
	public List<UpgradeItem> levels;

	public static SeedUpgrades parse(PlotDatas plots)
	{
		return new SeedUpgrades { levels = UpgradeItem.parseLevels("seedupgrades", plots) };
	}
}

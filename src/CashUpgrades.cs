using System.Collections.Generic;

/// <summary>
/// The upgrades bought with coins, from the "cashupgrades" data.
/// </summary>
public class CashUpgrades
{
	public List<UpgradeItem> levels;

	public static CashUpgrades parse(PlotDatas plots)
	{
		return new CashUpgrades { levels = UpgradeItem.parseLevels("cashupgrades", plots) };
	}
}

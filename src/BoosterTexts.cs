using System.Globalization;
using Zenject;

/// <summary>
/// Texts of boosters. Keys are "Booster.&lt;type&gt;.title" for a global upgrade,
/// "Booster.&lt;type&gt;.plot.title" for a plot's upgrade and "Booster.&lt;type&gt;.bought" for the
/// banner after a purchase; arguments are {0} the multiplier, {1} the crop's name and {2} the
/// percent the booster adds (multiplier − 1).
/// </summary>
public class BoosterTexts
{
	[Inject]
	private LocalizationService loc;

	[Inject]
	private PlotDatas plots;

	public string getTitle(UpgradeItem item)
	{
		if (item == null) {
			return string.Empty;
		}
		if (item.isGlobal()) {
			return text("Booster." + item.booster.BoosterType + ".title", item.booster, string.Empty);
		}
		return text("Booster." + item.booster.BoosterType + ".plot.title", item.booster,
			loc.Text(plots.NameToData[item.PlotName()].NameKey()));
	}

	public string itemBought(Booster booster)
	{
		return text("Booster." + booster.BoosterType + ".bought", booster, string.Empty);
	}

	private string text(string key, Booster booster, string plotName)
	{
		return loc.Text(key,
			booster.Multiplier.ToString("0.##", CultureInfo.InvariantCulture),
			plotName,
			((booster.Multiplier - 1f) * 100f).ToString("0.#", CultureInfo.InvariantCulture));
	}
}

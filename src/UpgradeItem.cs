using System.Collections.Generic;
using System.Linq;
using Big;
using TSVParser;

/// <summary>
/// An upgrade of the improvement office: bought once for its price (coins for cash upgrades, seeds
/// for seed upgrades) it gives its booster to one crop's plot, or to the whole farm when global.
/// </summary>
public class UpgradeItem
{
	public string id;
	public BigDouble price;
	public Booster booster;
	private string plotName;

	public const string AllPlots = "all";

	public UpgradeItem(string id, BigDouble price, Booster booster, string plotName)
	{
		this.id = id;
		this.price = price;
		this.booster = booster;
		this.plotName = plotName;
	}

	public string PlotName()
	{
		return plotName;
	}

	public bool isGlobal()
	{
		return plotName == AllPlots;
	}

	/// <summary>
	/// Rows: Id, Price, Plot (a crop's name or "all"), Booster, Multiplier; in ascending price. A plot
	/// that the plot data does not know is an error.
	/// </summary>
	public static List<UpgradeItem> parseLevels(string resource, PlotDatas plots)
	{
		return parser.parseResource(resource).Skip(1).Where(r => r[0] != string.Empty)
			.Select(parts => new UpgradeItem(
				parts[0].Trim(),
				PlotEconomyData.asBig(parts, 1),
				new Booster(
					TSVExtracting.asCustom<BoosterType>(parts, 3, s => (BoosterType)System.Enum.Parse(typeof(BoosterType), s), TSVExtracting.toError<BoosterType>(parts)),
					TSVExtracting.asFloat(parts, 4, TSVExtracting.toError<float>(parts))),
				TSVExtracting.asCustom<string>(parts, 2, s => s == AllPlots || plots.NameToData.ContainsKey(s) ? s : throw new KeyNotFoundException(s), TSVExtracting.toError<string>(parts))))
			.ToList();
	}
}

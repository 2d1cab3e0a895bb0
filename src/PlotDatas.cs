/*
 * Reads the crop rows into PlotData objects keyed by name, skipping the header row and any row
 * whose first cell is empty. Positions are then looked up by scanning every crop.
 */
using System.Collections.Generic;
using System.Linq;
using TSVParser;

/// <summary>
/// Every crop of the farm, read from the "plots" data: Name, Position, Default (1 for the crop a
/// position starts with), UnlockPrice, BasePrice, PriceGrowth, ReadyTime, BaseProfit.
/// </summary>
public class PlotDatas
{
	public Dictionary<string, PlotData> NameToData = new Dictionary<string, PlotData>();

	public static PlotDatas parse()
	{
		var datas = new PlotDatas();
		// Parsed once: every crop's economy shares this same list instance.
		var mileStones = MileStone.parseMileStones();
		foreach (var parts in parser.parseResource("plots").Skip(1).Where(r => r[0] != string.Empty)) {
			var data = new PlotData {
				Name = parts[0].Trim(),
				FarmPosition = (int)TSVExtracting.asFloat(parts, 1, TSVExtracting.toError<float>(parts)),
				IsDefault = TSVExtracting.asFloat(parts, 2, TSVExtracting.toError<float>(parts)) > 0f,
				Economy = new PlotEconomyData {
					IngredientUnlockPrice = PlotEconomyData.asBig(parts, 3),
					BasePrice = PlotEconomyData.asBig(parts, 4),
					PriceGrowth = TSVExtracting.asFloat(parts, 5, TSVExtracting.toError<float>(parts)),
					IngredientReadyTime = TSVExtracting.asFloat(parts, 6, TSVExtracting.toError<float>(parts)),
					BaseProfit = PlotEconomyData.asBig(parts, 7),
					MileStones = mileStones
				}
			};
			// Add throws on a duplicate crop name.
			datas.NameToData.Add(data.Name, data);
		}
		return datas;
	}

	public string getDefaultPlotNameForPosition(int pos)
	{
		// First throws when no crop is the default for the position. If several are marked
		// default, the one found first in the dictionary wins.
		return NameToData.Values.First(d => d.FarmPosition == pos && d.IsDefault).Name;
	}

	public List<string> getPlotNamesForPosition(int pos)
	{
		return NameToData.Values.Where(d => d.FarmPosition == pos).Select(d => d.Name).ToList();
	}
}

using System.Linq;
using TSVParser;

/// <summary>
/// Planting a plot up to Amount stacks gives it the Booster for good (until the harvest resets the
/// plot). Every crop shares the rows of the "milestones" data.
/// </summary>
public class MileStone
{
	public float Amount;
	public Booster Booster;

	public static System.Collections.Generic.List<MileStone> parseMileStones()
	{
		return parser.parseResource("milestones").Skip(1).Where(r => r[0] != string.Empty)
			.Select(parts => new MileStone {
				Amount = TSVExtracting.asFloat(parts, 0, TSVExtracting.toError<float>(parts)),
				Booster = new Booster(
					TSVExtracting.asCustom<BoosterType>(parts, 1, s => (BoosterType)System.Enum.Parse(typeof(BoosterType), s), TSVExtracting.toError<BoosterType>(parts)),
					TSVExtracting.asFloat(parts, 2, TSVExtracting.toError<float>(parts)))
			})
			.OrderBy(m => m.Amount)
			.ToList();
	}
}

using System.Collections.Generic;
using System.Linq;
using TSVParser;

/// <summary>
/// A player level: the experience it starts at and the localization key of its title. The
/// "xplevels" data lists them in ascending experience, the first at 0.
/// </summary>
public class PlayerXpLevel
{
	public float level;
	public string titleKey;

	public static List<PlayerXpLevel> parseLevels()
	{
		return parser.parseResource("xplevels").Skip(1).Where(r => r[0] != string.Empty)
			.Select(parts => new PlayerXpLevel {
				level = TSVExtracting.asFloat(parts, 0, TSVExtracting.toError<float>(parts)),
				titleKey = parts[1].Trim()
			})
			.ToList();
	}
}

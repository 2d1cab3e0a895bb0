using System.Collections.Generic;
using System.Linq;

public static class CardLevelExt
{
    public static IEnumerable<CardLevel> AllLevels
    {
        get { return System.Enum.GetValues(typeof(CardLevel)).Cast<CardLevel>(); }
    }

    /// <summary>
    /// Platinum is the last level and stays Platinum.
    /// </summary>
    public static CardLevel Next(this CardLevel level)
    {
        return level == CardLevel.Platinum ? CardLevel.Platinum : level + 1;
    }
}

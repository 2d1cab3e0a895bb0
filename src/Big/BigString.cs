using System;
using System.Globalization;

namespace Big
{
    /// <summary>
    /// The readable form of big amounts shown to the player: below a thousand the plain number,
    /// then three digits at most before a suffix for each power of a thousand: K, M, B, T, then
    /// two letters aa, ab … az, ba … zz. 1234567 with 2 decimals reads "1.23M", 1e15 reads "1aa".
    /// Decimals are cut, not rounded, so a shown amount is never more than the player has.
    /// </summary>
    public static class BigString
    {
        private static readonly string[] namedSuffixes = { "", "K", "M", "B", "T" };

        public static string ToString(BigDouble value, int decimals = 2)
        {
            if (value.numerator < 0)
            {
                return "-" + ToString(-value, decimals);
            }
            long group = value.exponent < 3 ? 0 : value.exponent / 3;
            string suffix = Suffix(group);
            if (suffix == null)
            {
                return Cut(value.numerator, decimals) + "e" + value.exponent;
            }
            double shown = value.numerator * Math.Pow(10, value.exponent - group * 3);
            return Cut(shown, decimals) + suffix;
        }

        private static string Suffix(long group)
        {
            if (group < namedSuffixes.Length)
            {
                return namedSuffixes[group];
            }
            long letters = group - namedSuffixes.Length;
            if (letters >= 26 * 26)
            {
                return null;
            }
            return "" + (char)('a' + letters / 26) + (char)('a' + letters % 26);
        }

        private static string Cut(double shown, int decimals)
        {
            double scale = Math.Pow(10, decimals);
            // The small nudge keeps 1.15 (stored as 1.1499999…) from showing 1.14.
            double cut = Math.Floor(shown * scale + 1e-9) / scale;
            string format = decimals > 0 ? "0." + new string('#', decimals) : "0";
            return cut.ToString(format, CultureInfo.InvariantCulture);
        }
    }
}

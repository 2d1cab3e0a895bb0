using System;
using System.Globalization;

/// <summary>
/// Reads typed cells from a split data row. A missing or empty cell, or one that does not parse,
/// gives orDefault(); toError makes that default throw with the row in the message.
/// </summary>
public static class TSVExtracting
{
    public static T asCustom<T>(string[] row, int index, Func<string, T> convert, Func<T> orDefault)
    {
        if (row == null || index < 0 || index >= row.Length || row[index].Trim().Length == 0)
        {
            return orDefault();
        }
        return convert(row[index].Trim());
    }

    public static float asFloat(string[] row, int index, Func<float> orDefault)
    {
        float value;
        return asCustom(row, index, s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : orDefault(), orDefault);
    }

    public static int asInt(string[] row, int index, Func<int> orDefault)
    {
        int value;
        return asCustom(row, index, s => int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : orDefault(), orDefault);
    }

    public static Func<T> toError<T>(string[] row)
    {
        return () => { throw new FormatException("Bad data row: " + (row == null ? "null" : string.Join("\t", row))); };
    }
}

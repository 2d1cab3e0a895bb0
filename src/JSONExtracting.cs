using System;

/// <summary>
/// Reads typed fields of a JSON object. A field that is missing or of another JSON type gives
/// orDefault(), so old saves and partial settings keep their defaults.
/// </summary>
public static class JSONExtracting
{
    public static T asCustom<T>(this JSONObject j, string key, Func<JSONObject, T> convert, Func<T> orDefault)
    {
        JSONObject field = j == null ? null : j[key];
        if (field == null || field.type == JSONObject.Type.NULL)
        {
            return orDefault();
        }
        return convert(field);
    }

    private static T ofType<T>(JSONObject j, string key, JSONObject.Type type, Func<JSONObject, T> convert, Func<T> orDefault)
    {
        return asCustom(j, key, f => f.type == type ? convert(f) : orDefault(), orDefault);
    }

    public static int asInt(this JSONObject j, string key, Func<int> orDefault)
    {
        return ofType(j, key, JSONObject.Type.NUMBER, f => (int)f.i, orDefault);
    }

    public static long asLong(this JSONObject j, string key, Func<long> orDefault)
    {
        return ofType(j, key, JSONObject.Type.NUMBER, f => f.i, orDefault);
    }

    public static float asFloat(this JSONObject j, string key, Func<float> orDefault)
    {
        return ofType(j, key, JSONObject.Type.NUMBER, f => (float)f.n, orDefault);
    }

    public static bool asBool(this JSONObject j, string key, Func<bool> orDefault)
    {
        return ofType(j, key, JSONObject.Type.BOOL, f => f.b, orDefault);
    }

    public static string asString(this JSONObject j, string key, Func<string> orDefault)
    {
        return ofType(j, key, JSONObject.Type.STRING, f => f.str, orDefault);
    }

    /// <summary>
    /// The nested object, or null when the field is missing.
    /// </summary>
    public static JSONObject asJSONObject(this JSONObject j, string key)
    {
        return asCustom(j, key, f => f, () => null);
    }
}

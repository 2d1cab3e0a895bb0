// Replacement of the JSONObject library: a JSON tree (objects keep key order) parsed with System.Text.Json and written with its Utf8JsonWriter.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    public Type type = Type.NULL;
    public List<JSONObject> list;
    public List<string> keys;
    public string str;
    public double n;
    public long i;
    // True when the number is a whole number kept exactly in i.
    bool useInt;
    public bool b;

    /// <summary>
    /// These are private here, while the JSONObject library exposes IsArray and IsObject, along
    /// with IsNumber, IsString and others, as public.
    /// </summary>
    bool IsArray { get { return type == Type.ARRAY; } }
    bool IsObject { get { return type == Type.OBJECT; } }

    public JSONObject() { }

    public JSONObject(Type t)
    {
        type = t;
        if (t == Type.ARRAY || t == Type.OBJECT) list = new List<JSONObject>();
        if (t == Type.OBJECT) keys = new List<string>();
    }

    public static JSONObject Create(bool val) { return new JSONObject(Type.BOOL) { b = val }; }
    public static JSONObject Create(long val) { return new JSONObject(Type.NUMBER) { n = val, i = val, useInt = true }; }
    public static JSONObject Create(int val) { return Create((long)val); }
    public static JSONObject Create(double val) { return new JSONObject(Type.NUMBER) { n = val, i = (long)val }; }
    // Keeps the float's shortest decimal form, so 0.1f is written as 0.1.
    public static JSONObject Create(float val) { return Create(double.Parse(val.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture)); }
    /// <summary>
    /// A null string gives a NULL node here, while the library makes a STRING node holding null.
    /// </summary>
    public static JSONObject CreateStringObject(string val) { return val == null ? new JSONObject() : new JSONObject(Type.STRING) { str = val }; }

    // Parses JSON text; throws on text that is not JSON.
    public static JSONObject Create(string json)
    {
        // The JSONObject library's own parser does not throw on bad text but logs a warning and
        // returns a node.
        using (JsonDocument doc = JsonDocument.Parse(json))
            return FromElement(doc.RootElement);
    }

    static JSONObject FromElement(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                var obj = new JSONObject(Type.OBJECT);
                foreach (JsonProperty p in e.EnumerateObject()) obj.AddField(p.Name, FromElement(p.Value));
                return obj;
            case JsonValueKind.Array:
                var arr = new JSONObject(Type.ARRAY);
                foreach (JsonElement item in e.EnumerateArray()) arr.Add(FromElement(item));
                return arr;
            case JsonValueKind.String: return CreateStringObject(e.GetString());
            case JsonValueKind.Number:
                long l;
                return e.TryGetInt64(out l) ? Create(l) : Create(e.GetDouble());
            case JsonValueKind.True: return Create(true);
            case JsonValueKind.False: return Create(false);
            default: return new JSONObject();
        }
    }

    // Items of an array or values of an object; -1 for other types.
    public int Count { get { return list == null ? -1 : list.Count; } }

    public JSONObject this[int index]
    {
        get { return list != null && index >= 0 && index < list.Count ? list[index] : null; }
    }

    public JSONObject this[string key]
    {
        get { return GetField(key); }
    }

    public JSONObject GetField(string name)
    {
        if (IsObject)
        {
            for (int k = 0; k < keys.Count; k++)
                if (keys[k] == name) return list[k];
        }
        return null;
    }

    // Adds to an array; any other type becomes an empty array first.
    public void Add(JSONObject obj)
    {
        if (!IsArray)
        {
            type = Type.ARRAY;
            list = new List<JSONObject>();
            keys = null;
        }
        list.Add(obj ?? new JSONObject());
    }

    // Adds a field to an object; any other type becomes an empty object first.
    public void AddField(string name, JSONObject obj)
    {
        if (!IsObject)
        {
            type = Type.OBJECT;
            list = new List<JSONObject>();
            keys = new List<string>();
        }
        keys.Add(name);
        list.Add(obj ?? new JSONObject());
    }

    public void AddField(string name, string val) { AddField(name, CreateStringObject(val)); }
    public void AddField(string name, bool val) { AddField(name, Create(val)); }
    public void AddField(string name, long val) { AddField(name, Create(val)); }

    public override string ToString()
    {
        using (var stream = new MemoryStream())
        {
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                Write(writer);
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }

    void Write(Utf8JsonWriter w)
    {
        switch (type)
        {
            case Type.OBJECT:
                w.WriteStartObject();
                for (int k = 0; k < list.Count; k++)
                {
                    w.WritePropertyName(keys[k]);
                    list[k].Write(w);
                }
                w.WriteEndObject();
                break;
            case Type.ARRAY:
                w.WriteStartArray();
                foreach (JSONObject item in list) item.Write(w);
                w.WriteEndArray();
                break;
            case Type.STRING: w.WriteStringValue(str); break;
            case Type.BOOL: w.WriteBooleanValue(b); break;
            case Type.NUMBER:
                if (useInt) w.WriteNumberValue(i);
                else if (double.IsFinite(n)) w.WriteNumberValue(n);
                // JSON has no infinities or NaN; they are kept as text.
                else w.WriteStringValue(n.ToString(CultureInfo.InvariantCulture));
                break;
            default: w.WriteNullValue(); break;
        }
    }
}

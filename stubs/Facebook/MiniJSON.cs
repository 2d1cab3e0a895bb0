// Replacement of the Facebook SDK's MiniJSON: JSON to Dictionary<string, object>/List<object>/long/double/bool/string and back, via System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Facebook.MiniJSON
{
    public static class Json
    {
        // Returns null when the text is not JSON.
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json))
                    return ToObject(doc.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object ToObject(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    var dict = new Dictionary<string, object>();
                    foreach (JsonProperty p in e.EnumerateObject()) dict[p.Name] = ToObject(p.Value);
                    return dict;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (JsonElement item in e.EnumerateArray()) list.Add(ToObject(item));
                    return list;
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number:
                    long l;
                    // A whole number too big for long, or one written with an exponent such as
                    // 1e3, comes back as a double here, whereas MiniJSON treats any number without
                    // a dot as a long.
                    if (e.TryGetInt64(out l)) return l;
                    return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        public static string Serialize(object obj)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                    Write(writer, obj);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        static void Write(Utf8JsonWriter w, object value)
        {
            // A ulong above long.MaxValue makes Convert.ToInt64 throw here, where MiniJSON writes
            // it as a number.
            if (value == null) w.WriteNullValue();
            else if (value is string s) w.WriteStringValue(s);
            else if (value is bool b) w.WriteBooleanValue(b);
            else if (value is char c) w.WriteStringValue(c.ToString());
            else if (value is float || value is double || value is decimal)
            {
                double d = Convert.ToDouble(value);
                if (double.IsFinite(d)) w.WriteNumberValue(d); else w.WriteStringValue(d.ToString());
            }
            else if (value is IConvertible && value.GetType().IsPrimitive) w.WriteNumberValue(Convert.ToInt64(value));
            else if (value is IDictionary dict)
            {
                w.WriteStartObject();
                foreach (DictionaryEntry entry in dict)
                {
                    w.WritePropertyName(entry.Key.ToString());
                    Write(w, entry.Value);
                }
                w.WriteEndObject();
            }
            else if (value is IEnumerable seq)
            {
                w.WriteStartArray();
                foreach (object item in seq) Write(w, item);
                w.WriteEndArray();
            }
            else w.WriteStringValue(value.ToString());
        }
    }
}

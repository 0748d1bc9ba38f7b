// Stand-in helper for the MiniJSON copies (MiniJSON, Facebook.MiniJSON, AmazonMiniJSON): reads and writes JSON through
// System.Text.Json, giving the plain values MiniJSON gives (dictionaries, lists, long or double, bool, string, null).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace StandIns
{
    internal static class JsonValues
    {
        // MiniJSON: Dictionary<string, object>, List<object>, long for integers and double otherwise; null for bad JSON.
        public static object Read(string json)
        {
            return Read(json, false);
        }

        // The older MiniJSON of the Amazon plugin: Hashtable, ArrayList and double for every number.
        public static object ReadLegacy(string json)
        {
            return Read(json, true);
        }

        private static object Read(string json, bool legacy)
        {
            if (json == null)
            {
                return null;
            }
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    return Convert(document.RootElement, legacy);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object Convert(JsonElement element, bool legacy)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    IDictionary map = legacy ? new Hashtable() : (IDictionary)new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        map[property.Name] = Convert(property.Value, legacy);
                    }
                    return map;
                case JsonValueKind.Array:
                    IList list = legacy ? new ArrayList() : (IList)new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(Convert(item, legacy));
                    }
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    string raw = element.GetRawText();
                    long whole;
                    if (!legacy && raw.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out whole))
                    {
                        return whole;
                    }
                    return element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        public static string Write(object value)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                {
                    Write(writer, value);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private static void Write(Utf8JsonWriter writer, object value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
            }
            else if (value is string || value is char || value is Enum)
            {
                writer.WriteStringValue(value.ToString());
            }
            else if (value is bool)
            {
                writer.WriteBooleanValue((bool)value);
            }
            else if (value is IDictionary)
            {
                writer.WriteStartObject();
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    writer.WritePropertyName(entry.Key.ToString());
                    Write(writer, entry.Value);
                }
                writer.WriteEndObject();
            }
            else if (value is IEnumerable)
            {
                writer.WriteStartArray();
                foreach (object item in (IEnumerable)value)
                {
                    Write(writer, item);
                }
                writer.WriteEndArray();
            }
            else if (value is float || value is double || value is decimal)
            {
                // A float is widened to double first, so 0.1f is written as 0.10000000149011612,
                // while the common MiniJSON serializer writes a float in its round-trip form,
                // giving 0.1.
                writer.WriteNumberValue(System.Convert.ToDouble(value, CultureInfo.InvariantCulture));
            }
            else if (value is IConvertible && ((IConvertible)value).GetTypeCode() >= TypeCode.SByte && ((IConvertible)value).GetTypeCode() <= TypeCode.UInt64)
            {
                writer.WriteNumberValue(System.Convert.ToInt64(value, CultureInfo.InvariantCulture));
            }
            else
            {
                writer.WriteStringValue(value.ToString());
            }
        }
    }
}

// Stand-in for the JsonObject.JSON library (a small JSON object wrapper): fields in a dictionary, parsed and written with System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace JsonObject
{
    /// <summary>
    /// A JSON object. Parsed values: objects become JSON, arrays List&lt;object&gt;, whole numbers long,
    /// other numbers double, true/false bool, null null. Reading a missing key gives the type's default.
    /// </summary>
    public class JSON
    {
        /// <summary>
        /// Parsing walks a JsonDocument root through ReadValue into nested JSON objects and lists.
        /// Writing walks the fields through WriteValue into a Utf8JsonWriter with relaxed escaping,
        /// so non-ASCII letters and characters such as &lt; are not escaped. Dictionaries with
        /// string keys become objects, other enumerables become arrays, enums become their numbers,
        /// and unmatched types become their invariant-culture text. The typed getters convert with
        /// invariant culture and give 0, false or an empty string for a missing or null key.
        /// </summary>
        private static readonly JsonWriterOptions WriterOptions = new JsonWriterOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        public Dictionary<string, object> fields = new Dictionary<string, object>();

        public JSON()
        {
        }

        /// <summary>Parses a JSON object; empty text gives an empty object, malformed text throws FormatException.</summary>
        public JSON(string jsonString)
        {
            serialized = jsonString;
        }

        /// <summary>The value under the key, or null when the key is missing.</summary>
        public object this[string fieldName]
        {
            get
            {
                object value;
                return fields.TryGetValue(fieldName, out value) ? value : null;
            }
            set
            {
                fields[fieldName] = value;
            }
        }

        /// <summary>Get: the object as JSON text. Set: parses the text and replaces the fields.</summary>
        public string serialized
        {
            get
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, WriterOptions))
                    {
                        WriteValue(writer, this);
                    }
                    return Encoding.UTF8.GetString(stream.ToArray());
                }
            }
            set
            {
                fields = Parse(value).fields;
            }
        }

        public string ToString(string fieldName)
        {
            object value = this[fieldName];
            if (value == null)
            {
                return "";
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public int ToInt(string fieldName)
        {
            object value = this[fieldName];
            return value == null ? 0 : Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }

        public float ToFloat(string fieldName)
        {
            object value = this[fieldName];
            return value == null ? 0f : Convert.ToSingle(value, CultureInfo.InvariantCulture);
        }

        public bool ToBoolean(string fieldName)
        {
            object value = this[fieldName];
            return value != null && Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }

        /// <summary>The nested object under the key; when the key is missing (or null), an empty one is put under it and returned.</summary>
        public JSON ToJSON(string fieldName)
        {
            object value = this[fieldName];
            JSON nested = AsJson(value);
            if (nested != null)
            {
                return nested;
            }
            nested = new JSON();
            if (value == null)
            {
                fields[fieldName] = nested;
            }
            return nested;
        }

        /// <summary>The array under the key with each item converted to T; an empty array when there is none.</summary>
        public T[] ToArray<T>(string fieldName)
        {
            IEnumerable items = this[fieldName] as IEnumerable;
            if (items == null || this[fieldName] is string)
            {
                return new T[0];
            }
            List<T> result = new List<T>();
            foreach (object item in items)
            {
                result.Add(ConvertItem<T>(item));
            }
            return result.ToArray();
        }

        public override string ToString()
        {
            return serialized;
        }

        private static T ConvertItem<T>(object item)
        {
            if (item is T same)
            {
                return same;
            }
            if (typeof(T) == typeof(JSON))
            {
                return (T)(object)(AsJson(item) ?? new JSON());
            }
            if (item == null)
            {
                return default(T);
            }
            return (T)Convert.ChangeType(item, typeof(T), CultureInfo.InvariantCulture);
        }

        private static JSON AsJson(object value)
        {
            if (value is JSON json)
            {
                return json;
            }
            if (value is IDictionary<string, object> dictionary)
            {
                return new JSON { fields = new Dictionary<string, object>(dictionary) };
            }
            return null;
        }

        private static JSON Parse(string text)
        {
            JSON result = new JSON();
            if (string.IsNullOrWhiteSpace(text))
            {
                return result;
            }
            JsonElement root;
            try
            {
                using (JsonDocument document = JsonDocument.Parse(text))
                {
                    root = document.RootElement.Clone();
                }
            }
            catch (JsonException e)
            {
                throw new FormatException("Not JSON: " + e.Message, e);
            }
            if (root.ValueKind == JsonValueKind.Null)
            {
                return result;
            }
            if (root.ValueKind != JsonValueKind.Object)
            {
                throw new FormatException("Not a JSON object: " + root.ValueKind);
            }
            return (JSON)ReadValue(root);
        }

        private static object ReadValue(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    JSON json = new JSON();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        json.fields[property.Name] = ReadValue(property.Value);
                    }
                    return json;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(ReadValue(item));
                    }
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    long whole;
                    if (element.TryGetInt64(out whole))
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

        private static void WriteValue(Utf8JsonWriter writer, object value)
        {
            switch (value)
            {
                case null:
                    writer.WriteNullValue();
                    return;
                case JSON json:
                    WriteObject(writer, json.fields);
                    return;
                case string text:
                    writer.WriteStringValue(text);
                    return;
                case bool flag:
                    writer.WriteBooleanValue(flag);
                    return;
                case char letter:
                    writer.WriteStringValue(letter.ToString());
                    return;
                case Enum named:
                    writer.WriteNumberValue(Convert.ToInt64(named, CultureInfo.InvariantCulture));
                    return;
                case float single:
                    WriteDouble(writer, single, single.ToString("R", CultureInfo.InvariantCulture));
                    return;
                case double number:
                    WriteDouble(writer, number, number.ToString("R", CultureInfo.InvariantCulture));
                    return;
                case decimal money:
                    writer.WriteNumberValue(money);
                    return;
                case ulong big:
                    writer.WriteNumberValue(big);
                    return;
                case sbyte _:
                case byte _:
                case short _:
                case ushort _:
                case int _:
                case uint _:
                case long _:
                    writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                    return;
                case IDictionary<string, object> dictionary:
                    WriteObject(writer, dictionary);
                    return;
                case IEnumerable items:
                    writer.WriteStartArray();
                    foreach (object item in items)
                    {
                        WriteValue(writer, item);
                    }
                    writer.WriteEndArray();
                    return;
                default:
                    writer.WriteStringValue(Convert.ToString(value, CultureInfo.InvariantCulture));
                    return;
            }
        }

        private static void WriteObject(Utf8JsonWriter writer, IDictionary<string, object> dictionary)
        {
            writer.WriteStartObject();
            foreach (KeyValuePair<string, object> pair in dictionary)
            {
                writer.WritePropertyName(pair.Key);
                WriteValue(writer, pair.Value);
            }
            writer.WriteEndObject();
        }

        /// <summary>NaN and infinities have no JSON form: they are written as null.</summary>
        private static void WriteDouble(Utf8JsonWriter writer, double value, string text)
        {
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                writer.WriteNullValue();
                return;
            }
            writer.WriteRawValue(text);
        }
    }
}

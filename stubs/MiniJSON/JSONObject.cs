// Stand-in for MiniJSON's JSONObject (the REST/IAP legacy path): a JSON object read into a dictionary.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;

namespace MiniJSON
{
    /// <summary>
    /// A parsed JSON object: nested objects are JSONObjects, arrays are List&lt;object&gt;, numbers are
    /// long (integral) or double, plus string, bool and null.
    /// </summary>
    public class JSONObject : Dictionary<string, object>
    {
        public JSONObject()
        {
        }

        /// <summary>Wraps an object taken out of a parsed tree (e.g. an element of GetArray).</summary>
        public JSONObject(object source)
        {
            var entries = source as IDictionary<string, object>;
            if (entries == null)
                return;
            foreach (var pair in entries)
                this[pair.Key] = pair.Value;
        }

        /// <summary>Returns null when the text is not a JSON object.</summary>
        public static JSONObject Parse(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;
            try
            {
                using (var document = JsonDocument.Parse(text))
                    return ToValue(document.RootElement) as JSONObject;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static object ToValue(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JSONObject();
                    foreach (var property in element.EnumerateObject())
                        obj[property.Name] = ToValue(property.Value);
                    return obj;
                case JsonValueKind.Array:
                    var list = new List<object>();
                    foreach (var item in element.EnumerateArray())
                        list.Add(ToValue(item));
                    return list;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    long integral;
                    if (element.TryGetInt64(out integral))
                        return integral;
                    return element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        object Find(string key)
        {
            object value;
            return key != null && TryGetValue(key, out value) ? value : null;
        }

        public string GetString(string key)
        {
            var value = Find(key);
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public JSONObject GetObject(string key)
        {
            return Find(key) as JSONObject;
        }

        public List<object> GetArray(string key)
        {
            return Find(key) as List<object>;
        }

        public double GetNumber(string key)
        {
            var value = Find(key);
            return value == null ? 0 : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        public int GetInt(string key)
        {
            return (int)GetNumber(key);
        }

        public bool GetBoolean(string key)
        {
            var value = Find(key);
            return value != null && Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }
    }
}

// Stand-in for SimpleJSON's JSONNode (behind the repo's SimpleJSON/JSON.cs facade): reads the AI config.
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace SimpleJSON
{
    /// <summary>
    /// One value of a parsed JSON tree. A missing key or a JSON null gives a node that equals null,
    /// has no children and reads as 0 or a null string, as SimpleJSON's nodes do.
    /// </summary>
    public class JSONNode
    {
        readonly JsonNode value;

        protected JSONNode(JsonNode value)
        {
            this.value = value;
        }

        public static JSONNode Parse(string aJSON)
        {
            return new JSONNode(JsonNode.Parse(aJSON));
        }

        public JSONNode this[string aKey]
        {
            get
            {
                JsonNode child = null;
                var obj = value as JsonObject;
                if (obj != null)
                    obj.TryGetPropertyValue(aKey, out child);
                return new JSONNode(child);
            }
        }

        /// <summary>The values of an object or the items of an array, in order.</summary>
        public IEnumerable<JSONNode> Children
        {
            get
            {
                var obj = value as JsonObject;
                if (obj != null)
                {
                    foreach (var pair in obj)
                        yield return new JSONNode(pair.Value);
                }
                var array = value as JsonArray;
                if (array != null)
                {
                    foreach (var item in array)
                        yield return new JSONNode(item);
                }
            }
        }

        /// <summary>The text of a string or number value; null for anything else.</summary>
        public string Value
        {
            get
            {
                var scalar = value as JsonValue;
                if (scalar == null)
                    return null;
                return scalar.GetValueKind() == JsonValueKind.String ? scalar.GetValue<string>() : scalar.ToJsonString();
            }
        }

        /// <summary>A number, or a string holding one, cut to an int; 0 otherwise.</summary>
        public int AsInt
        {
            get
            {
                double number;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? (int)number : 0;
            }
        }

        public static explicit operator string(JSONNode node)
        {
            return (object)node == null ? null : node.Value;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (b == null)
                return (object)a == null || a.value == null;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return value == null ? 0 : value.GetHashCode();
        }
    }
}

// Stand-in for the Unity engine (serialization): JsonUtility, with Unity's rules:
// the public fields and the [SerializeField] non-public fields of the object and of nested
// [Serializable] classes and structs, arrays and List<T> of those, enums as numbers; no
// properties, no dictionaries, no [NonSerialized] fields; a null nested object or list is
// written as an empty one; unknown JSON members are ignored and absent ones keep their value.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        // Unity stops nesting serializable classes at this depth.
        private const int MaxDepth = 10;

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
                return "";
            Type type = obj.GetType();
            if (type.IsPrimitive || type == typeof(string) || type.IsEnum || obj is IEnumerable)
                return "{}";
            var options = new JsonWriterOptions
            {
                Indented = prettyPrint,
                IndentSize = 4,
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
                SkipValidation = true,
            };
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, options))
                    WriteObject(writer, obj, type, 0);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (type == null)
                throw new ArgumentNullException("type");
            if (string.IsNullOrWhiteSpace(json))
                return null;
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object target = Activator.CreateInstance(type, true);
            using (JsonDocument doc = Parse(json))
                ReadObject(doc.RootElement, ref target, type, 0);
            return target;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null)
                throw new ArgumentNullException("objectToOverwrite");
            if (string.IsNullOrWhiteSpace(json))
                return;
            using (JsonDocument doc = Parse(json))
                ReadObject(doc.RootElement, ref objectToOverwrite, objectToOverwrite.GetType(), 0);
        }

        private static JsonDocument Parse(string json)
        {
            try
            {
                return JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        // The element type of an array or List<T>, or null.
        private static Type ElementType(Type type)
        {
            if (type.IsArray)
                return type.GetArrayRank() == 1 ? type.GetElementType() : null;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return type.GetGenericArguments()[0];
            return null;
        }

        private static void WriteObject(Utf8JsonWriter writer, object obj, Type type, int depth)
        {
            writer.WriteStartObject();
            if (depth <= MaxDepth)
            {
                foreach (FieldInfo f in SerializedFields.Of(type))
                {
                    writer.WritePropertyName(f.Name);
                    WriteValue(writer, f.GetValue(obj), f.FieldType, depth + 1);
                }
            }
            writer.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter writer, object value, Type type, int depth)
        {
            if (type == typeof(string))
            {
                writer.WriteStringValue((string)value ?? "");
                return;
            }
            if (type.IsEnum)
            {
                writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                return;
            }
            if (type == typeof(bool))
            {
                writer.WriteBooleanValue((bool)value);
                return;
            }
            if (type == typeof(float) || type == typeof(double))
            {
                double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                if (double.IsNaN(d) || double.IsInfinity(d))
                    writer.WriteRawValue(d.ToString(CultureInfo.InvariantCulture), true);
                else if (type == typeof(float))
                    writer.WriteRawValue(((float)value).ToString("R", CultureInfo.InvariantCulture), true);
                else
                    writer.WriteNumberValue(d);
                return;
            }
            if (type == typeof(ulong))
            {
                writer.WriteNumberValue((ulong)value);
                return;
            }
            if (type.IsPrimitive)
            {
                writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                return;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                writer.WriteStartObject();
                writer.WriteNumber("instanceID", InstanceId(value));
                writer.WriteEndObject();
                return;
            }
            Type element = ElementType(type);
            if (element != null)
            {
                writer.WriteStartArray();
                if (value != null && depth <= MaxDepth)
                {
                    // An element that is itself an array or List<T> goes through WriteValue again
                    // and comes out as a nested JSON array; Unity's serializer does not handle
                    // jagged arrays or nested lists and leaves such a field out.
                    foreach (object item in (IEnumerable)value)
                        WriteValue(writer, item, element, depth);
                }
                writer.WriteEndArray();
                return;
            }
            if (value == null)
                value = depth <= MaxDepth ? Activator.CreateInstance(type, true) : null;
            if (value == null)
            {
                writer.WriteStartObject();
                writer.WriteEndObject();
                return;
            }
            WriteObject(writer, value, type, depth);
        }

        private static int InstanceId(object value)
        {
            if (value == null)
                return 0;
            MethodInfo getId = value.GetType().GetMethod("GetInstanceID", Type.EmptyTypes);
            return getId != null ? (int)getId.Invoke(value, null) : 0;
        }

        private static void ReadObject(JsonElement element, ref object target, Type type, int depth)
        {
            if (element.ValueKind != JsonValueKind.Object)
                throw new ArgumentException("JSON must represent an object type.");
            if (depth > MaxDepth)
                return;
            foreach (FieldInfo f in SerializedFields.Of(type))
            {
                JsonElement member;
                if (!element.TryGetProperty(f.Name, out member))
                    continue;
                object current = f.GetValue(target);
                object value;
                if (TryReadValue(member, f.FieldType, current, depth + 1, out value))
                    f.SetValue(target, value);
            }
        }

        private static bool TryReadValue(JsonElement element, Type type, object current, int depth, out object value)
        {
            value = null;
            if (type == typeof(string))
            {
                if (element.ValueKind == JsonValueKind.String)
                    value = element.GetString();
                else if (element.ValueKind == JsonValueKind.Null)
                    value = "";
                else if (element.ValueKind == JsonValueKind.Number || element.ValueKind == JsonValueKind.True || element.ValueKind == JsonValueKind.False)
                    value = element.GetRawText();
                else
                    return false;
                return true;
            }
            if (type == typeof(bool))
            {
                if (element.ValueKind == JsonValueKind.True || element.ValueKind == JsonValueKind.False)
                    value = element.GetBoolean();
                else if (element.ValueKind == JsonValueKind.Number)
                    value = element.GetDouble() != 0.0;
                else
                    return false;
                return true;
            }
            if (type.IsPrimitive || type.IsEnum)
            {
                double number;
                if (element.ValueKind == JsonValueKind.Number)
                    number = element.GetDouble();
                else if (element.ValueKind == JsonValueKind.String && double.TryParse(element.GetString(), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                }
                else
                    return false;
                value = ToNumber(element, number, type);
                return true;
            }
            if (typeof(Object).IsAssignableFrom(type))
                return false;
            Type elementType = ElementType(type);
            if (elementType != null)
            {
                if (element.ValueKind != JsonValueKind.Array)
                    return false;
                var items = new List<object>();
                foreach (JsonElement item in element.EnumerateArray())
                {
                    object itemValue;
                    if (TryReadValue(item, elementType, null, depth, out itemValue))
                        items.Add(itemValue);
                    else
                        items.Add(DefaultOf(elementType));
                }
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(elementType, items.Count);
                    for (int i = 0; i < items.Count; i++)
                        array.SetValue(items[i], i);
                    value = array;
                }
                else
                {
                    var list = (IList)Activator.CreateInstance(type);
                    foreach (object item in items)
                        list.Add(item);
                    value = list;
                }
                return true;
            }
            if (element.ValueKind != JsonValueKind.Object)
                return false;
            object target = current ?? Activator.CreateInstance(type, true);
            ReadObject(element, ref target, type, depth);
            value = target;
            return true;
        }

        private static object ToNumber(JsonElement element, double number, Type type)
        {
            if (type == typeof(float))
                return (float)number;
            if (type == typeof(double))
                return number;
            long whole;
            if (element.ValueKind != JsonValueKind.Number || !element.TryGetInt64(out whole))
                whole = (long)number;
            if (type.IsEnum)
                return Enum.ToObject(type, whole);
            if (type == typeof(ulong))
            {
                ulong big;
                if (element.ValueKind == JsonValueKind.Number && element.TryGetUInt64(out big))
                    return big;
                return (ulong)whole;
            }
            return Convert.ChangeType(unchecked(whole), type, CultureInfo.InvariantCulture);
        }

        private static object DefaultOf(Type type)
        {
            if (type == typeof(string))
                return "";
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }
}

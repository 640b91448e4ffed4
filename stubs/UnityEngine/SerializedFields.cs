// Stand-in for the Unity engine (object model): which fields of a script Unity would serialize (public or
// [SerializeField], not [NonSerialized], of a type Unity can serialize). Instantiate copies these, and the
// blank placeholders fill the null ones. Classes of the stand-ins keep their private fields of such types too.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static readonly Dictionary<Type, List<FieldInfo>> s_Cache = new Dictionary<Type, List<FieldInfo>>();

        /// <summary>The fields of a component, ScriptableObject or [Serializable] class that Unity keeps.</summary>
        internal static List<FieldInfo> Of(Type type)
        {
            List<FieldInfo> list;
            if (s_Cache.TryGetValue(type, out list))
                return list;
            list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Object) || t == typeof(Component) || t == typeof(MonoBehaviour) || t == typeof(Transform)
                    || t == typeof(GameObject) || t == typeof(ScriptableObject))
                    break;
                bool ownStandIn = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                        continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType))
                        continue;
                    bool kept = ownStandIn || f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (kept && (IsSerializable(f.FieldType) || (ownStandIn && f.FieldType.IsValueType)))
                        list.Add(f);
                }
            }
            s_Cache[type] = list;
            return list;
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            if (t.IsArray)
                return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializable(t.GetGenericArguments()[0]);
            if (t.IsAbstract || t.IsInterface || t.IsGenericTypeDefinition)
                return false;
            if (t.IsValueType && t.Assembly == typeof(Object).Assembly)
                return true;
            return t.IsSerializable && !t.IsGenericType && t.Assembly != typeof(object).Assembly;
        }
    }
}

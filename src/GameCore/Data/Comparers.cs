using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace GameCore.Data
{
    /// <summary>
    /// Equality comparers for enum types that compare by the int value, so that dictionaries and
    /// cells keyed by an enum neither box nor use reflection. InitAsync finds the comparer classes
    /// (marked with ComparerAttribute) and registers one instance for each enum type.
    /// </summary>
    public static class Comparers
    {
        static readonly Dictionary<Type, object> _comparers = new Dictionary<Type, object>();

        /// <summary>
        /// A coroutine: registers the marked comparers, one a frame.
        /// </summary>
        public static IEnumerator InitAsync()
        {
            foreach (var type in typeof(Comparers).Assembly.GetTypes())
            {
                var attribute = type.GetCustomAttribute<ComparerAttribute>();
                if (attribute == null || type.IsAbstract || _comparers.ContainsKey(attribute.type))
                    continue;
                _comparers[attribute.type] = Activator.CreateInstance(type);
                yield return null;
            }
        }

        /// <summary>
        /// Compares and hashes an enum value by the int that ToInt gives for it.
        /// </summary>
        public abstract class EnumComp<T> : IEqualityComparer<T>
        {
            protected abstract int ToInt(T obj);

            public bool Equals(T x, T y)
            {
                return ToInt(x) == ToInt(y);
            }

            public int GetHashCode(T obj)
            {
                return ToInt(obj);
            }
        }
    }
}

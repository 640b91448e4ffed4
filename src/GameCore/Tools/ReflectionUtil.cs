using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameCore.Data;

namespace GameCore.Tools
{
    public static class ReflectionUtil
    {
        /// <summary>
        /// Creates an object of the type with the full name given, from this assembly, with the
        /// constructor that takes the arguments; null when no such type exists.
        /// </summary>
        public static T Instantiate<T>(string typeName, params object[] args) where T : class
        {
            var type = typeof(ReflectionUtil).Assembly.GetType(typeName);
            if (type == null) return null;
            return (T) Activator.CreateInstance(type, args);
        }

        /// <summary>
        /// The states an object holds in its instance fields (its own and inherited, public or
        /// not), each set up from its StateTarget attribute, ordered by phase and then by field
        /// name, and given its index in that order. Fields still null are skipped.
        /// </summary>
        public static List<IGameInstanceState> GatherStateFieldsSortedByPhaseAndName(object obj)
        {
            var found = new List<KeyValuePair<string, IGameInstanceState>>();
            var names = new HashSet<string>();
            for (var type = obj.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!typeof(IGameInstanceState).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAssignableFrom(typeof(IGameInstanceState))) continue;
                    var state = field.GetValue(obj) as IGameInstanceState;
                    if (state == null || !names.Add(field.Name)) continue;
                    var attribute = (StateTargetAttribute) Attribute.GetCustomAttribute(field, typeof(StateTargetAttribute));
                    if (attribute != null)
                    {
                        state.TargetType = attribute.TargetType;
                        state.UpdateFrequency = attribute.Frequency;
                        state.UpdateRange = attribute.Range;
                        state.UseHistory = state.UseHistory || attribute.UseHistory;
                        state.UsedByInput = attribute.UsedByInput;
                    }
                    found.Add(new KeyValuePair<string, IGameInstanceState>(field.Name, state));
                }
            }

            var result = found
                .OrderBy(pair => pair.Value.Phase)
                .ThenBy(pair => pair.Key, StringComparer.Ordinal)
                .Select(pair => pair.Value)
                .ToList();
            for (var i = 0; i < result.Count; i++) result[i].SetIndex(i);
            return result;
        }
    }
}

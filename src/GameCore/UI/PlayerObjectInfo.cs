/*
 * Holds a serializable list of name and value strings that mirror reactive cells. Each Add method
 * creates a Property, names it from an enum member or string with an optional prefix, and binds
 * the cell so Value is rewritten as text on every change.
 */
using System;
using System.Collections.Generic;
using GameCore.Common.Game.Abilities;
using GameCore.Common.Game.Properties;
using GameCore.Data;
using GameCore.Data.MapObjects;
using UnityEngine;

namespace GameCore.UI
{
    [Serializable]
    public class PlayerObjectInfo
    {
        public List<Property> Properties = new List<Property>();

        /// <summary>
        /// Properties keep the order in which they were added.
        /// </summary>
        public void AddIntProperty<T>(ICell<int> value, T prop, string prefix = "")
        {
            var p = new Property();
            Properties.Add(p);
            p.InitIntProperty(value, prefix + GetName(prop));
        }

        public void AddFloatProperty<T>(ICell<float> value, T prop, string prefix = "")
        {
            var p = new Property();
            Properties.Add(p);
            p.InitFloatProperty(value, prefix + GetName(prop));
        }

        public void AddBoolProperty<T>(ICell<bool> value, T prop, string prefix = "")
        {
            var p = new Property();
            Properties.Add(p);
            p.InitBoolProperty(value, prefix + GetName(prop));
        }

        /// <summary>
        /// A string prop is used as the name unchanged. Anything else goes to Enum.GetName, which
        /// throws ArgumentException if T is not an enum type.
        /// </summary>
        private string GetName<T>(T prop)
        {
            if (typeof(T) == typeof(string))
                return prop as string;
            else
                return Enum.GetName(typeof(T), prop);
        }

        [Serializable]
        public class Property
        {
            public string Name;
            public string Value;

            public void InitIntProperty(ICell<int> property, string name)
            {
                Name = name;
                property.Bind(v =>
                {
                    Value = v.ToString();
                });
            }

            public void InitFloatProperty(ICell<float> property, string name)
            {
                Name = name;
                property.Bind(v =>
                {
                    Value = v.ToString();
                });
            }

            public void InitBoolProperty(ICell<bool> property, string name)
            {
                Name = name;
                property.Bind(v =>
                {
                    Value = v.ToString();
                });
            }
        }
    }
}

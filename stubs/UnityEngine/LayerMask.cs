// Stand-in for the Unity engine (maths): LayerMask and the layer-name table.
// The built-in layers have Unity's numbers; a project layer gets the next free
// user layer (8..31) the first time its name is asked for, as the tag manager would hold it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        private static readonly string[] Names = CreateNames();

        private int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= Names.Length)
                return "";
            lock (Names)
                return Names[layer] ?? "";
        }

        /// <summary>
        /// Unity's NameToLayer gives -1 for a name the tag manager does not hold, but here that
        /// name is stored, so LayerToName then returns it and GetMask sets its bit.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
                return -1;
            lock (Names)
            {
                int free = -1;
                for (int i = 0; i < Names.Length; i++)
                {
                    if (Names[i] == layerName)
                        return i;
                    if (free < 0 && i >= 8 && Names[i] == null)
                        free = i;
                }
                if (free >= 0)
                    Names[free] = layerName;
                return free;
            }
        }

        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null)
                throw new ArgumentNullException("layerNames");
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1)
                    mask |= 1 << layer;
            }
            return mask;
        }

        private static string[] CreateNames()
        {
            string[] names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            return names;
        }
    }
}

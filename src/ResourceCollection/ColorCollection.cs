/*
 * Provides theme colors and per-level color lists, with lookups that take a 1-based level and
 * clamp it to the list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ResourceCollection
{
    public class ColorCollection : MonoBehaviour
    {
        public static ColorCollection inst
        {
            get
            {
                // Looked up from MainResourcesCollection on every access rather than cached.
                return MainResourcesCollection.inst.GetComponent<ColorCollection>();
            }
        }

        public Color colorArrowGray;
        public Color colorArrowGreen;
        public Color colorArrowRed;

        public Color colorSurvivorLight;
        public Color colorManiacLight;

        public List<Color> colorsItemsLevel = new List<Color>(); 
        public List<Color> colorsItemsLevelRarityText = new List<Color>();
        public List<Color> colorsSkillsLevel = new List<Color>();
         
        public Color GetItemLevelColor(int lvl)
        {
            // Level 1 maps to index 0.
            return GetValueFromList(colorsItemsLevel, lvl - 1);
        }

        public Color GetItemLevelRarityTextColor(int lvl)
        {
            return GetValueFromList(colorsItemsLevelRarityText, lvl - 1);
        }

        public Color GetSkillLevelColor(int lvl)
        {
            return GetValueFromList(colorsSkillsLevel, lvl - 1);
        }

        //Номер от 0 до N
        private Color GetValueFromList(List<Color> colorList, int num)
        {
            // Clamping example with 3 colors: level 0 gives -1 and returns the first color, and
            // level 5 gives 4 and returns the last color, at index 2.
            if(num < 0) { return colorList[0]; }
            if(num >= colorList.Count) { return colorList[colorList.Count - 1]; } 
            return colorList[num];
        }
    } 
}

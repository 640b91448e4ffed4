using System.Collections.Generic;
using GameCore.Net.Rest;

namespace GameCore.Data
{
    /// <summary>
    /// A character of the config (GameConfig.Character): its role, when it unlocks, its basic
    /// properties, its attribute values per level and its skills by skill level.
    /// </summary>
    public class CharacterData
    {
        public readonly int id;
        public readonly Role role;
        public readonly int unlockLevel;
        public readonly int fragments;
        public readonly bool ready;

        /// <summary>
        /// Property values by CharacterPropertyEnum key.
        /// </summary>
        public readonly Dictionary<int, float> basicProperties = new Dictionary<int, float>();

        /// <summary>
        /// By character level: attribute values by CharacterAttributeEnum key.
        /// </summary>
        public readonly Dictionary<int, Dictionary<int, int>> levels = new Dictionary<int, Dictionary<int, int>>();

        /// <summary>
        /// By skill level (from 1).
        /// </summary>
        public readonly Dictionary<int, CharacterSkillData> skills = new Dictionary<int, CharacterSkillData>();

        /// <summary>
        /// How far the character sees: its vision_distance property.
        /// </summary>
        public float visionDistance
        {
            get
            {
                float value;
                return basicProperties.TryGetValue((int) CharacterPropertyEnum.vision_distance, out value) ? value : 0f;
            }
        }

        /// <summary>
        /// The character has a woman's voice (Mary, 2, and Lina, 4, in AudioList); the config has no
        /// such column.
        /// </summary>
        public bool isWoman
        {
            get { return id == 2 || id == 4; }
        }

        public CharacterData(int id, GameConfig.Types.Character row)
        {
            this.id = id;
            role = (Role) (int) row.Role;
            unlockLevel = row.UnlockLevel;
            fragments = row.Fragments;
            ready = row.Ready;
            foreach (var kv in row.BasicProperties)
                basicProperties[kv.Key] = kv.Value;
            foreach (var kv in row.Levels)
                levels[kv.Key] = new Dictionary<int, int>(kv.Value.Attributes);
            foreach (var kv in row.Skills)
                skills[kv.Key] = new CharacterSkillData(id, kv.Key, kv.Value);
        }

        /// <summary>
        /// The attribute's value at a character level; 0 for a level or attribute the config does
        /// not list (e.g. level 0).
        /// </summary>
        public int GetAttribute(int level, CharacterAttributeEnum attribute)
        {
            Dictionary<int, int> attributes;
            int value;
            if (levels.TryGetValue(level, out attributes) && attributes.TryGetValue((int) attribute, out value))
                return value;
            return 0;
        }

        /// <summary>
        /// The skill of a skill level, or null past the last one.
        /// </summary>
        public CharacterSkillData GetSkill(int level)
        {
            CharacterSkillData skill;
            return skills.TryGetValue(level, out skill) ? skill : null;
        }
    }
}

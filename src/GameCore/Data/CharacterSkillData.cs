using GameCore.Net.Rest;

namespace GameCore.Data
{
    /// <summary>
    /// A character skill of the config (GameConfig.Character.CharacterSkill): the skill level it
    /// belongs to, the character level it needs, and what it gives. title and description are its
    /// localization terms.
    /// </summary>
    public class CharacterSkillData
    {
        public readonly int id;
        public readonly int charId;
        public readonly int level;
        public readonly int charLevel;
        public readonly SkillType type;
        public readonly int subType;
        public readonly float value;

        public CharacterSkillData(int charId, int level, GameConfig.Types.Character.Types.CharacterSkill row)
        {
            id = row.Id;
            this.charId = charId;
            this.level = level;
            charLevel = row.CharLevel;
            type = (SkillType) row.Type;
            subType = row.SubType;
            value = row.Value;
        }

        public string title
        {
            get { return "Skill_title_" + id; }
        }

        public string description
        {
            get { return "Skill_description_" + id; }
        }
    }
}

/*
 * Creates a skill by reflection from the class named by effectname. It passes the skill's data and
 * the parameter line for the 1-based level, then sets the skill's level and id.
 */
using GameCore.Common.Game.Effects;
using GameCore.Data;

namespace GameCore.Common.Game.Skills {
    public static class SkillFactory {
        public static BaseSkill CreateSkill (SkillData data, int level)
        {
            BaseSkill skill = GameCore.Tools.ReflectionUtil.Instantiate<BaseSkill>("GameCore.Common.Game.Skills." + data.effectname, data, data.parameters [level-1]);
            skill.level = level;
            skill.id = data.id;
            return skill;
        }
    }
}

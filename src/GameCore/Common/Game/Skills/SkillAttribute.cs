using System;

namespace GameCore.Common.Game.Skills
{
    /// <summary>
    /// Ties a skill class to its skill type and tells how its value reads.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class SkillAttribute : Attribute
    {
        public readonly CustomSkillTypes Type;
        public readonly SkillValueType ValueType;

        public SkillAttribute(CustomSkillTypes type, SkillValueType valueType)
        {
            Type = type;
            ValueType = valueType;
        }
    }
}

namespace GameCore.Common.Game.Skills
{
    /// <summary>
    /// How a skill's config value reads: a plain number, or percents.
    /// </summary>
    public enum SkillValueType
    {
        Integer,
        Percents
    }
}

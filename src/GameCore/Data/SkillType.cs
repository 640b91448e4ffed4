namespace GameCore.Data
{
    /// <summary>
    /// The kind of a character skill; the value is the type of the skill in the config
    /// (GameConfig.Character.CharacterSkill.type). A CharacterAttribute skill adds its value to the
    /// attribute named by its subType.
    /// </summary>
    public enum SkillType
    {
        CharacterAttribute,
        Damage,
        Cooldown,
        CooldownActive,
        Segment,
        SegmentPoint,
        SurviveTime,
        Resurrect
    }
}

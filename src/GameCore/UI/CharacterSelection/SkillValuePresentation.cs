namespace GameCore.UI.CharacterSelection
{
    /// <summary>
    /// None is zero, so a default presentation shows no unit.
    /// </summary>
    public enum SkillValuePresentation
    {
        None,
        Interger,
        Percents,
        Milliseconds
    }
}

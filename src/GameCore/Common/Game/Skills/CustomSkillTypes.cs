namespace GameCore.Common.Game.Skills
{
    /// <summary>
    /// The skills that have a class of their own (SkillAttribute ties the class to its type).
    /// </summary>
    public enum CustomSkillTypes
    {
        Compassion,
        Ambulance,
        Bandage,
        Grounding,
        Stealth,
        PerfectRescuer,
        Resistance,
        Athlete,
        Destruct,
        BloodThirst,
        Immunity,
        FacesOfDeath
    }
}

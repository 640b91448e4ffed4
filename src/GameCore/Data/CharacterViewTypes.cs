namespace GameCore.Data
{
    /// <summary>
    /// The look of a character; each value is the id of the character that has it
    /// (see ViewTypeExt.ToCharacterViewType), and it is sent as a byte.
    /// </summary>
    public enum CharacterViewTypes
    {
        None = 0,
        Runner = 1,
        Medic = 2,
        Hunter = 3,
        Rogue = 4,
        Soldier = 5,
        Scientist = 6,
        Butcher = 101,
        Cultist = 102
    }
}

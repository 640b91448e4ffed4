namespace GameCore.Data
{
    /// <summary>
    /// A character attribute; the value is the key of the attribute in
    /// GameConfig.characterAttributes and in a character level's attributes.
    /// </summary>
    public enum CharacterAttributeEnum
    {
        SurvivorMedicine = 1
    }
}

namespace GameCore.Data
{
    /// <summary>
    /// The side a character plays; the values match the protocol's GameConfig.CharacterRole.
    /// </summary>
    public enum Role
    {
        Survivor = 0,
        Maniac = 1
    }
}

namespace GameCore.Data
{
    /// <summary>
    /// The kind of damage a player takes; the name is also the name of its particle prefab.
    /// </summary>
    public enum DamageType
    {
        Blood,
        Poison,
        Electrical
    }
}

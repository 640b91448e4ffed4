namespace GameCore.Data
{
    /// <summary>
    /// What a spawn point of a level is for.
    /// </summary>
    public enum SpawnType
    {
        Survivor,
        Maniac,
        Generator,
        Chest,
        Door,
        Gate,
        Exit,
        Cage
    }
}

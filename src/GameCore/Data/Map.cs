namespace GameCore.Data
{
    /// <summary>
    /// The maps a match is played on. The value is the map id of the protocol and the name is the
    /// name of the map's level files (Config/&lt;name&gt;).
    /// </summary>
    public enum Map
    {
        Bunker = 1,
        Temple = 2,
        Village = 3
    }
}

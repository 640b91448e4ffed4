namespace GameCore.Data
{
    /// <summary>
    /// Why a player screams; sent as a short in the scream event.
    /// </summary>
    public enum ScreamType
    {
        Fear,
        Pain
    }
}

namespace GameCore.Net.Rest
{
    /// <summary>
    /// Why a sequenced process starts: its first start, or a restart after it got no response.
    /// </summary>
    public enum StartProcTypes
    {
        Start,
        Restart
    }
}

namespace GameCore.Data
{
    /// <summary>
    /// The outcome of a hit; sent as a byte by HitResultEvent.
    /// </summary>
    public enum HitResultTypes
    {
        Miss,
        SimpleHit,
        CriticalHit,
        Dodge
    }
}

namespace GameCore.UI.Map
{
    /// <summary>
    /// Values follow declaration order; Normal is zero and is the default.
    /// </summary>
    public enum ManiacState
    {
        Normal, Buff, Debuff, Disconnected
    }
}

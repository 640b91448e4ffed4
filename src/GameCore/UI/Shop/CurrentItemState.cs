namespace GameCore.UI.Shop
{
    /// <summary>
    /// Lock is zero here as in ItemState, but Upgrade is 2 here and 3 there.
    /// </summary>
    public enum CurrentItemState
    {
        Lock,
        Unlcok,
        Upgrade
    }
}

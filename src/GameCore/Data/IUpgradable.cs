namespace GameCore.Data
{
    /// <summary>
    /// A config level that is bought for silver.
    /// </summary>
    public interface IUpgradable
    {
        int Silver { get; }
    }
}

namespace GameCore.Common.Game
{
    /// <summary>
    /// Allows the action T (one of the I...Action markers) while Allow is true.
    /// </summary>
    public interface IAllowProperty<T> : IPropertyCarrier
    {
        ICell<bool> Allow { get; }
    }
}

namespace GameCore.Common.Game
{
    /// <summary>
    /// The carrier takes no critical hits.
    /// </summary>
    public interface INoCriticalProperty : IPropertyCarrier
    {
    }
}

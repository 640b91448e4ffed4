using GameCore.Data;

namespace GameCore.Common.Game
{
    /// <summary>
    /// Lets the carrier see minimap events; null for an event it has no say in.
    /// </summary>
    public interface ICanSeeEventProperty : IPropertyCarrier
    {
        ICell<bool> GetCanSeeEventProperty(MinimapEvent eventType);
    }
}

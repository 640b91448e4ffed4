using GameCore.Data;

namespace GameCore.Common.Game.Effects
{
    /// <summary>
    /// An effect that puts its carrier in a state while it is active; the carrier's state is the
    /// highest of them.
    /// </summary>
    public interface IStateProperty : IPropertyCarrier
    {
        ICell<PlayerState> State { get; }
    }
}

namespace GameCore.Common.Game
{
    /// <summary>
    /// The carrier does not scream from fear.
    /// </summary>
    public interface INoFearScreamProperty : IPropertyCarrier
    {
    }
}

namespace GameCore.Common.Game
{
    /// <summary>
    /// The carrier does not scream from pain.
    /// </summary>
    public interface INoPainScreamProperty : IPropertyCarrier
    {
    }
}

namespace GameCore.Common.Game
{
    /// <summary>
    /// Makes the carrier's abilities silent (no sound for the survivors).
    /// </summary>
    public interface ISilenceProperty : IPropertyCarrier
    {
    }
}

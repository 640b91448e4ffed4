namespace GameCore.Common.Game
{
    /// <summary>
    /// The carrier leaves no footsteps while healthy.
    /// </summary>
    public interface INoNormalStepsProperty : IPropertyCarrier
    {
    }
}

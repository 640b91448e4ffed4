namespace GameCore.Common.Game
{
    /// <summary>
    /// The carrier leaves no footsteps while wounded.
    /// </summary>
    public interface INoWoundedStepsProperty : IPropertyCarrier
    {
    }
}

namespace GameCore.Common.Game
{
    /// <summary>
    /// An effect, skill or item that gives its carrier properties (the property interfaces below
    /// derive from it); PlayerProperties gathers them from the carrier's effects and skills.
    /// </summary>
    public interface IPropertyCarrier
    {
    }
}

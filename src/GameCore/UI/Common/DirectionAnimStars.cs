namespace GameCore.UI.Common
{
    /// <summary>
    /// Forward is zero and is the default; Backward is one.
    /// </summary>
    public enum DirectionAnimStars
    {
        Forward,
        Backward
    }
}

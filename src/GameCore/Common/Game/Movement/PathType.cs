namespace GameCore.Common.Game.Movement
{
    /// <summary>
    /// The kind of path to find: from a point to a point, away from a point (scored by squared
    /// distance or by raycast), or the simple escape from the maniac.
    /// </summary>
    public enum PathType
    {
        ABPath,
        FleePathSquared,
        FleePathRaycast,
        EscapeSimple
    }
}

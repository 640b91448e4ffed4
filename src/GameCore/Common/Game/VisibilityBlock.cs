using System;

namespace GameCore.Common.Game
{
    /// <summary>
    /// What stands between two points, one flag per physics layer that blocks the line
    /// (see PhysicsLayers). AbilityBlockWithoutDoors is set by what blocks abilities other than
    /// doors.
    /// </summary>
    [Flags]
    public enum VisibilityBlock
    {
        None = 0,
        transparent = 1,
        opaque = 2,
        wall = 4,
        AbilityBlockWithoutDoors = 8
    }
}

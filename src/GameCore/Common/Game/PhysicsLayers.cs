namespace GameCore.Common.Game
{
    /// <summary>
    /// The physics layers that a visibility raycast tests, one at a time (the scene's layers
    /// "DoorsTransparent", "Doors", "Walls" and "Obstacles").
    /// </summary>
    public enum PhysicsLayers
    {
        DoorsTransparent,
        Doors,
        Walls,
        Obstacles
    }
}

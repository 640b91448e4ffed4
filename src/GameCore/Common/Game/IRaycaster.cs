using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game
{
    /// <summary>
    /// Tells what blocks the line from one game instance to another within a distance (the client
    /// casts rays in the scene, the server has no scene). useRefs asks the client to cast between
    /// the objects' head points.
    /// </summary>
    public interface IRaycaster
    {
        VisibilityBlock Raycast(GameInstance seer, GameInstance target, float distance, bool useRefs = false);
    }
}

using System;
using GameCore.Data;
using GameCore.Data.MapObjects;

namespace GameCore.Common.Game
{
    /// <summary>
    /// What blocks the view between the level's players and its instances, through the raycaster of
    /// the side the level runs on (set by InitDistancesAndVisibility).
    /// </summary>
    public class LevelVisibility : IDisposable
    {
        public static IRaycaster Raycaster { get; set; }

        /// <summary>
        /// The VisibilityBlock flag that a hit on the physics layer sets.
        /// </summary>
        public static VisibilityBlock PhysicsLayersToVisibilityBlock(PhysicsLayers layer)
        {
            throw new NotImplementedException();
        }

        public VisibilityBlock GetVisibility(PlayerObject seer, GameInstance target, float distance, bool useRefs)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The blocks between the player and the target, kept up to date as they move.
        /// </summary>
        public ICell<VisibilityBlock> GetVisibilityCell(PlayerObject seer, GameInstance target)
        {
            throw new NotImplementedException();
        }

        public void Dispose()
        {
            throw new NotImplementedException();
        }
    }
}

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
        /// <summary>
        /// Per thread, as each side sets its own: the in-process server's match runs on a thread of its own.
        /// </summary>
        [field: ThreadStatic]
        public static IRaycaster Raycaster { get; set; }

        private bool _disposed;

        /// <summary>
        /// The VisibilityBlock flag that a hit on the physics layer sets.
        /// </summary>
        public static VisibilityBlock PhysicsLayersToVisibilityBlock(PhysicsLayers layer)
        {
            switch (layer)
            {
                case PhysicsLayers.DoorsTransparent:
                    return VisibilityBlock.transparent;
                case PhysicsLayers.Doors:
                    return VisibilityBlock.opaque;
                case PhysicsLayers.Walls:
                    return VisibilityBlock.wall;
                case PhysicsLayers.Obstacles:
                    return VisibilityBlock.AbilityBlockWithoutDoors;
                default:
                    return VisibilityBlock.None;
            }
        }

        /// <summary>
        /// What blocks the line from the player to the target within the distance; nothing while
        /// no raycaster is set.
        /// </summary>
        public VisibilityBlock GetVisibility(PlayerObject seer, GameInstance target, float distance, bool useRefs)
        {
            if (_disposed || Raycaster == null || seer == null || target == null) return VisibilityBlock.None;
            return Raycaster.Raycast(seer, target, distance, useRefs);
        }

        /// <summary>
        /// The blocks between the player and the target, kept up to date as they move.
        /// </summary>
        public ICell<VisibilityBlock> GetVisibilityCell(PlayerObject seer, GameInstance target)
        {
            return seer.Position.Merge(target.Position, (from, to) => GetVisibility(seer, target, from.Distance(to), false));
        }

        public void Dispose()
        {
            _disposed = true;
        }
    }
}

/*
 * Builds and runs paths with the Pathfinding library. ConstructPath wraps a library Path in a
 * BasePath, and FindPath runs it through the player's Seeker and returns the result as 2D points.
 * The Seeker comes from Level.PathfindingControllers, which MoveController.Ready fills.
 */
using System;
using System.Collections.Generic;
using GameCore.Data;
using GameCore.Data.MapObjects;
using GameCore.Tools;
using Pathfinding;
using UnityEngine;

namespace GameCore.Common.Game.Movement
{
    public class AStarPathfinder : IPathfinder
    {
        /// <summary>
        /// Reused result buffer. Each callback gets this same list, which is cleared on the next
        /// result, so callers must copy whatever they keep.
        /// </summary>
        private readonly List<Point> _temp = new List<Point>(100);
        
        /// <summary>
        /// Both ends go through HeightRaycast first. For the flee types, to is the point to move
        /// away from and the third argument is the search length. A type not listed leaves the
        /// wrapped path null.
        /// </summary>
        public BasePath ConstructPath(Point from, Point to, PathType type, object astar = null)
        {
            var start = from.HeightRaycast();
            var end = to.HeightRaycast();
            Path path = null;
            switch (type)
            {
                case PathType.ABPath:
                    path = ABPath.Construct(start, end);
                    break;
                case PathType.FleePathSquared:
                    var fleeSquared = FleePath.Construct(start, end, 20000);
                    fleeSquared.aimStrength = 0.9f;
                    fleeSquared.spread = 8000;
                    path = fleeSquared;
                    break;
                case PathType.FleePathRaycast:
                    var fleeRaycast = FleePath.Construct(start, end, 15000); 
                    fleeRaycast.aimStrength = 1f;
                    path = fleeRaycast;
                    break;
            }
            return  new BasePath(from, to, path);
        }

        public void FindPath(PlayerObject player, BasePath path, Action<List<Point>> callback)
        {
            // Caches the Seeker on the player on first use. The dictionary lookup throws
            // KeyNotFoundException if no Seeker was registered.
            if (player.PathFinder == null)
            {
                player.PathFinder = Level.PathfindingControllers[player.instanceId];
            }
            var seeker = (Seeker) player.PathFinder;
            seeker.StartPath((Path) path.Path, result =>
            {
                _temp.Clear();
                for (int i = 0, c = result.vectorPath.Count; i < c; i++)
                {
                    _temp.Add(result.vectorPath[i].ConvertTopDownTo2D());
                }
                callback(_temp);
            });
        }
    }
}

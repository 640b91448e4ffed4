using System;
using System.Collections.Generic;
using GameCore.Data;
using Pathfinding;
using UnityEngine;

namespace GameCore.Common.Game.Movement
{
    /// <summary>
    /// The server's pathfinder: paths on the walk graph of the level's AStarCarrier. Map points
    /// (x, y) are the graph's world points (x, 0, -y), as on the client (GeomUtils).
    /// </summary>
    public class AStarCarrierPathfinder : IPathfinder
    {
        /// <summary>
        /// How far the simple escape runs straight away from the point it flees.
        /// </summary>
        public const float EscapeDistance = 10f;

        private readonly Level _level;

        public AStarCarrierPathfinder(Level level)
        {
            _level = level;
        }

        /// <summary>
        /// The paths the server's bots walk: from a point to a point, and the simple escape, the
        /// path to the point EscapeDistance straight away from the point fled; other kinds have no
        /// path here.
        /// </summary>
        public BasePath ConstructPath(Point from, Point to, PathType type, object astar = null)
        {
            Path path = null;
            switch (type)
            {
                case PathType.ABPath:
                    path = ABPath.Construct(ToWorld(from), ToWorld(to));
                    break;
                case PathType.EscapeSimple:
                    var away = (from - to).Normalize();
                    if (away.Length() == 0f) away = Point.FromAngle(0f);
                    path = ABPath.Construct(ToWorld(from), ToWorld(from + away * EscapeDistance));
                    break;
            }
            return new BasePath(from, to, path);
        }

        /// <summary>
        /// Runs the path on the walk graph of the level's carrier and calls
        /// back with its points; with no graph or no way there the points are empty.
        /// </summary>
        public void FindPath(PlayerObject player, BasePath path, Action<List<Point>> callback)
        {
            var points = new List<Point>();
            var astar = _level.pathfinding != null ? _level.pathfinding.astar : null;
            var aStarPath = path.Path as Path;
            if (astar != null && aStarPath != null)
            {
                // Paths are calculated on the active AstarPath: the level's own is made active for
                // the call, since each match on the server has its own.
                var active = AstarPath.active;
                AstarPath.active = astar;
                try
                {
                    AstarPath.StartPath(aStarPath);
                }
                finally
                {
                    AstarPath.active = active;
                }
                if (!aStarPath.error)
                {
                    foreach (var point in aStarPath.vectorPath)
                    {
                        points.Add(new Point(point.x, -point.z));
                    }
                }
            }
            callback(points);
        }

        private static Vector3 ToWorld(Point point)
        {
            return new Vector3(point.x, 0f, -point.y);
        }
    }
}

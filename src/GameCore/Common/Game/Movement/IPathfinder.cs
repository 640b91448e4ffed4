using System;
using System.Collections.Generic;
using GameCore.Data;

namespace GameCore.Common.Game.Movement
{
    /// <summary>
    /// Finds paths on the map (the A* graph of the side it runs on; astar is the server's AstarPath
    /// when given).
    /// </summary>
    public interface IPathfinder
    {
        BasePath ConstructPath(Point from, Point to, PathType type, object astar = null);

        /// <summary>
        /// Finds the path for the player and calls back with its points.
        /// </summary>
        void FindPath(PlayerObject player, BasePath path, Action<List<Point>> callback);
    }
}

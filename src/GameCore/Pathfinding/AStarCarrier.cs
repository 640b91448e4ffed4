using GameCore.Tools;
using UnityEngine;

namespace GameCore.Pathfinding
{
    /// <summary>
    /// The pathfinding of a server-side match: an AstarPath of its own (on an object of its own,
    /// since the server has no scene) loaded with the map's walk graph. The graph settings are
    /// kept for the graph's owner; the A* stand-in does not read them.
    /// </summary>
    public class AStarCarrier
    {
        public readonly AstarPath astar;
        private readonly RoutineScheduler _scheduler;
        private readonly string _settings;

        public AStarCarrier(RoutineScheduler scheduler, byte[] graph, string settings)
        {
            _scheduler = scheduler;
            _settings = settings;
            astar = new GameObject("AStarCarrier").AddComponent<AstarPath>();
            astar.data.DeserializeGraphs(graph);
        }
    }
}

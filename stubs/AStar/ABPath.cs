// Stand-in for the A* Pathfinding Project's ABPath: the shortest path from one point to another.
using UnityEngine;

namespace Pathfinding
{
    public class ABPath : Path
    {
        public Vector3 startPoint;
        public Vector3 endPoint;

        public static ABPath Construct(Vector3 start, Vector3 end, OnPathDelegate callback = null)
        {
            return new ABPath { startPoint = start, endPoint = end, callback = callback };
        }

        /// <summary>Runs from the walkable node nearest the start to the one nearest the end.</summary>
        protected override void Calculate(GridGraph graph)
        {
            var from = graph.GetNearest(startPoint);
            var to = graph.GetNearest(endPoint);
            if (from.node == null || from.node.Area != to.node.Area)
            {
                error = true;
                return;
            }
            int[] parents;
            var cost = graph.Search(from.node, new[] { to.node }, float.PositiveInfinity, out parents);
            if (float.IsPositiveInfinity(cost[to.node.NodeIndex]))
            {
                error = true;
                return;
            }
            vectorPath = PointsAlong(graph.Trace(parents, to.node), from.position, to.position);
        }
    }
}

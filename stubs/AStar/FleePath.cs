// Stand-in for the A* Pathfinding Project's FleePath: a path away from a point, as long as the search length.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pathfinding
{
    public class FleePath : Path
    {
        public Vector3 startPoint;
        public Vector3 avoidPoint;
        /// <summary>How far the path may run, in cost units (1000 = one world unit).</summary>
        public int searchLength;
        /// <summary>0..1: at 1 the path ends among the reachable nodes furthest from the avoided point, lower widens that choice.</summary>
        public float aimStrength;
        /// <summary>How much nearer to the avoided point (cost units) an end node may be than the furthest and still be picked at random.</summary>
        public int spread = 5000;

        public static FleePath Construct(Vector3 start, Vector3 avoid, int searchLength, OnPathDelegate callback = null)
        {
            return new FleePath { startPoint = start, avoidPoint = avoid, searchLength = searchLength, callback = callback };
        }

        /// <summary>
        /// Reaches every node within searchLength of the start, then ends at a random one of those whose distance
        /// from the avoided point is within spread / 1000 + (1 - aimStrength) * furthest of the furthest.
        /// </summary>
        protected override void Calculate(GridGraph graph)
        {
            var from = graph.GetNearest(startPoint);
            if (from.node == null)
            {
                error = true;
                return;
            }
            int[] parents;
            var cost = graph.Search(from.node, new GridNode[0], searchLength / 1000f, out parents);
            var reached = graph.nodes.Where(node => !float.IsPositiveInfinity(cost[node.NodeIndex])).ToList();
            float furthest = reached.Max(node => Vector3.Distance(node.position, avoidPoint));
            float window = spread / 1000f + (1f - Mathf.Clamp01(aimStrength)) * furthest;
            List<GridNode> ends = reached.Where(node => Vector3.Distance(node.position, avoidPoint) >= furthest - window).ToList();
            var end = ends[Random.Range(0, ends.Count)];
            vectorPath = PointsAlong(graph.Trace(parents, end), from.position, end == from.node ? from.position : end.position);
        }
    }
}

// Stand-in for the A* Pathfinding Project's MultiTargetPath: the shortest paths from one point to several.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Pathfinding
{
    public class MultiTargetPath : Path
    {
        public Vector3 startPoint;
        public Vector3[] targetPoints;
        /// <summary>The path to each target (empty when it is out of reach).</summary>
        public List<Vector3>[] vectorPaths;
        OnPathDelegate[] callbacks;

        /// <summary>callbackDelegates[i] gets the path with vectorPath set to the path to target i; callback gets it with the shortest one.</summary>
        public static MultiTargetPath Construct(Vector3 start, Vector3[] targets, OnPathDelegate[] callbackDelegates, OnPathDelegate callback = null)
        {
            return new MultiTargetPath { startPoint = start, targetPoints = targets, callbacks = callbackDelegates, callback = callback };
        }

        protected override void Calculate(GridGraph graph)
        {
            vectorPaths = targetPoints.Select(target => new List<Vector3>()).ToArray();
            var from = graph.GetNearest(startPoint);
            if (from.node == null)
            {
                error = true;
                return;
            }
            var ends = targetPoints.Select(graph.GetNearest).ToArray();
            var goals = ends.Where(end => end.node.Area == from.node.Area).Select(end => end.node).Distinct().ToList();
            int[] parents;
            var cost = graph.Search(from.node, goals, float.PositiveInfinity, out parents);
            for (int i = 0; i < ends.Length; i++)
            {
                if (goals.Contains(ends[i].node) && !float.IsPositiveInfinity(cost[ends[i].node.NodeIndex]))
                    vectorPaths[i] = PointsAlong(graph.Trace(parents, ends[i].node), from.position, ends[i].position);
            }
            error = vectorPaths.All(points => points.Count == 0);
        }

        protected override void Complete(OnPathDelegate requesterCallback)
        {
            for (int i = 0; callbacks != null && i < callbacks.Length; i++)
            {
                vectorPath = vectorPaths == null ? new List<Vector3>() : vectorPaths[i];
                callbacks[i]?.Invoke(this);
            }
            vectorPath = vectorPaths == null ? new List<Vector3>() : vectorPaths.Where(points => points.Count > 0).OrderBy(LengthOf).FirstOrDefault() ?? new List<Vector3>();
            base.Complete(requesterCallback);
        }
    }
}

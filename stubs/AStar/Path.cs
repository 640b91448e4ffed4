// Stand-in for the A* Pathfinding Project's Path and OnPathDelegate: a path request, calculated at once
// (synchronously) on the graph of an AstarPath, then handed to its callbacks.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);

    public abstract class Path
    {
        /// <summary>The points to walk through, from the start point to the end point; empty on error.</summary>
        public List<Vector3> vectorPath = new List<Vector3>();
        /// <summary>True when no path was found (no graph, no walkable node, or the end is out of reach).</summary>
        public bool error;
        protected OnPathDelegate callback;

        public float GetTotalLength()
        {
            return LengthOf(vectorPath);
        }

        protected static float LengthOf(List<Vector3> points)
        {
            float length = 0f;
            for (int i = 1; i < points.Count; i++)
                length += Vector3.Distance(points[i - 1], points[i]);
            return length;
        }

        /// <summary>Calculates the path on the first graph of the given AstarPath, then calls the callbacks.</summary>
        internal void Run(AstarPath astar, OnPathDelegate requesterCallback)
        {
            vectorPath = new List<Vector3>();
            error = false;
            if (astar == null || astar.data.graphs.Length == 0)
                error = true;
            else
                Calculate(astar.data.graphs[0]);
            Complete(requesterCallback);
        }

        protected abstract void Calculate(GridGraph graph);

        protected virtual void Complete(OnPathDelegate requesterCallback)
        {
            callback?.Invoke(this);
            requesterCallback?.Invoke(this);
        }

        /// <summary>The start point, the centres of the nodes between, and the end point.</summary>
        protected static List<Vector3> PointsAlong(List<GridNode> nodes, Vector3 start, Vector3 end)
        {
            var points = new List<Vector3> { start };
            for (int i = 1; i < nodes.Count - 1; i++)
                points.Add(nodes[i].position);
            points.Add(end);
            return points;
        }
    }
}

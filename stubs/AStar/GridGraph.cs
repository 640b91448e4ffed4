// Stand-in for the A* Pathfinding Project's GridGraph: a flat grid of square nodes, each linked to its 8
// neighbours (a diagonal only where both sides are walkable), searched with A* / Dijkstra.
// Its data is loaded from the plain text format that AstarData.DeserializeGraphs reads (see AstarData.cs).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public class GridGraph
    {
        static readonly int[] neighbourX = { 1, 0, -1, 0, 1, -1, -1, 1 };
        static readonly int[] neighbourZ = { 0, 1, 0, -1, 1, 1, -1, -1 };

        public readonly int width;
        public readonly int depth;
        readonly float nodeSize;
        /// <summary>Node (x, z) is nodes[z * width + x].</summary>
        public readonly GridNode[] nodes;
        public readonly GraphTransform transform;

        internal GridGraph(int width, int depth, float nodeSize, Vector3 center, bool[] walkable)
        {
            this.width = width;
            this.depth = depth;
            this.nodeSize = nodeSize;
            transform = new GraphTransform(new Vector3(center.x - width * nodeSize / 2f, center.y, center.z - depth * nodeSize / 2f), nodeSize);
            nodes = new GridNode[width * depth];
            for (int z = 0; z < depth; z++)
            {
                for (int x = 0; x < width; x++)
                {
                    int index = z * width + x;
                    nodes[index] = new GridNode(index, x, z, transform.Transform(new Vector3(x + 0.5f, 0f, z + 0.5f)), walkable[index]);
                }
            }
            FloodFill();
        }

        /// <summary>Numbers the connected walkable regions, so that a search between two of them fails at once.</summary>
        internal void FloodFill()
        {
            foreach (var node in nodes)
                node.Area = 0;
            int area = 0;
            var open = new Stack<GridNode>();
            foreach (var seed in nodes)
            {
                if (!seed.Walkable || seed.Area != 0)
                    continue;
                seed.Area = ++area;
                open.Push(seed);
                while (open.Count > 0)
                {
                    foreach (var link in Neighbours(open.Pop()))
                    {
                        if (link.Key.Area != 0)
                            continue;
                        link.Key.Area = area;
                        open.Push(link.Key);
                    }
                }
            }
        }

        /// <summary>The walkable nodes reachable in one step from a node, with the cost of the step.</summary>
        IEnumerable<KeyValuePair<GridNode, float>> Neighbours(GridNode node)
        {
            for (int i = 0; i < 8; i++)
            {
                var next = NodeAt(node.XCoordinateInGrid + neighbourX[i], node.ZCoordinateInGrid + neighbourZ[i]);
                if (next == null || !next.Walkable)
                    continue;
                if (i >= 4 && !(IsWalkable(node.XCoordinateInGrid + neighbourX[i], node.ZCoordinateInGrid) && IsWalkable(node.XCoordinateInGrid, node.ZCoordinateInGrid + neighbourZ[i])))
                    continue;
                yield return new KeyValuePair<GridNode, float>(next, i < 4 ? nodeSize : nodeSize * 1.41421356f);
            }
            foreach (var link in node.connections)
            {
                if (link.Key.Walkable)
                    yield return new KeyValuePair<GridNode, float>(link.Key, link.Value / 1000f);
            }
        }

        GridNode NodeAt(int x, int z)
        {
            return x < 0 || z < 0 || x >= width || z >= depth ? null : nodes[z * width + x];
        }

        bool IsWalkable(int x, int z)
        {
            var node = NodeAt(x, z);
            return node != null && node.Walkable;
        }

        /// <summary>The nearest walkable node, and the point of it nearest to the position (at the node's height).</summary>
        internal NNInfo GetNearest(Vector3 position)
        {
            var local = transform.InverseTransform(position);
            int cx = Mathf.Clamp(Mathf.FloorToInt(local.x), 0, width - 1);
            int cz = Mathf.Clamp(Mathf.FloorToInt(local.z), 0, depth - 1);
            GridNode best = null;
            float bestDistance = float.PositiveInfinity;
            for (int ring = 0; ring < Math.Max(width, depth); ring++)
            {
                if (best != null && (ring - 1) * nodeSize > bestDistance)
                    break;
                for (int x = cx - ring; x <= cx + ring; x++)
                {
                    for (int z = cz - ring; z <= cz + ring; z++)
                    {
                        if (Math.Max(Math.Abs(x - cx), Math.Abs(z - cz)) != ring || !IsWalkable(x, z))
                            continue;
                        var node = NodeAt(x, z);
                        float distance = Vector3.Distance(ClosestPointOnNode(node, position), position);
                        if (distance < bestDistance)
                        {
                            best = node;
                            bestDistance = distance;
                        }
                    }
                }
            }
            return new NNInfo(best, best == null ? position : ClosestPointOnNode(best, position));
        }

        Vector3 ClosestPointOnNode(GridNode node, Vector3 position)
        {
            float half = nodeSize / 2f;
            return new Vector3(Mathf.Clamp(position.x, node.position.x - half, node.position.x + half), node.position.y,
                Mathf.Clamp(position.z, node.position.z - half, node.position.z + half));
        }

        /// <summary>Sets the walkability of the nodes whose centres lie inside the bounds (seen from above).</summary>
        internal void UpdateGraph(GraphUpdateObject update)
        {
            if (!update.modifyWalkability)
                return;
            var min = update.bounds.min;
            var max = update.bounds.max;
            foreach (var node in nodes)
            {
                var p = node.position;
                if (p.x >= min.x && p.x <= max.x && p.z >= min.z && p.z <= max.z)
                    node.Walkable = update.setWalkability;
            }
            FloodFill();
        }

        /// <summary>
        /// Searches from the start node outwards, cheapest first, until every goal is settled, no node within
        /// maxCost is left, or (with one goal) A* reaches it. Returns each node's cost (infinity if not reached)
        /// and the node it was reached from (-1 for none).
        /// </summary>
        internal float[] Search(GridNode start, ICollection<GridNode> goals, float maxCost, out int[] parents)
        {
            var cost = new float[nodes.Length];
            parents = new int[nodes.Length];
            var closed = new bool[nodes.Length];
            for (int i = 0; i < nodes.Length; i++)
            {
                cost[i] = float.PositiveInfinity;
                parents[i] = -1;
            }
            GridNode target = null;
            if (goals.Count == 1)
            {
                foreach (var goal in goals)
                    target = goal;
            }
            var pending = new HashSet<GridNode>(goals);
            var open = new PriorityQueue<GridNode, float>();
            cost[start.NodeIndex] = 0f;
            open.Enqueue(start, 0f);
            while (open.Count > 0)
            {
                var node = open.Dequeue();
                if (closed[node.NodeIndex])
                    continue;
                closed[node.NodeIndex] = true;
                pending.Remove(node);
                if (goals.Count > 0 && pending.Count == 0)
                    break;
                foreach (var link in Neighbours(node))
                {
                    float reached = cost[node.NodeIndex] + link.Value;
                    var next = link.Key;
                    if (reached > maxCost || reached >= cost[next.NodeIndex])
                        continue;
                    cost[next.NodeIndex] = reached;
                    parents[next.NodeIndex] = node.NodeIndex;
                    open.Enqueue(next, reached + (target == null ? 0f : Vector3.Distance(next.position, target.position)));
                }
            }
            return cost;
        }

        /// <summary>The nodes from the start to the given node, following the parents a Search returned.</summary>
        internal List<GridNode> Trace(int[] parents, GridNode end)
        {
            var path = new List<GridNode>();
            for (int index = end.NodeIndex; index >= 0; index = parents[index])
                path.Add(nodes[index]);
            path.Reverse();
            return path;
        }
    }
}

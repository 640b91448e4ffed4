// Stand-in for the A* Pathfinding Project's NNInfo: the answer of a nearest-node query.
using UnityEngine;

namespace Pathfinding
{
    public struct NNInfo
    {
        /// <summary>The nearest walkable node; null when the graph has none.</summary>
        public readonly GridNode node;
        /// <summary>The point of that node nearest to the query, at the node's height.</summary>
        public readonly Vector3 position;

        public NNInfo(GridNode node, Vector3 position)
        {
            this.node = node;
            this.position = position;
        }
    }
}

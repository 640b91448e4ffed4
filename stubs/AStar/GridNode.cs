// Stand-in for the A* Pathfinding Project's GridNode: one square of a GridGraph.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public class GridNode
    {
        /// <summary>Links added by AddConnection, besides the grid neighbours, with their cost (1000 = one world unit).</summary>
        internal readonly List<KeyValuePair<GridNode, uint>> connections = new List<KeyValuePair<GridNode, uint>>();

        public readonly int NodeIndex;
        public readonly int XCoordinateInGrid;
        public readonly int ZCoordinateInGrid;
        /// <summary>The centre of the node in world space.</summary>
        public readonly Vector3 position;
        public bool Walkable;
        /// <summary>A label kept for the caller; every tag may be walked.</summary>
        public uint Tag;
        /// <summary>The connected region the node belongs to (0 when not walkable); set by FloodFill.</summary>
        internal int Area;

        internal GridNode(int index, int x, int z, Vector3 position, bool walkable)
        {
            NodeIndex = index;
            XCoordinateInGrid = x;
            ZCoordinateInGrid = z;
            this.position = position;
            Walkable = walkable;
        }

        /// <summary>Adds a one-way link to another node (or sets its cost if there is one).</summary>
        public void AddConnection(GridNode node, uint cost)
        {
            connections.RemoveAll(link => link.Key == node);
            connections.Add(new KeyValuePair<GridNode, uint>(node, cost));
        }
    }
}

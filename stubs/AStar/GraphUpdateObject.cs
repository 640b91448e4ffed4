// Stand-in for the A* Pathfinding Project's GraphUpdateObject: an area of the graph to change.
using UnityEngine;

namespace Pathfinding
{
    public class GraphUpdateObject
    {
        public Bounds bounds;
        /// <summary>Only when true are the nodes in the bounds set to setWalkability.</summary>
        public bool modifyWalkability;
        public bool setWalkability;

        public GraphUpdateObject(Bounds bounds)
        {
            this.bounds = bounds;
        }
    }
}

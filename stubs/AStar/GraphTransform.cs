// Stand-in for the A* Pathfinding Project's GraphTransform: world space to a grid graph's node space, where
// node (x, z) covers x..x+1 and z..z+1 and y is the height above the graph.
using UnityEngine;

namespace Pathfinding
{
    public class GraphTransform
    {
        readonly Vector3 origin;
        readonly float nodeSize;

        public GraphTransform(Vector3 origin, float nodeSize)
        {
            this.origin = origin;
            this.nodeSize = nodeSize;
        }

        public Vector3 Transform(Vector3 local)
        {
            return new Vector3(origin.x + local.x * nodeSize, origin.y + local.y, origin.z + local.z * nodeSize);
        }

        public Vector3 InverseTransform(Vector3 world)
        {
            return new Vector3((world.x - origin.x) / nodeSize, world.y - origin.y, (world.z - origin.z) / nodeSize);
        }

        public Bounds InverseTransform(Bounds world)
        {
            var local = new Bounds();
            local.SetMinMax(InverseTransform(world.min), InverseTransform(world.max));
            return local;
        }
    }
}

// Stand-in for the A* Pathfinding Project's IntRect: a rectangle of grid cells, bounds included.
using System;

namespace Pathfinding
{
    public struct IntRect
    {
        public int xmin;
        public int ymin;
        public int xmax;
        public int ymax;

        public IntRect(int xmin, int ymin, int xmax, int ymax)
        {
            this.xmin = xmin;
            this.ymin = ymin;
            this.xmax = xmax;
            this.ymax = ymax;
        }

        /// <summary>The cells in both; empty (max below min) when they do not overlap.</summary>
        public static IntRect Intersection(IntRect a, IntRect b)
        {
            return new IntRect(Math.Max(a.xmin, b.xmin), Math.Max(a.ymin, b.ymin), Math.Min(a.xmax, b.xmax), Math.Min(a.ymax, b.ymax));
        }
    }
}

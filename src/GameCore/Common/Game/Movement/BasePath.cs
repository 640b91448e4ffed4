using GameCore.Data;

namespace GameCore.Common.Game.Movement
{
    /// <summary>
    /// A path to walk: its ends and the pathfinder's own path object (Path, e.g. an A* path) until
    /// it is found, then the points to walk as a chain of nodes from Current.
    /// </summary>
    public class BasePath
    {
        public class Node
        {
            public Point point;
            public Node next;
        }

        public readonly Point From;
        public readonly Point To;
        public readonly object Path;

        public Node Current;

        public BasePath(Point from, Point to, object path)
        {
            From = from;
            To = to;
            Path = path;
        }

        public bool IsEmpty
        {
            get { return Current == null; }
        }
    }
}

using System;

namespace GameCore.Tools
{
    /// <summary>
    /// The bounds of a map in scene coordinates (x from left to right, z from bottom to top), as
    /// ExportLevel writes them into the level file.
    /// </summary>
    [Serializable]
    public struct MapSize
    {
        public float left;
        public float top;
        public float right;
        public float bottom;
    }
}

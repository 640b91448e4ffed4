using System;
using System.Collections.Generic;

namespace GameCore.Data
{
    /// <summary>
    /// A spawn point as the level file stores it (filled by the SpawnPoint component of the scene):
    /// where it is, what it is for, the collider box of its object (centre x1 y1 z1, size x2 y2 z2),
    /// the object's floor rectangle (four x,z corners) and its anchor points (x,y pairs).
    /// </summary>
    [Serializable]
    public class SpawnData
    {
        public string instanceId;
        public SpawnType type;
        public Point position;

        public float x1;
        public float y1;
        public float z1;
        public float x2;
        public float y2;
        public float z2;

        public bool hasRect;
        public List<float> rectRaw;
        public List<float> anchorsRaw;

        /// <summary>
        /// Set in a match once the point has been used, so that it is not picked again.
        /// </summary>
        [NonSerialized]
        public bool ignore;
    }
}

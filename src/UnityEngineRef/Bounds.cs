namespace UnityEngineRef
{
    /// <summary>
    /// An axis-aligned box (centre and size) for the Unity-free server files; it converts to and
    /// from UnityEngine.Bounds without loss.
    /// </summary>
    public struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public static implicit operator UnityEngine.Bounds(Bounds b)
        {
            return new UnityEngine.Bounds(b.center, b.size);
        }

        public static implicit operator Bounds(UnityEngine.Bounds b)
        {
            return new Bounds(b.center, b.size);
        }
    }
}

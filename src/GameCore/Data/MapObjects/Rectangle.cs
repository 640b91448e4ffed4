namespace GameCore.Data.MapObjects
{
    using System;

    /// <summary>
    /// A quadrangle on the map plane given by its four corners in order (a map object's floor
    /// rectangle, see GameInstance.Rect).
    /// </summary>
    [Serializable]
    public struct Rectangle
    {
        public Point a;
        public Point b;
        public Point c;
        public Point d;

        public Rectangle(Point a, Point b, Point c, Point d)
        {
            this.a = a;
            this.b = b;
            this.c = c;
            this.d = d;
        }
    }
}

using System;

namespace GameCore.Data
{
    /// <summary>
    /// A point or vector on the map plane. The plane is the top-down view of the scene with
    /// y = -z (see GeomUtils.ConvertTopDownTo2D). Angles are yaws in degrees, as the scene uses them:
    /// 0 points along the scene's +z (here (0, -1)) and 90 along +x (here (1, 0)).
    /// </summary>
    [Serializable]
    public struct Point : IEquatable<Point>
    {
        /// <summary>
        /// Scale of the fixed-point shorts that SerializeX and SerializeY give (0.1 unit).
        /// </summary>
        const float SerializeScale = 10f;

        public float x;
        public float y;

        /// <summary>
        /// "No point": a point far outside every map; test it with empty.
        /// </summary>
        public static readonly Point Empty = new Point(float.MaxValue, float.MaxValue);

        public Point(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public bool empty
        {
            get { return x == float.MaxValue && y == float.MaxValue; }
        }

        /// <summary>
        /// The unit vector of a yaw in degrees.
        /// </summary>
        public static Point FromAngle(float angle)
        {
            var rad = angle * MathF.PI / 180f;
            return new Point(MathF.Sin(rad), -MathF.Cos(rad));
        }

        public static float Dot(Point a, Point b)
        {
            return a.x * b.x + a.y * b.y;
        }

        /// <summary>
        /// The z of the 3-D cross product: positive when b lies counter-clockwise of a in this
        /// plane's coordinates.
        /// </summary>
        public static float Cross(Point a, Point b)
        {
            return a.x * b.y - a.y * b.x;
        }

        /// <summary>
        /// The vector from a to b.
        /// </summary>
        public static Point GetVector(Point a, Point b)
        {
            return b - a;
        }

        /// <summary>
        /// The point at t of the way from a to b, t clamped to [0, 1].
        /// </summary>
        public static Point Lerp(Point a, Point b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return new Point(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        /// <summary>
        /// Crossing of the segments p1-p2 and p3-p4. When the lines cross, point gets the crossing
        /// point, onFirst whether it lies on p1-p2 and onSecond whether it lies on p3-p4. Returns
        /// true when the segments themselves cross; parallel segments never do.
        /// </summary>
        public static bool LineIntersection(Point p1, Point p2, Point p3, Point p4, ref Point point, ref bool onFirst, ref bool onSecond)
        {
            var r = p2 - p1;
            var s = p4 - p3;
            var denominator = Cross(r, s);
            if (denominator == 0f)
            {
                onFirst = false;
                onSecond = false;
                return false;
            }

            var q = p3 - p1;
            var t = Cross(q, s) / denominator;
            var u = Cross(q, r) / denominator;
            point = p1 + r * t;
            onFirst = t >= 0f && t <= 1f;
            onSecond = u >= 0f && u <= 1f;
            return onFirst && onSecond;
        }

        /// <summary>
        /// The position a move input was sent from.
        /// </summary>
        public static Point Deserialize(MoveInput input)
        {
            return new Point(input.X, input.Y);
        }

        public short SerializeX()
        {
            return (short) MathF.Round(x * SerializeScale);
        }

        public short SerializeY()
        {
            return (short) MathF.Round(y * SerializeScale);
        }

        public float Distance(Point other)
        {
            return (other - this).Length();
        }

        public float Length()
        {
            return MathF.Sqrt(x * x + y * y);
        }

        /// <summary>
        /// Scales this vector to the given length and returns it; a zero vector stays zero.
        /// </summary>
        public Point SetLength(float length)
        {
            var current = Length();
            if (current > 0f)
            {
                x *= length / current;
                y *= length / current;
            }
            return this;
        }

        /// <summary>
        /// Makes this vector a unit vector and returns it; a zero vector stays zero.
        /// </summary>
        public Point Normalize()
        {
            return SetLength(1f);
        }

        /// <summary>
        /// This vector turned by a yaw in degrees (FromAngle(a).Rotate(b) is FromAngle(a + b)).
        /// </summary>
        public Point Rotate(float angle)
        {
            var rad = angle * MathF.PI / 180f;
            var cos = MathF.Cos(rad);
            var sin = MathF.Sin(rad);
            return new Point(x * cos - y * sin, x * sin + y * cos);
        }

        /// <summary>
        /// The yaw of this vector in degrees, in (-180, 180]; the inverse of FromAngle.
        /// </summary>
        public float Direction()
        {
            return MathF.Atan2(x, -y) * 180f / MathF.PI;
        }

        /// <summary>
        /// The yaw from this point towards target.
        /// </summary>
        public float Direction(Point target)
        {
            return (target - this).Direction();
        }

        public static Point operator +(Point a, Point b)
        {
            return new Point(a.x + b.x, a.y + b.y);
        }

        public static Point operator -(Point a, Point b)
        {
            return new Point(a.x - b.x, a.y - b.y);
        }

        public static Point operator *(Point a, float k)
        {
            return new Point(a.x * k, a.y * k);
        }

        public static Point operator *(float k, Point a)
        {
            return new Point(a.x * k, a.y * k);
        }

        public static bool operator ==(Point a, Point b)
        {
            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(Point a, Point b)
        {
            return !(a == b);
        }

        public bool Equals(Point other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is Point && this == (Point) obj;
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(x, y);
        }

        public override string ToString()
        {
            return empty ? "(empty)" : string.Format("({0}, {1})", x, y);
        }
    }
}

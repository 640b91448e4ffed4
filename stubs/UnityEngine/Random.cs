// Stand-in for the Unity engine (maths): Random, one seeded generator for the whole run.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random generator = new System.Random();
        private static int currentSeed;

        public static int seed
        {
            get { return currentSeed; }
            set { InitState(value); }
        }

        public static void InitState(int seed)
        {
            currentSeed = seed;
            // The numbers for a given seed follow System.Random's sequence, so they never match
            // what Unity's own generator gives for the same seed.
            generator = new System.Random(seed);
        }

        // In [0, 1], both ends included.
        public static float value
        {
            get { return (float)(generator.Next(0, 16777217) / 16777216.0); }
        }

        // In [min, max], both ends included.
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        // In [min, max), the upper end excluded; min when max <= min.
        public static int Range(int min, int max)
        {
            if (max <= min)
                return min;
            return generator.Next(min, max);
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = generator.NextDouble() * Math.PI * 2.0;
                double r = Math.Sqrt(generator.NextDouble());
                return new Vector2((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double zz = generator.NextDouble() * 2.0 - 1.0;
                double angle = generator.NextDouble() * Math.PI * 2.0;
                double r = Math.Sqrt(1.0 - zz * zz);
                return new Vector3((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)), (float)zz);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get { return onUnitSphere * (float)Math.Pow(generator.NextDouble(), 1.0 / 3.0); }
        }

        public static Quaternion rotation
        {
            get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); }
        }
    }
}

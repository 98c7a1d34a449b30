// Stand-in for UnityEngine.Random (Unity engine): a seedable generator; Range(int,int) excludes max, Range(float,float) includes it.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static readonly object s_Lock = new object();
        private static System.Random s_Random = new System.Random();

        public static void InitState(int seed)
        {
            lock (s_Lock)
            {
                s_Random = new System.Random(seed);
            }
        }

        private static double NextDouble()
        {
            lock (s_Lock)
            {
                return s_Random.NextDouble();
            }
        }

        public static float value => (float)NextDouble();

        public static float Range(float minInclusive, float maxInclusive)
        {
            float t = value;
            return minInclusive + (maxInclusive - minInclusive) * t;
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive == minInclusive)
            {
                return minInclusive;
            }
            if (maxExclusive > minInclusive)
            {
                return minInclusive + (int)(NextDouble() * ((long)maxExclusive - minInclusive));
            }
            return minInclusive - (int)(NextDouble() * ((long)minInclusive - maxExclusive));
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float a = (float)(NextDouble() * Math.PI * 2);
                float r = (float)Math.Sqrt(1f - z * z);
                return new Vector3(r * (float)Math.Cos(a), r * (float)Math.Sin(a), z);
            }
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float a = (float)(NextDouble() * Math.PI * 2);
                float r = (float)Math.Sqrt(NextDouble());
                return new Vector2(r * (float)Math.Cos(a), r * (float)Math.Sin(a));
            }
        }

        public static Quaternion rotation => Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f));
    }
}

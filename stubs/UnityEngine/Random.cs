// Stand-in for UnityEngine.Random (Unity engine): a seedable generator; Range(int,int) excludes max, Range(float,float) includes it.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static readonly object s_Lock = new object();
        private static System.Random s_Random = new System.Random();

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
    }
}

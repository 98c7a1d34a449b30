using UnityEngine;

public static class SunnyRandom
{
    public static float GetRandom(float min, float maxExclusive)
    {
        float value = min + (maxExclusive - min) * Random.value;
        return value < maxExclusive ? value : min;
    }

    // the same seed always gives the same value in [0, 1)
    public static float GetRandom(int seed)
    {
        uint hash = (uint)seed;
        hash ^= hash >> 16;
        hash *= 0x7feb352d;
        hash ^= hash >> 15;
        hash *= 0x846ca68b;
        hash ^= hash >> 16;
        return (hash & 0xFFFFFF) / (float)0x1000000;
    }
}

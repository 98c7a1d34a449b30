public static class Utility
{
    public static long Max(long a, long b, long c)
    {
        return System.Math.Max(a, System.Math.Max(b, c));
    }

    public static string GetUniqId()
    {
        return TeldeTor.Utils.GetUniqId();
    }
}

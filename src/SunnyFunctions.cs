/*
 * Static math helpers: axis-based distance and closeness checks, Bernstein-form Bezier curves of
 * degree two to four, rounding of second counts to whole weeks, days, hours or minutes using
 * Game.Utils.Time constants, and a sine curve for scale animations.
 */
using UnityEngine;

public class SunnyFunctions
{
    public static int Precision = 100;
    public static float Sqr(float a)
    {
        return a * a;
    }

    public static float Vector3Distance(Vector3 a,Vector3 b)
    {
        // Sum of absolute axis differences, not straight-line length: (0,0,0) to (1,2,2) gives 5,
        // where Euclidean distance would give 3.
        return Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y) + Mathf.Abs(a.z - b.z);
    }
    
    public static bool IsVector3Close(Vector3 a, Vector3 b , float gresh)
    {
        // Passes only if every axis differs by at most gresh, inclusive, so the region is a box
        // rather than a sphere.
        return Mathf.Abs(a.x - b.x) <= gresh && Mathf.Abs(a.y - b.y) <= gresh && Mathf.Abs(a.z - b.z) <= gresh;
    }

    /// <summary>
    /// Quadratic curve: t = 0 gives p0 and t = 1 gives p2, while p1 only pulls the curve. t is not
    /// clamped, so values outside 0 to 1 extrapolate.
    /// </summary>
    public static Vector3 GetBeziePoint(Vector3 p0, Vector3 p1, Vector3 p2, float t)
    {
        return (1 - t) * (1 - t) * p0 + 2 * t * (1 - t) * p1 + t * t * p2;
    }
    /// <summary>
    /// Cubic form with weights 1, 3, 3, 1; at t = 0.5 these become 1/8, 3/8, 3/8, 1/8.
    /// </summary>
    public static Vector3 GetBeziePoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3,float t)
    {
        return
            (1 - t) * (1 - t) * (1 - t) * p0 +
            3 * t * (1 - t) * (1 - t) * p1 +
            3 * t * t * (1 - t) * p2 +
            t * t * t * p3;
    }
    /// <summary>
    /// Quartic form with weights 1, 4, 6, 4, 1; the float overload below computes the same curve
    /// for a single component.
    /// </summary>
    public static Vector3 GetBeziePoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4, float t)
    {
        return
            (1 - t) * (1 - t) * (1 - t) * (1 - t) * p0 +
            4 * t * (1 - t) * (1 - t) * (1 - t) * p1 +
            6 * t * t * (1 - t) * (1 - t) * p2 +
            4 * t * t * t * (1 - t) * p3 +
            t * t * t * t * p4;
    }
    public static float GetBeziePoint(float p0, float p1, float p2, float p3, float p4, float t)
    {
        return
            (1 - t) * (1 - t) * (1 - t) * (1 - t) * p0 +
            4 * t * (1 - t) * (1 - t) * (1 - t) * p1 +
            6 * t * t * (1 - t) * (1 - t) * p2 +
            4 * t * t * t * (1 - t) * p3 +
            t * t * t * t * p4;
    }
    #region time conversion

    /// <summary>
    /// Rounds up into the next-smaller unit below the largest one present: 1 day 1 hour 30 minutes
    /// becomes 26 hours, and exactly 1 day becomes 25 hours because the +1 is unconditional. Times
    /// of a week or more return whole days, and times under an hour return unchanged.
    /// </summary>
    public static int ConvertTimeToShortForm(int time)
    {
        int weeks = time / Game.Utils.Time.SecsInWeek;
        if (weeks > 0)
        {
            time -= weeks * Game.Utils.Time.SecsInDay * 7;
            int days = time / Game.Utils.Time.SecsInDay;
            return (weeks * 7 + days + 1) * Game.Utils.Time.SecsInDay;
        }

        int day = time / Game.Utils.Time.SecsInDay;
        if (day > 0)
        {
            time -= day * Game.Utils.Time.SecsInDay;
            int hours = time / Game.Utils.Time.SecsInHour;
            return (day * 24 + hours + 1) * Game.Utils.Time.SecsInHour;
        }
        int hour = time / Game.Utils.Time.SecsInHour;
        if (hour > 0)
        {
            time -= hour * Game.Utils.Time.SecsInHour;
            int mins = time / Game.Utils.Time.SecsInMin;
            return (hour * 60 + mins +1) * Game.Utils.Time.SecsInMin;
        }
        return time;
    }

    /// <summary>
    /// Truncates to whole multiples of the largest unit present: 1 day 5 hours becomes 1 day, and
    /// 59 seconds stays 59.
    /// </summary>
    public static int ConvertTimeToSingleForm(int time)
    {
        int weeks = time / Game.Utils.Time.SecsInWeek;
        if (weeks > 0)
            return weeks * Game.Utils.Time.SecsInDay * 7;

        int day = time / Game.Utils.Time.SecsInDay;
        if (day > 0)
       
            return day * Game.Utils.Time.SecsInDay;

        int hour = time / Game.Utils.Time.SecsInHour;
        if (hour > 0)
          
            return hour * Game.Utils.Time.SecsInHour;
        int min = time / Game.Utils.Time.SecsInMin;
        if (min > 0)
            return min * Game.Utils.Time.SecsInMin;
        return time;
    }
    /// <summary>
    /// Rounds up to the largest unit present: 1 day 5 hours becomes 2 days, exactly 1 day stays 1
    /// day, and times under a minute return unchanged.
    /// </summary>
    public static int ConvertTimeToLongSingleForm(int time)
    {
        int weeks = time / Game.Utils.Time.SecsInWeek;
        if (weeks > 0)
        {
            time -= weeks *Game.Utils.Time.SecsInDay*7;
            if (time > 0)
                ++weeks;
            return weeks * Game.Utils.Time.SecsInDay * 7;
        }
            

        int day = time / Game.Utils.Time.SecsInDay;
        if (day > 0)
        {
            time -= day * Game.Utils.Time.SecsInDay;
            if (time > 0)
                ++day;
            return day * Game.Utils.Time.SecsInDay;
        }
            

        int hour = time / Game.Utils.Time.SecsInHour;
        if (hour > 0)
        {
            time -= hour * Game.Utils.Time.SecsInHour;
            if (time > 0)
                ++hour;
            return hour * Game.Utils.Time.SecsInHour;
        }
        int min = time / Game.Utils.Time.SecsInMin;
        if (min > 0)
        {
            time -= min * Game.Utils.Time.SecsInMin;
            if (time > 0)
                ++min;
            return min * Game.Utils.Time.SecsInMin;
        }
        return time;
    }

    public static int GetDays(int time)
    {
        return time / Game.Utils.Time.SecsInDay;
    }

    private static float SinAnimationAngle = Mathf.PI*0.75f;// not 270 ( Mathf.pi*1.5)
    /// <summary>
    /// The scale makes the curve equal 1 at t = 1. Since sin(0.75π) ≈ 0.707, the factor is ≈ 1.414,
    /// so the value peaks near 1.414 at t = 2/3 before settling to 1.
    /// </summary>
    private static float SinAnimationScale = 1f/ Mathf.Sin(SinAnimationAngle);
    public static float GetSinScaleFromTime(float t)
    {
        return Mathf.Sin(SinAnimationAngle*t) * SinAnimationScale;
    }
    #endregion
}

/*
 * Tracks the day number (whole days since the 1970 epoch, measured against GetTimeNow) and the
 * seconds left until that day ends, and UpdateTime advances them each frame from unscaled frame
 * time. InitTime recomputes both from the clock and reports a day change to the event manager.
 */
using UnityEngine;
using System;

//Этот класс нужен для того чтобы постоянно следить за временем 

public class IxvotraTime
{
    public static readonly DateTime Jan1St1970 = new DateTime
        (1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    public static long GetUTCTime()
    {
        return (long)(GetTimeNow() - Jan1St1970).TotalSeconds;
    }
    public static DateTime GetDateFromUnixTime(long time)
    {
        return Jan1St1970.AddSeconds(time);
    }
    public static DateTime GetTimeNow()
    {
        return DateTime.Now;
    }
    public static int GetMonthNum()
    {
        return IxvotraTime.GetTimeNow().Month;
    }
    public static int GetWeekNum()
    {
        // Day of year divided by 7 and truncated, so days 1 to 6 give week 0 and day 7 gives week
        // 1.
        return IxvotraTime.GetTimeNow().DayOfYear / 7;
    }
    public static int GetDayNum()
    {
        return IxvotraTime.GetTimeNow().DayOfYear;
    }
    const int SecsInDay = 86400;
    private static int m_DayNumber;
    static float m_TimeTillRecalculation =0;// первый раз всегда пересчет
    const int RecalculationPeriod = 10; 
    public static float m_TimeTillTheNextDay { get; private set; }
    static void InitTime(GameManager manager)
    {
        long machineTime = GetUTCTime();
        int finddayNum = (int)(machineTime / SecsInDay);

        // m_DayNumber starts at 0, so the first computation only records the day; later changes
        // fire OnDayChanged with the new number.
        if (finddayNum != m_DayNumber)
        {
            if (m_DayNumber != 0)
            {
                m_DayNumber = finddayNum;
                manager.GetEventManager().OnDayChanged(m_DayNumber);
            }
            else m_DayNumber = finddayNum;
        }
        // Seconds left in the current day: 90000 gives 90000 % 86400 = 3600, so 82800 remain.
        m_TimeTillTheNextDay = SecsInDay - (machineTime % SecsInDay);
        m_TimeTillRecalculation = RecalculationPeriod;
    }
    public static void UpdateTime(GameManager manager)
    {
        float delta = Time.unscaledDeltaTime;
        m_TimeTillRecalculation -= delta;
        // Every RecalculationPeriod seconds the countdown is rebuilt from the clock instead of
        // only decremented, and the decrement below is skipped on that frame.
        if (m_TimeTillRecalculation <= 0)
        {
            InitTime(manager);
            return;
        }
        m_TimeTillTheNextDay -= delta;
        if (m_TimeTillTheNextDay < 0)
        {
            InitTime(manager);
        }
    }
    public static int GetCurrentDay()
    {
        return m_DayNumber;
    }
    public static float GetTimeLeftToTheNextDay()
    {
        return m_TimeTillTheNextDay;
    }
}

using System;
using UnityEngine;

/// <summary>
/// The game's clock. The machine's clock is the time source, so a sync always succeeds and
/// GetTime reads the clock itself.
/// </summary>
public class IdleTime
{
    static bool timeSet = false;

    public static bool SetTime()
    {
        timeSet = true;
        return true;
    }

    public static bool TimeSet()
    {
        return timeSet;
    }

    public static DateTime GetTime()
    {
        return DateTime.Now;
    }

    public static bool IsChristmas()
    {
        DateTime t = GetTime();
        return t.Month == 12 && t.Day >= 24 && t.Day <= 26;
    }
}

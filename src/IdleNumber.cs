using System;
using UnityEngine;

/// <summary>
/// A big number held as a double. The arithmetic changes this object in place.
/// Serializable as in Unity, where a script's IdleNumber fields start as 0, not null.
/// </summary>
[Serializable]
public class IdleNumber
{
    public double number;

    static readonly string[] suffixes = { "", "K", "M", "B", "T" };

    public IdleNumber() : this(0) { }

    public IdleNumber(double number)
    {
        this.number = number;
    }

    public IdleNumber(IdleNumber n)
    {
        number = n.number;
    }

    public void AddNumber(double d) { number += d; }
    public void AddNumber(IdleNumber n) { number += n.number; }
    public void SubtractNumber(double d) { number -= d; }
    public void SubtractNumber(IdleNumber n) { number -= n.number; }
    public void MultiplyBy(double d) { number *= d; }
    public bool IsGreaterThanOrEqualTo(double d) { return number >= d; }
    public bool IsGreaterThanOrEqualTo(IdleNumber n) { return number >= n.number; }
    public double toDouble() { return number; }

    /// <summary>
    /// Whole numbers below 1000, then two decimals with K, M, B, T, then scientific (1.23e15).
    /// </summary>
    public string StringVersionC()
    {
        if (Math.Abs(number) < 1000)
            return Math.Floor(number).ToString("0");
        int tier = (int)Math.Floor(Math.Log10(Math.Abs(number)) / 3);
        double v = number / Math.Pow(1000, tier);
        if (Math.Round(Math.Abs(v), 2) >= 1000) // 999999 shows as 1.00M, not 1000.00K
        {
            tier++;
            v /= 1000;
        }
        if (tier >= suffixes.Length)
            return number.ToString("0.00e0");
        return v.ToString("0.00") + suffixes[tier];
    }

    /// <summary>"1h 02m 03s", "2m 05s" or "7s".</summary>
    public static string FormatTime(double seconds)
    {
        long s = (long)Math.Max(0, seconds);
        if (s >= 3600)
            return (s / 3600) + "h " + (s % 3600 / 60).ToString("00") + "m " + (s % 60).ToString("00") + "s";
        if (s >= 60)
            return (s / 60) + "m " + (s % 60).ToString("00") + "s";
        return s + "s";
    }

    /// <summary>"1:02:03" or "02:05".</summary>
    public static string FormatTimeB(double seconds)
    {
        long s = (long)Math.Max(0, seconds);
        string ms = (s % 3600 / 60).ToString("00") + ":" + (s % 60).ToString("00");
        return s >= 3600 ? (s / 3600) + ":" + ms : ms;
    }
}

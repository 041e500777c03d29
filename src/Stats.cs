using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Lifetime statistics, shown by TownScript.ClickStats and kept in the save.
/// </summary>
public class Stats
{
    public static double AllTimeForestHighLevel, AllTimeForestHighStage;
    public static double AllTimeGraveyardHighLevel, AllTimeGraveyardHighStage;
    public static double AllTimeCavesHighLevel, AllTimeCavesHighStage;
    public static double AllTimeMKHighLevel, AllTimeMKHighStage;
    public static double AllTimeVolcanoHighLevel, AllTimeVolcanoHighStage;
    public static double TotalSecondsPlayed;
    public static double totalRuns;
    public static double TotalKills;
    public static double totalGPEarned;      // added by CompleteRunScript when a run pays out
    public static double totalTimeManaSpent; // time mana ever spent (opens the Temple)
    public static double highDamageNumber;
    public static string highDamageclass = string.Empty;
    public static bool RatingClicked;
    // Class name -> number of battles it fought in.
    public static Dictionary<string, int> ClassesUsed = new Dictionary<string, int>();

    public static void CheckHighDamage(double damage, string who)
    {
        if (damage > highDamageNumber)
        {
            highDamageNumber = damage;
            highDamageclass = who;
        }
    }

    /// <summary>
    /// Called at battle start: each class in the party counts once for this battle.
    /// </summary>
    public static void CheckClassesUsed()
    {
        foreach (string c in PrimaryData.HeroList().Select(h => h.characterClass).Distinct())
            ClassesUsed[c] = ClassesUsed.GetValueOrDefault(c) + 1;
    }

    /// <summary>
    /// The three most used classes, one "Name: n runs" line each.
    /// </summary>
    public static string MostUsedClasses()
    {
        return string.Join("\n", ClassesUsed.OrderByDescending(p => p.Value).Take(3).Select(p => p.Key + ": " + p.Value + " runs"));
    }
}

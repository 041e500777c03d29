using System;
using UnityEngine;

/// <summary>
/// An alternate timeline: a rule that changes the realm until the next time warp. Up to two are
/// active at once (timelineA, timelineB); currentTimelineA/B keep their ids (-1 none) for the save.
/// </summary>
public class AlternateTimeline
{
    public static AlternateTimeline timelineA, timelineB;
    public static int currentTimelineA = -1, currentTimelineB = -1;

    public int timelineID;

    public AlternateTimeline(int id)
    {
        timelineID = id;
    }

    public static bool HasTimeline(int id)
    {
        return (timelineA != null && timelineA.timelineID == id) || (timelineB != null && timelineB.timelineID == id);
    }

    /// <summary>
    /// The time mana multipliers of the active timelines, multiplied together: each realm
    /// timeline (not a seasonal one) doubles time mana.
    /// </summary>
    public static double TMModifiers()
    {
        double m = 1;
        foreach (AlternateTimeline t in new[] { timelineA, timelineB })
            if (t != null && t.timelineID < 1000)
                m *= 2;
        return m;
    }

    /// <summary>
    /// The town tint: the same colours as the battle overlays (PrimaryData); clear for none.
    /// </summary>
    public Color TownOverlayColor()
    {
        switch (timelineID)
        {
            case 3: return new Color(20f / 100, 20f / 100, 45f / 100, 40f / 100);
            case 5: return new Color(25f / 100, 75f / 100, 25f / 100, 40f / 100);
            case 1000: return new Color(25f / 100, 25f / 100, 80f / 100, 50f / 100);
            case 1001: return new Color(80f / 100, 80f / 100, 100f / 100, 50f / 100);
            default: return Color.clear;
        }
    }

    public string TimelineShortDescription()
    {
        switch (timelineID)
        {
            case 1: return "Giant Enemies";
            case 2: return "Abandoned Realm";
            case 3: return "Endless Night";
            case 5: return "Poisoned Heroes";
            case 6: return "Transformed Heroes";
            case 7: return "Heroes of Destiny";
            case 8: return "No Weapons";
            case 10: return "Double Luster";
            case 11: return "No Experience";
            case 12: return "Lone Hero";
            case 13: return "Double Experience";
            case 14: return "Gems over Gold";
            case 1000: return "Harvest Festival";
            case 1001: return "Winter Festival";
            default: return "Timeline " + timelineID;
        }
    }
}

using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Achievements are milestones of the recorded stats; each one met adds 5% to GoldMultiplier and
/// 0.05 to BoostBonus (Settings.BoostBonus).
/// The MonoBehaviour part lives on AchievementsPrefab and lists them.
/// </summary>
public class AchievementsScript : MonoBehaviour
{
    // Set by TownScript.ClickAchievements so only one window opens; cleared by ClickClose.
    public static bool Clicked;
    // Milestones met at the last check; kept in the save so only new ones raise the exclamation mark.
    public static int achievementCount;
    public static double GoldMultiplier = 1;
    public static float BoostBonus;

    static readonly string[] names = { "Defeat 100 enemies", "Defeat 10,000 enemies", "Complete 10 runs", "Complete 100 runs", "Reach the Graveyard", "Reach the Volcano" };

    static bool[] Met()
    {
        return new bool[] { Stats.TotalKills >= 100, Stats.TotalKills >= 10000, Stats.totalRuns >= 10, Stats.totalRuns >= 100,
            Stats.AllTimeGraveyardHighLevel > 0, Stats.AllTimeVolcanoHighLevel > 0 };
    }

    public static void SetMultipliers()
    {
        int met = Met().Count(m => m);
        GoldMultiplier = 1 + 0.05 * met;
        BoostBonus = 0.05f * met;
    }

    public static void OtherAchievementCheck()
    {
        int met = Met().Count(m => m);
        if (met > achievementCount)
            TownScript.ShowAchievementExclam();
        achievementCount = met;
    }

    void Start()
    {
        bool[] met = Met();
        transform.Find("Text").GetComponent<Text>().text = string.Join("\n", names.Select((n, i) => (met[i] ? "[X] " : "[ ] ") + n))
            + "\n\nGold bonus: +" + Mathf.RoundToInt((float)(GoldMultiplier - 1) * 100) + "%, boost bonus: +" + BoostBonus.ToString("0.00") + "x";
    }

    public void ClickClose()
    {
        Clicked = false;
        GetComponent<CloseButtonScript>().ClickClose();
    }
}

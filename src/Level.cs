using UnityEngine;

/// <summary>
/// The battle's area (on the scene object "ImageBackground"). Area codes: 1 Forest, 4 Graveyard,
/// 7 Factory Caves, 10 Magic Realm, 13 Volcano, each followed by its two sub-boss areas; 16
/// Dragon's Lair, 17 the endless dungeon, 18 Lake.
/// </summary>
public class Level : MonoBehaviour
{
    static readonly string[] MainNames = { "Forest", "Graveyard", "Factory Caves", "Magic Realm", "Volcano" };
    // Enemy level offsets of the five main areas: EnemyData's first band ends at level 3 of each
    // (level < 3, 13, 38, 70, 110).
    static readonly int[] MainAdditions = { 0, 10, 35, 67, 107 };

    public static int level = 1;
    public static int currentHighest = 1;
    public static int sublevelsPerLevel = 10;
    public static int totalLevels = 10;

    /// <summary>
    /// Main areas have 10 stages a level and their major boss at level 10. A sub-boss area is one
    /// boss fight, and the Lake has no regular groups, so each of their stages is a boss (one
    /// stage a level); the endless dungeon never reaches a major boss.
    /// </summary>
    public void SetLevel(int area)
    {
        level = area;
        bool subBoss = area < 16 && area % 3 != 1;
        sublevelsPerLevel = subBoss || area == 18 ? 1 : 10;
        totalLevels = subBoss ? 1 : area == 17 ? int.MaxValue : 10;
        currentHighest = Highest(area);
    }

    // The highest level reached in an area (PrimaryData.highest*Level); 1 where none is kept.
    public static int Highest(int area)
    {
        switch (area)
        {
            case 1: return PrimaryData.highestForestLevel;
            case 4: return PrimaryData.highestGraveyardLevel;
            case 7: return PrimaryData.highestFactoryLevel;
            case 10: return PrimaryData.highestMushroomLevel;
            case 13: return PrimaryData.highestVolcanoLevel;
            case 16: return PrimaryData.highestDragonLevel;
            case 18: return PrimaryData.highestLakeLevel;
        }
        return 1;
    }

    public static string LevelName()
    {
        if (level >= 16)
            return level == 16 ? "Dragon's Lair" : level == 17 ? "Infinite Dimensional Dungeon" : "Lake";
        int sub = (level - 1) % 3;
        return MainNames[(level - 1) / 3] + (sub == 1 ? " Sub-Boss" : sub == 2 ? " Sub-Boss II" : "");
    }

    // A sub-boss fights at its main area's offset plus 5 (first) or 10 (second).
    public static int LevelAddition()
    {
        if (level >= 16)
            return level == 16 ? 150 : 0;
        return MainAdditions[(level - 1) / 3] + 5 * ((level - 1) % 3);
    }

    // The current stage is a level's last (boss) stage on a level that has no major boss.
    public static bool isMiniBoss()
    {
        return PrimaryData.currentSublevel % sublevelsPerLevel == 0 && PrimaryData.currentLevel % totalLevels != 0;
    }
}

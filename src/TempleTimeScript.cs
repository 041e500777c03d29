using System;

/// <summary>
/// The Temple of Time's statue formulas. A statue at level 0 has no effect (multiplier 1,
/// bonus 0); each level adds the same step.
/// </summary>
public class TempleTimeScript
{
    // Dimension Orbs that one level of the statue costs; a respec refunds it per level.
    public static int OrbCost(string statueName)
    {
        switch (statueName)
        {
            case "Worlds":
                return 2;
            case "Reincarnation":
                return 3;
            default: // "Preemption", "Treasure"
                return 1;
        }
    }

    // One stage skipped at the start of each level per Preemption level.
    public static int StageSkipNumber()
    {
        return PrimaryData.StatueLevelSkip;
    }

    // Every gold reward passes through here, so the achievements' bonus (AchievementsScript.SetMultipliers) applies with it.
    public static double StatueGoldMultiplier(int statueLevel)
    {
        return (1 + 0.1 * statueLevel) * AchievementsScript.GoldMultiplier;
    }

    // Fraction of TP and level a kept hero retains on rebirth: 25% a level, at most all of it.
    public static double StatueHeroPreservePercent()
    {
        return Math.Min(1.0, 0.25 * PrimaryData.StatueLevelHeroKeeper);
    }

    // 1000 gold a level (level 1 gives 1500 in a new dimension, 300 on a revisit).
    public static int StatueStartingGold(int statueLevel)
    {
        return 1000 * statueLevel;
    }

    public static double StatueXPMultiplier(int statueLevel)
    {
        return 1 + 0.1 * statueLevel;
    }

    public static double TMMultiplier(int statueLevel)
    {
        return 1 + 0.1 * statueLevel;
    }

    // Added to 1 to scale the loot-tier roll: 10% a level.
    public static double TreasureFind()
    {
        return 0.1 * PrimaryData.StatueLevelTreasureFind;
    }
}

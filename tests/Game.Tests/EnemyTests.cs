/*
 * Checks enemy stats and combat rules: group makeup and scaling, poison caps, attack cuts from
 * skill gems, status effects over a turn, element damage, kill credit and loot chances. Foe starts
 * a battle with a fixed roll and a highest Forest level, and returns the first enemy.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests : BattleTest
{
    static EnemyScript Foe(double roll = 0.5, int level = 1, string area = "Forest")
    {
        // Roll and level are set in the town-side setup, before the battle spawns its enemies.
        BattleWithHero(area, () => { PrimaryData.Rand = new FixedRandom(roll); PrimaryData.highestForestLevel = level; });
        return Battle.enemies[0];
    }

    static double Hp(EnemyScript e) { return e.currentHealth.toDouble(); }

    static void Hit(EnemyScript e, double dmg, int element) { e.DamageEnemy(new IdleNumber(dmg), new ElementalTrait(element), null); }

    static string Exclam() { return Texts("EnemyPrefabBasic(Clone)/ExclamText")[0]; }

    [Fact]
    public void ForestGroupsGetTheirNamesLevelsStatsElementAndRewards()
    {
        Foe(0.12, 6);
        Assert.Equal(new[] { "Troll, Lv. 6", "Troll, Lv. 6" }, Texts("TextName"));
        EnemyScript e = Battle.enemies[1];
        // At level 6 the formula gives about 57.7, checked to six places.
        Assert.Equal(36 * System.Math.Pow(1.2, System.Math.Pow(6, 0.53)), e.maxHealth.toDouble(), 6);
        Assert.Equal(new[] { 1, 27, 4.0 }, new[] { e.element.trait, e.gold.toDouble(), e.xpReward });
    }

    [Fact]
    public void MalusAndSeaDrakeHaveTheirLowerPoisonCaps()
    {
        EnemyScript e = Foe();
        EnemyData.SetMajorBoss(e, 13, 120, 10);
        // Boss numbers 13 and 18 get caps of 0.1 and 0.033, and number 1 keeps 0.2.
        Assert.Equal(0.1f, e.MaxPoisonPercent);
        EnemyData.SetMajorBoss(e, 18, 10, 1);
        Assert.Equal(0.033f, e.MaxPoisonPercent);
        EnemyData.SetMajorBoss(e, 1, 10, 10);
        Assert.Equal(0.2f, e.MaxPoisonPercent);
    }

    [Fact]
    public void DimensionalManipulationIIAndIIIGemsCutEnemyAttackByTheirOwnFactor()
    {
        EnemyScript e = Foe();
        double Attack(string gem)
        {
            PrimaryData.hero1.weapon = new Item("Sword", "", "", Color.white, 1, 1) { AttachedSkillGem = gem };
            // SetData runs again after each weapon swap so the attack is recomputed. The ratios to
            // the plain sword are 0.45 and 0.09.
            EnemyData.SetData(e, "Troll", 500, 1, false, false);
            return e.minAttack.toDouble();
        }
        double plain = Attack("");
        Assert.Equal(0.45, Attack("Dimensional Manipulation II") / plain, 5);
        Assert.Equal(0.09, Attack("Dimensional Manipulation III") / plain, 5);
    }

    [Fact]
    public void AStunnedEnemySkipsItsTurnAndTakesCappedPoisonAndItsLevelInBleeding()
    {
        EnemyScript e = Foe(0.99);
        EnemyData.SetData(e, "Wolf", 50, 1, false, false);
        e.AddStatusEffect(1);
        e.AddStatusEffect(5);
        for (int i = 0; i < 7; i++)
            e.AddStatusEffect(2);
        e.TakeTurn();
        EngineHost.Run(0.6f);
        // After the turn and 0.6 s, the enemy is at half its maximum minus 50, the 50 passed to
        // SetData. Hero1 still has its 20 health.
        Assert.Equal(e.maxHealth.toDouble() * 0.5 - 50, Hp(e), 6);
        Assert.Equal(20, PrimaryData.hero1.currentHealth.toDouble());
    }

    [Fact]
    public void MajorBossesShakeOffStunAndCharmSooner()
    {
        EnemyScript e = Foe();
        e.AddStatusEffect(1);
        e.StatusEffectCheck(); // 0.5 is not below 0.25
        Assert.True(e.HasStatusEffect(1));
        e.statusEffects.Clear();
        e.isMajorBoss = true;
        e.AddStatusEffect(6);
        e.StatusEffectCheck(); // 0.5 is below 0.25 + 0.3
        Assert.True(!e.HasStatusEffect(6) && Exclam() == "RECOVERED!");
    }

    [Fact]
    public void DeadlyStareStunsTheAttackerOnceAndSporesPoisonIt()
    {
        EnemyScript e = Foe(0.3);
        Hero().hasDeadlyStare = Hero().hasSpores = true;
        e.TakeTurn();
        Assert.True(e.HasStatusEffect(1) && e.HasStatusEffect(2) && !Hero().hasDeadlyStare);
    }

    [Fact]
    public void DamageFollowsTheElementMatchupMummysCurseAndResistedElementsAndHealingStopsAtMax()
    {
        EnemyScript e = Foe();
        PrimaryData.hero1.weapon = new Item("Sword", "", "", Color.white, 1, 1) { AttachedSkillGem = "Mummy's Curse" };
        EnemyData.SetData(e, "Fire Crab", 50, 1, false, false); // magic, resists dark
        double hp = Hp(e);
        Hit(e, 10, 3); // dark beats magic, then resisted: 1.5
        Hit(e, 10, 6); // fire with the curse: 12.5
        Assert.Equal(hp - 14, Hp(e), 6);
        Assert.Contains("Element Resisted!", Texts("TempLabel(Clone)"));
        e.HealEnemy(new IdleNumber(1e9));
        Assert.Equal(hp, Hp(e));
    }

    [Fact]
    public void AKillCountsOnceSplitsTheXPAndEndsTheStage()
    {
        HeroData second = null;
        BattleWithHero("Forest", () => second = SecondHero());
        EnemyScript e = Battle.enemies.Single();
        // With 10 XP and two heroes, each gets 5. The second hit on the dead enemy adds no kill,
        // and the stage reaches state 6.
        e.xpReward = 10;
        Hit(e, 1e9, 1);
        Hit(e, 1e9, 1);
        Assert.Equal(new[] { 1, 5, 5.0 }, new[] { Stats.TotalKills, PrimaryData.hero1.currentRunXP.toDouble(), second.currentRunXP.toDouble() });
        Assert.True(Battle.CurrentState == 6 && e.GetComponent<Animator>().lastTrigger == "Kill");
    }

    [Fact]
    public void LootDropsAboveTheNoDropChanceThatLuckLowersAndFoundItemsRaise()
    {
        EnemyScript e = Foe(0.9);
        // Roll 0.9 is below the 0.96 no-drop chance, so nothing drops. Once luck lowers that
        // chance, 0.9 drops rarity 1, and treasure find lifts the tier roll to 0.99 for rarity 2.
        e.setLoot(false);
        Assert.Null(e.lootItem);
        PrimaryData.StatueLevelLuck = 50; // no-drop chance 0.96 - 0.1, floored at 0.88
        e.setLoot(false);
        Assert.Equal(1, e.lootItem.rarity);
        PrimaryData.StatueLevelTreasureFind = 1; // tier roll 0.9 * 1.1
        e.setLoot(false);
        Assert.Equal(2, e.lootItem.rarity);
        // Sixteen common items already in the run pool stop the same 0.9 roll from dropping.
        PrimaryData.currentRunCommon.AddRange(Enumerable.Range(0, 16).Select(i => new Item()));
        e.setLoot(false);
        Assert.Null(e.lootItem);
    }
}

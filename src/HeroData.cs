using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using UnityEngine;

/// <summary>
/// One hero: class, level, gear and the stats derived from them. Element and skills are rebuilt
/// from classNum (SetClass, CalculateStats), so a loaded hero works again after CalculateStats.
/// </summary>
public class HeroData
{
    // Class name, sprite sheet, element, class skill, passive, building (ClassType) and base
    // stats { health, attack, defense, agility, spirit }.
    static readonly Dictionary<int, (string name, string sheet, int element, string skill, string passive, int building, double[] stats)> Classes =
        new Dictionary<int, (string, string, int, string, string, int, double[])> {
            { 0, ("Warrior", "Warrior", 1, "Power Strike", "Courage", 1, new double[] { 20, 4, 2, 10, 5 }) },
            { 18, ("Wizard of Dimension", "WizardOfDimension", 2, "Time Stop", "Dimensional Manipulation", 1, new double[] { 15, 5, 1, 12, 10 }) },
            { 1000, ("Time Knight", "TimeKnight", 1, "Protect", "He Knows", 1, new double[] { 25, 4, 3, 10, 5 }) },
        };
    static readonly string[] Names = { "Aldric", "Bryn", "Cora", "Dain", "Elsa", "Finn", "Greta", "Hugo" };

    public int classNum;
    public string characterName, characterClass, spriteSheetName;
    public double Level = 1, TP;
    public IdleNumber currentXP = new IdleNumber(0), currentRunXP = new IdleNumber(0);
    public IdleNumber maxHealth = new IdleNumber(0), currentHealth = new IdleNumber(0);
    public Item weapon, armor, helmet;
    public AISettings ai = new AISettings();
    public bool OneTimeHire, pulsing;
    public float secondsToRecover;
    [JsonIgnore] public ElementalTrait element;
    [JsonIgnore] public SkillScript Skill, SkillB, WeaponSkill;

    public static int ClassType(int classNum)
    {
        return Classes[classNum].building;
    }

    /// <summary>
    /// Applies a class and resets the AI settings and weapon/armour (callers put the gear back).
    /// The level is kept; a new class (sameClass false) starts its TP over.
    /// </summary>
    public void SetClass(int classNum, bool sameClass)
    {
        if (!sameClass)
            TP = 0;
        this.classNum = classNum;
        if (characterName == null)
            characterName = Names[PrimaryData.Rand.Next(Names.Length)];
        weapon = null;
        armor = null;
        ai = new AISettings();
        ApplyClass();
        Refresh();
    }

    void ApplyClass()
    {
        var c = Classes[classNum];
        characterClass = c.name;
        spriteSheetName = c.sheet;
        element = new ElementalTrait(c.element);
        Skill = new SkillScript(this, c.skill);
        SkillB = new SkillScript(this, c.passive);
    }

    public void CalculateStats()
    {
        if (SkillB == null)
            ApplyClass();
        maxHealth = new IdleNumber(Stat(0, PrimaryData.StatueLevelVitality));
        if (currentHealth.toDouble() > maxHealth.toDouble())
            currentHealth = new IdleNumber(maxHealth);
    }

    public void Refresh()
    {
        CalculateStats();
        currentHealth = new IdleNumber(maxHealth);
    }

    // A class base stat, +20% of it per level above 1, +1% per TP and +5% per statue level.
    double Stat(int i, int statueLevel)
    {
        return Classes[classNum].stats[i] * (1 + 0.2 * (Level - 1)) * (1 + TP / 100) * (1 + 0.05 * statueLevel);
    }

    // 0 without that gem on the weapon, else 1, 2 or 3 by its "II"/"III" ending.
    double GemTier(string gem)
    {
        string s = GemSkillName();
        return !s.StartsWith(gem) ? 0 : s.EndsWith("III") ? 3 : s.EndsWith("II") ? 2 : 1;
    }

    public IdleNumber TotalCurrentAttack()
    {
        double a = Stat(1, PrimaryData.StatueLevelStrength) * (1 + 0.25 * GemTier("Pump Up"));
        foreach (Item i in AllEquipment())
            a += i.attack;
        return new IdleNumber(a);
    }

    public IdleNumber Defense()
    {
        double d = Stat(2, PrimaryData.StatueLevelDefense);
        foreach (Item i in AllEquipment())
            d += i.defense;
        return new IdleNumber(d);
    }

    public IdleNumber Agility()
    {
        return new IdleNumber(Stat(3, PrimaryData.StatueLevelAgility));
    }

    public IdleNumber Spirit()
    {
        return new IdleNumber(Stat(4, PrimaryData.StatueLevelSpirit) * (1 + 0.25 * GemTier("Spiritual Resonance")));
    }

    public List<Item> AllEquipment()
    {
        List<Item> list = new List<Item>();
        foreach (Item i in new[] { weapon, armor, helmet })
            if (i != null)
                list.Add(i);
        return list;
    }

    public IdleNumber XPToLevel()
    {
        return new IdleNumber(Math.Floor(10 * Math.Pow(Level, 1.5)));
    }

    public void LevelUp(bool announce, bool recalculate, bool heal)
    {
        currentXP.SubtractNumber(XPToLevel());
        Level++;
        if (announce)
            TextScript.ShowTempLabel(characterName + " reached Lv. " + Level + "!", 1.5f);
        if (recalculate)
            CalculateStats();
        if (heal)
            currentHealth = new IdleNumber(maxHealth);
    }

    // Adds XP and takes every level it pays for, so one large grant can give several levels.
    public void AddXP(IdleNumber xp)
    {
        currentXP.AddNumber(xp);
        while (currentXP.IsGreaterThanOrEqualTo(XPToLevel()))
            LevelUp(false, true, true);
    }

    public void LevelToLevel(int level)
    {
        Level = level;
        Refresh();
    }

    public string GemSkillName()
    {
        return weapon == null ? string.Empty : weapon.AttachedSkillGem;
    }

    public bool HasPassive(string name)
    {
        return Classes[classNum].passive == name || GemSkillName() == name;
    }

    // Courage and Willpower resist stun (1), machines poison (2), the undead effect 12.
    public bool ImmuneTo(int effect)
    {
        string p = Classes[classNum].passive + "|" + GemSkillName();
        return (effect == 1 && (p.Contains("Courage") || p.Contains("Willpower"))) || (effect == 2 && p.Contains("Machine")) || (effect == 12 && p.Contains("Undead"));
    }

    /// <summary>
    /// A roll in [0, 1) raised by Spirit (Spirit 1000 adds 0.5) and by a Willpower gem (0.1 a tier);
    /// an effect lands when the roll is below the enemy's threshold.
    /// </summary>
    public double StatusEffectResistRoll()
    {
        double s = Spirit().toDouble();
        return PrimaryData.Rand.NextDouble() + s / (s + 1000) + 0.1 * GemTier("Willpower");
    }

    // Mirrors EnemyScript.Dodged.
    public bool Dodged(IdleNumber attackingAgility, float modifier)
    {
        double ratio = Math.Min(5, (Agility().toDouble() / 3d) / attackingAgility.toDouble());
        return PrimaryData.Rand.NextDouble() < ratio / modifier / 10;
    }

    public bool IsAlive()
    {
        return currentHealth.toDouble() >= 1;
    }

    public void UpdateRecovery(float seconds)
    {
        if (secondsToRecover > 0)
            secondsToRecover = Math.Max(0, secondsToRecover - seconds);
    }

    // Dimensional Manipulation: 1 for the class passive, plus the gem's tier.
    double DimensionTier()
    {
        return (Classes[classNum].passive == "Dimensional Manipulation" ? 1 : 0) + GemTier("Dimensional Manipulation");
    }

    public double TMMultiplier()
    {
        return 1 + 0.1 * DimensionTier();
    }

    public double TMBossBonus()
    {
        return 0.05 * DimensionTier();
    }

    public double GoldMultiplier()
    {
        return 1 + 0.02 * PrimaryData.StatueLevelCharm;
    }

    public IdleNumber FlatGoldBonus()
    {
        return new IdleNumber(GemTier("Eyes on the Prize") * Level);
    }

    public double XPMultiplier()
    {
        return 1 + 0.02 * PrimaryData.StatueLevelIntelligence;
    }

    public float LootChanceModifier()
    {
        return 0.002f * PrimaryData.StatueLevelLuck;
    }

    public float SneakAmbushAddition()
    {
        return 0.002f * PrimaryData.StatueLevelAgility;
    }

    // A Fortification gem returns its tier times the level as flat damage plus 10% a tier of the hit.
    public IdleNumber Spikes()
    {
        return new IdleNumber(GemTier("Fortification") * Level);
    }

    public double SpikePercentage()
    {
        return 10 * GemTier("Fortification");
    }
}

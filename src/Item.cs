using System.Text.Json.Serialization;
using UnityEngine;

/// <summary>
/// One item. Types: 1 weapon, 2 armour, 3 helmet, 500 special accessory, 600 ingot or Mega-Boost
/// Jewel, 601 tablet, 1000 skill gem (its suffix is the gem's skill name). Rarity 0 common,
/// 1 rare, 2 legendary.
/// </summary>
public class Item
{
    public string _name, _prefix, _suffix, AttachedSkillGem;
    public Color color;
    public int type, rarity, bonusLevel, tier, location;
    public double level, attack, defense;
    public bool Imbued, itemCanTargetEnemy, itemRequiresTarget;
    [JsonIgnore] public HeroScript itemOwner;

    static readonly string[][] BaseNames = {
        new[] { "Sword", "Axe", "Mace" }, new[] { "Chainmail", "Leather Armor" }, new[] { "Helm", "Cerberus' Collar" }
    };
    static readonly string[] Prefixes = { "", "Massive", "Taunting", "Eternal" };
    static readonly string[] Suffixes = { "", "Quick Strike", "Time" };
    static readonly Color[] RarityColors = { Color.white, Color.cyan, Color.yellow, Color.magenta };

    // Used when a save is loaded.
    public Item()
    {
        AttachedSkillGem = string.Empty;
    }

    public Item(string name, string prefix, string suffix, Color color, int type, int level) : this()
    {
        _name = name;
        _prefix = prefix;
        _suffix = suffix;
        this.color = color;
        this.type = type;
        this.level = level;
        SetEquipmentValues();
    }

    /// <summary>
    /// A random weapon, armour or helmet (of the types firstType to lastType). Rare and legendary
    /// items draw a prefix, legendary ones a suffix as well; the bonus level grows with rarity
    /// (common 0-2, rare 0-5, legendary 0-8).
    /// </summary>
    public static Item RandomItem(double level, int rarity, int firstType = 1, int lastType = 3)
    {
        System.Random r = PrimaryData.Rand;
        int type = r.Next(firstType, lastType + 1);
        string[] names = BaseNames[type - 1];
        string prefix = rarity > 0 ? Prefixes[r.Next(Prefixes.Length)] : string.Empty;
        string suffix = rarity > 1 ? Suffixes[r.Next(Suffixes.Length)] : string.Empty;
        Item it = new Item(names[r.Next(names.Length)], prefix, suffix, Color.white, type, (int)level);
        it.rarity = rarity;
        it.bonusLevel = r.Next(0, 3 + 3 * rarity);
        it.SetEquipmentValues();
        return it;
    }

    public static Item RandomLegendary(double level)
    {
        return RandomItem(level, 2);
    }

    public string Name()
    {
        string n = (_prefix + " " + _name).Trim();
        return _suffix == string.Empty ? n : n + " of " + _suffix;
    }

    /// <summary>
    /// Weapons give attack, armour and helmets defense, from the level plus the bonus level and
    /// 25% more per rarity step.
    /// </summary>
    public void SetEquipmentValues()
    {
        double p = (level + bonusLevel) * (1 + 0.25 * rarity);
        attack = type == 1 ? 2 + p : 0;
        defense = type == 2 || type == 3 ? 1 + p / 2 : 0;
    }

    public IdleNumber Value()
    {
        return new IdleNumber(10 * (level + bonusLevel + 1) * (rarity + 1));
    }

    public Color TextColor()
    {
        return RarityColors[rarity];
    }

    public Color SpriteColor()
    {
        return color;
    }

    public Sprite Image()
    {
        return Resources.Load<Sprite>("Items/" + _name);
    }

    // Skill gems and tablets are kept through warps and rebirths as well.
    public bool isEternal()
    {
        return _prefix == "Eternal" || Imbued || type == 1000 || type == 601;
    }

    public double PrefixAggroBonus()
    {
        return _prefix == "Taunting" ? 0.5 : 0;
    }

    public double tabletTierValue()
    {
        return 0.1 * tier;
    }

    public bool IsConsumable()
    {
        return _name == "Mega-Boost Jewel";
    }

    /// <summary>
    /// Uses the Mega-Boost Jewel: it is spent only when the mega boost starts. Used in battle, it
    /// ends the owner's turn either way.
    /// </summary>
    public void ProcessConsumable(EnemyScript target = null)
    {
        if (PrimaryData.instance.StartMegaBoost(false))
            InventoryScript.inventory.Remove(this);
        else
            TextScript.ShowTempLabel("A Mega-Boost is already active!", 1.5f);
        if (itemOwner != null)
        {
            itemOwner.HideButtons();
            Battle.CurrentState = 5;
            itemOwner.StartCoroutine(Battle.NextTurnAfterTime(1f / PrimaryData.SpeedMultiplier));
        }
    }
}

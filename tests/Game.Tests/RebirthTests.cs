/*
 * Exercises the Temple's time warp end to end. Rebirth opens the Temple from the town, clicks Yes
 * and lets a frame pass; each test sets static game state beforehand and reads PrimaryData, the
 * builders, the inventories and the tavern afterwards. The tests cover what a rebirth resets, what
 * it carries over (time mana, eternal, imbued and split-off gem items) and how HeroKeeper keeps a
 * party at reduced strength.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using P = PrimaryData;

// Issue 11: the time warp (RebirthScript.ClickYes) from the Temple, opened as the example opens it.
public class RebirthTests : GameTest
{
    /// <summary>
    /// Sets the held time mana to 10 before opening, so any waiting mana is later added on top of
    /// these 10.
    /// </summary>
    static void Rebirth()
    {
        P._timeMana = new IdleNumber(10);
        TownScript.GlobalClickBuilding("RebirthPrefab");
        EngineHost.Frame(0.1f);
        Find<RebirthScript>().ClickYes();
        EngineHost.Frame(0.1f);
    }

    [Fact]
    public void RebirthStartsTheRealmOverAndKeepsTimeManaAndEternalItems()
    {
        TownWithHero();
        P._timeManaWaiting = new IdleNumber(50);
        P.StatueLevelConstruction = 3;
        P.StatueLevelStartingGold = P.dragonsBeaten = 1;
        P.highestForestLevel = P.highestDragonLevel = 4;
        P.forestSubBossBeaten = true;
        ShopScript.secondsToWeaponShopUpdate = 100;
        TavernScript.BedQuantityLevel = AlternateTimeline.currentTimelineA = 3;
        TrainingScript.hero1 = P.hero1;
        InventoryScript.maxInventorySize = 1;
        // The inventory limit is 1 while two items are added; afterwards only the eternal tablet
        // t1 is expected to remain there.
        Item mace = GateTests.New("Mace", "", 1), t1 = GateTests.New("Tablet", "Eternal", 601), t2 = GateTests.New("Tablet", "", 601), helm = GateTests.New("Helm", "", 3);
        mace.AttachedSkillGem = "Power Strike";
        helm.Imbued = true;
        InventoryScript.inventory.AddRange(new[] { mace, t1 });
        // Tablets and skill gems (as an earlier warp split them off) are kept like eternal items.
        StorageScript.inventory.AddRange(new[] { t2, new Item("Active Skill Gem", "", "Heal", Color.white, 1000, 0), helm, GateTests.New("Axe", "", 1) });
        Rebirth();
        // Starting Gold level 1 gives 1500 gold. The 50 waiting time mana is added to the 10 held
        // (60) and then cleared.
        Assert.Equal((1500d, 60d, 0d, 1d), (P._gold.toDouble(), P._timeMana.toDouble(), P._timeManaWaiting.toDouble(), P.timesRebirthed));
        // Construction level 3 leaves the Weapon Shop at 3, the Alchemist at 1 and the Manasmith
        // at 1. Beds drop to 1, and the weapon shop timer is due so it restocks.
        Assert.Equal((3, 1, 1, 1, true), (BuilderScript.WeaponShopLevel, BuilderScript.AlchemistLevel, BuilderScript.ManasmithLevel, TavernScript.BedQuantityLevel, ShopScript.secondsToWeaponShopUpdate <= 0));
        // Forest progress and the sub-boss flag reset and the timeline becomes -1, while the
        // highest dragon level of 4 is kept.
        Assert.Equal((1, 4, false, -1), (P.highestForestLevel, P.highestDragonLevel, P.forestSubBossBeaten, AlternateTimeline.currentTimelineA));
        Assert.Equal(new[] { t1 }, InventoryScript.inventory);
        // Each stored item shows its suffix if it is type 1000 and its name otherwise, followed by
        // its location. The mace's gem, the plain tablet, the Heal gem and the imbued helm stay at
        // location 2; the mace itself and the axe are dropped.
        Assert.Equal("Power Strike2|Tablet2|Heal2|Helm2", string.Join("|", StorageScript.inventory.Select(i => (i.type == 1000 ? i._suffix : i._name) + i.location)));
        Assert.Empty(TavernScript.Heroes);
        Assert.Null(P.hero1 ?? TrainingScript.hero1);
        Assert.True(File.Exists(Path.Combine(saveDir, "save1.json")));
        Assert.Equal("Time Warp", Texts("StoryPrefab(Clone)/Title")[0]);
        Assert.False(TownScript.objectClicked); // the reloaded town's buildings open again
        TownScript.GlobalClickBuilding("TavernPrefab"); // a new hero waits in the emptied Tavern
        EngineHost.Frame(0.1f);
        Assert.Equal("Beds: 1/4", Texts("TextHeroes")[0].Split('\n')[0]);
    }

    [Fact]
    public void HeroKeeperKeepsThePartyScaledDown()
    {
        TownWithHero();
        HeroData a = P.hero1, b = new HeroData();
        b.SetClass(0, false);
        TownScript.SetHero(b, 3);
        P.StatueLevelHeroKeeper = 1;
        a.Level = 5;
        b.Level = 3;
        a.TP = 40;
        a.currentXP = new IdleNumber(7);
        a.ai.UseSkill = false;
        Item axe = a.weapon = GateTests.New("Axe", "", 1), mail = a.armor = GateTests.New("Chainmail", "Eternal", 2);
        axe.AttachedSkillGem = "Power Strike";
        BuilderScript.ManasmithLevel = 1; // the Construction statue is at 0, so the Manasmith goes
        Rebirth();
        // HeroKeeper scales the kept heroes back: levels 5 and 3 both become 1, 40 TP becomes 10,
        // XP is cleared and maximum health is 22. With Construction at 0, the Manasmith drops to
        // 0.
        Assert.Equal((1d, 10d, 0d, 22d, 1d, 0), (a.Level, a.TP, a.currentXP.toDouble(), a.maxHealth.toDouble(), b.Level, BuilderScript.ManasmithLevel));
        // The gear, the attached gem and the AI setting all survive, and the eternal armour of a
        // kept hero gains no bonus level.
        Assert.Equal((false, axe, "Power Strike", mail, 0), (a.ai.UseSkill, a.weapon, axe.AttachedSkillGem, a.armor, mail.bonusLevel));
        // Both heroes stay in the tavern in order and become hero1 and hero2.
        Assert.Equal(new[] { a, b, a, b }, TavernScript.Heroes.Append(P.hero1).Append(P.hero2));
    }

    [Fact]
    public void EternalTimeGearOfHeroesNotKeptGoesToStorageAndLevelsUp()
    {
        TownWithHero();
        P.StatueLevelHeroKeeper = 1;
        HeroData other = new HeroData();
        other.SetClass(0, false);
        TavernScript.Heroes.Add(other);
        Item sword = other.weapon = GateTests.New("Sword", "Eternal", 1);
        Rebirth();
        Assert.Contains(sword, StorageScript.inventory);
        // The sword of a tavern hero outside the party moves to storage at location 2, with bonus
        // level 1 and attack 6.
        Assert.Equal((2, 1, 6d), (sword.location, sword.bonusLevel, sword.attack));
    }
}

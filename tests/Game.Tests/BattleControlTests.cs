/*
 * Drives the battle scene's controls on the shared game host. Each fact starts a battle with one
 * hired hero through BattleWithHero, then presses buttons on the returned PrimaryData or on found
 * components. It advances time with Frame and Run, then checks active objects, labels, animator
 * triggers and static state. The four internal helpers are reused by the boost facts.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static UnityEngine.EngineHost;

// Issue 6: the battle scene's buttons.
public class BattleControlTests : GameTest
{
    // Runs frames until a hero's manual turn shows its buttons.
    internal static HeroScript HeroTurn()
    {
        // Steps at most 200 frames of 0.1 s, about 20 s of game time, and stops once CurrentState
        // is 2. CurrentHero is returned even if that state was never reached.
        for (int i = 0; i < 200 && Battle.CurrentState != 2; i++) Frame(0.1f);
        return Battle.CurrentHero;
    }

    internal static bool Active(string name) { return AllObjects().Any(g => g.name == name); }
    internal static string Label() { return Texts("TempLabel(Clone)").Last(); }
    /// <summary>
    /// Single throws when no object or several objects end with the name, so a missing or doubled
    /// label fails the check.
    /// </summary>
    internal static string Text(string name) { return Texts(name).Single(); }

    [Fact]
    public void EscapeNeedsTwoPressesWithin3Seconds()
    {
        PrimaryData p = BattleWithHero("Forest");
        // One press only arms the escape. After 3.1 s the EscapeText is gone, so the next pair has
        // to start over and completes the escape.
        p.ClickEscape();
        Assert.True(Active("EscapeText"));
        Run(3.1f);
        Assert.False(Active("EscapeText"));
        p.ClickEscape(); p.ClickEscape();
        Frame(0.1f);
        Assert.Equal(0, PrimaryData.hero1.currentHealth.toDouble());
        Assert.False(Active("HeroImage"));
        Assert.Equal(8, Battle.CurrentState);
        Assert.Equal("(All Heroes Defeated @ Lv. 1.1)", Text("TextResult"));
    }

    // PrimaryData.cs:1574: a mini boss is refused once an enemy is down, not while all stand.
    [Fact]
    public void MiniBossEscapeRefusedOnlyOnceAnEnemyIsDown()
    {
        PrimaryData p = BattleWithHero("Forest");
        // With the only enemy at zero health on this stage, the double press leaves escaped false.
        // Restored to 5 health, the same presses succeed.
        PrimaryData.currentSublevel = 10;
        Battle.enemies[0].currentHealth = new IdleNumber(0);
        p.ClickEscape(); p.ClickEscape();
        Assert.False(Battle.escaped);
        Battle.enemies[0].currentHealth = new IdleNumber(5);
        p.ClickEscape(); p.ClickEscape();
        Assert.True(Battle.escaped);
    }

    // PrimaryData.cs:1466: once a major-boss level hid ImageNextLevel, the left arrow crashed.
    [Fact]
    public void LevelArrowsChangeLevelAndHideFor8Seconds()
    {
        PrimaryData p = BattleWithHero("Forest", () => PrimaryData.highestForestLevel = 10);
        Assert.False(Active("ImageNextLevel"));
        EnemyScript old = Battle.enemies[0];
        p.ClickLevelLeft();
        Assert.Equal("Forest, Lvl 9.1", Text("TextLocationName"));
        Assert.Equal("9", Text("ImageCurrentLevel/Text"));
        Assert.NotSame(old, Battle.enemies[0]);
        // Right after the change both arrows are hidden. The run below outlasts their hiding, and
        // the right arrow then returns to 10.1.
        Assert.False(Active("ButtonLeft") || Active("ButtonRight"));
        Run(9.1f); // 8 s after the 1 s fade-in
        Assert.True(Active("ButtonLeft") && Active("ButtonRight"));
        p.ClickLevelRight();
        Assert.Equal("Forest, Lvl 10.1", Text("TextLocationName"));
    }

    [Fact]
    public void AutoTakesOverTheTurnAndDataModeShowsTheRun()
    {
        PrimaryData p = BattleWithHero("Forest");
        HeroScript hero = HeroTurn();
        // Pressing during the manual turn hides the hero's buttons at once and fires Rotating.
        // After the second press auto is on, and the third switches it off.
        p.AutoButtonClick();
        Assert.False(hero.buttonsOn);
        Assert.Equal("Rotating", GameObject.Find("AutoButton").GetComponent<Animator>().lastTrigger);
        p.AutoButtonClick();
        Assert.True(PrimaryData.AUTO_ON);
        Run(2);
        p.AutoButtonClick();
        Assert.False(PrimaryData.AUTO_ON);
        Run(2);
        p.ClickDataMode();
        Assert.True(PrimaryData.AUTO_ON);
        Assert.Equal("Live Mode", Text("DataModeButton/Text"));
        Run(1.1f);
        Assert.StartsWith("Active Run Time: ", Text("BoostWindow/Text"));
        p.ClickDataMode();
        Assert.False(Active("BoostWindow"));
    }

    [Fact]
    public void TutorialHasFivePagesThenIsSaved()
    {
        PrimaryData p = BattleWithHero("Forest");
        for (int i = 0; i < 5; i++) p.TapTutorial();
        Assert.Contains("That's all for now!", Text("TutorialObject/Text"));
        p.TapTutorial();
        Assert.False(Active("TutorialObject"));
        new SaveData().Save();
        Restart();
        Assert.True(PrimaryData.battleTutorialShown);
    }

    [Fact]
    public void SettingsOpenForBattleAndPanelsSlide()
    {
        PrimaryData p = BattleWithHero("Forest");
        p.ClickSettings();
        Assert.True(Active("SettingsPrefab(Clone)") && !Active("TownOnly"));
        p.ClickTopPanel(); p.ClickLeftPanel(); p.ClickRightPanel();
        foreach (string panel in new[] { "ImageLevelPanel", "LeftPanel", "RightPanel" })
            Assert.Equal("Click", GameObject.Find(panel).GetComponent<Animator>().lastTrigger);
        // Still open when the run ends: the town's buildings open after the return.
        p.ClickEscape(); p.ClickEscape();
        // The settings window is never closed here. After the return to town, a tavern click must
        // still open the tavern.
        Run(3);
        Find<CompleteRunScript>().ClickReturn();
        Frame(0.1f);
        TownScript.GlobalClickBuilding("TavernPrefab");
        Assert.True(Active("TavernPrefab(Clone)"));
    }

    [Fact]
    public void ConsumableButtonsUseItemsAtOnceOrOnAnEnemy()
    {
        BattleWithHero("Forest");
        Item jewel = new Item("Mega-Boost Jewel", "", "", Color.white, 600, 0);
        InventoryScript.inventory.AddRange(new[] { jewel, Item.RandomItem(1, 0) });
        HeroScript hero = HeroTurn();
        Find<ConsumableItemScript>().Click();
        Assert.Equal("Mega-Boost Jewel", Label());
        Assert.Equal(600, PrimaryData.megaBoostSecondsLeft);
        Assert.Empty(InventoryScript.inventory.Where(i => i.IsConsumable()));
        Assert.False(hero.buttonsOn);
        PrimaryData.megaBoostSecondsLeft = 0;
        // A jewel that needs a target enters state 10 on click. The boost comes only when the
        // pointer enters a living enemy.
        jewel.itemRequiresTarget = jewel.itemCanTargetEnemy = true;
        InventoryScript.inventory.Add(jewel);
        HeroTurn();
        Find<ConsumableItemScript>().Click();
        Assert.Equal(10, Battle.CurrentState);
        Battle.livingEnemies()[0].mouseEntered();
        Assert.Equal(600, PrimaryData.megaBoostSecondsLeft);
    }

    // PrimaryData.cs:1984: timeline 5's overlay was cyan (blue 25 instead of 0.25).
    [Fact]
    public void Timeline5TintsGreenAndPoisonsTheParty()
    {
        // Setup runs before leaving town, so timeline 5 is set when the battle builds its overlay.
        BattleWithHero("Forest", () => AlternateTimeline.timelineA = new AlternateTimeline(5));
        Color c = GameObject.Find("TimelineOverlay").GetComponent<Image>().color;
        Assert.Equal(new[] { .25f, .75f, .25f, .4f }, new[] { c.r, c.g, c.b, c.a });
        Assert.True(Battle.heroes[0].hasStatusEffect(2));
    }
}

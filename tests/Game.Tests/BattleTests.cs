/*
 * Exercises battle flow on the shared host: area entry, stage skips, turn order, bosses, kill
 * rewards, run endings, autosave, resume and idle rewards. BattleTest adds helpers to find a
 * hero's script, clear every living enemy and hire a second hero. The hiring is done in the
 * town-side setup, before the battle starts.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// A Random whose every roll is v: the test picks the battle's chances.
public class FixedRandom : System.Random
{
    /// <summary>
    /// Every roll the game takes returns v. NextDouble yields v and the ranged Next calls scale it,
    /// so a test can put a roll just above or below a chance threshold.
    /// </summary>
    readonly double v;
    public FixedRandom(double v) { this.v = v; }
    protected override double Sample() { return v; }
}

public abstract class BattleTest : GameTest
{
    protected static HeroScript Hero(HeroData d = null) { return Object.FindObjectsOfType<HeroScript>().First(h => h.heroData == (d ?? PrimaryData.hero1)); }

    /// <summary>
    /// Each living enemy takes 1e15 damage of element 1, credited to hero1's script, so one call
    /// clears the group.
    /// </summary>
    protected static void KillAll() { foreach (EnemyScript e in Battle.livingEnemies()) e.DamageEnemy(new IdleNumber(1e15), new ElementalTrait(1), Hero()); }

    protected static HeroData SecondHero()
    {
        HeroData h = new HeroData();
        h.SetClass(0, false);
        TavernScript.Heroes.Add(h);
        return PrimaryData.hero2 = h;
    }
}

public class BattleTests : BattleTest
{
    static void Die(HeroScript h) { h.DamageHero(new IdleNumber(1e15), new ElementalTrait(1), false); }

    static string Location() { return Texts("TextLocationName")[0]; }

    [Fact]
    public void MapAreaStartsTheBattleAtTheHighestLevel()
    {
        PrimaryData battle = BattleWithHero("Forest", () => PrimaryData.highestForestLevel = 3);
        Assert.Equal("Forest, Lvl 3.1", Location());
        Assert.Equal(new[] { 1, 10, 10, 3 }, new[] { Level.level, Level.sublevelsPerLevel, Level.totalLevels, Level.currentHighest });
        Assert.Equal("20/20", Texts("Hero1(Clone)/HealthText").Single());
        Assert.EndsWith(", Lv. 3", Texts("TextName")[0]);
        Assert.True(Stats.totalRuns == 1 && battle.transform.Find("TutorialObject").gameObject.activeSelf);
    }

    // PrimaryData.Start read Level.level before SetLevel, i.e. the previous battle's area.
    [Fact]
    public void OnlyTheLakeIgnoresTheStageSkipStatueWhateverTheLastArea()
    {
        // A skip statue of 2 moves the Forest start from stage 1 to 3. The Lake must open at 1.1,
        // and the Forest must return to 1.3 afterwards.
        BattleWithHero("Forest", () => PrimaryData.StatueLevelSkip = 2);
        Assert.Equal("Forest, Lvl 1.3", Location());
        MapScript map = new GameObject("Map").AddComponent<MapScript>();
        map.ClickArea("Lake");
        EngineHost.Frame(0.1f);
        Assert.Equal("Lake, Lvl 1.1", Location());
        new GameObject("Map").AddComponent<MapScript>().ClickArea("Forest");
        EngineHost.Frame(0.1f);
        Assert.Equal("Forest, Lvl 1.3", Location());
    }

    [Fact]
    public void SurprisedEnemiesLetTheHeroActFirstAndPressingAnEnemyAttacksIt()
    {
        // The agility statue moves 0.1 from the ambush chance (0.15) to the surprise chance (0.08).
        BattleWithHero("Forest", () => { PrimaryData.Rand = new FixedRandom(0.12); PrimaryData.StatueLevelAgility = 50; });
        Assert.Contains("Surprise Attack!", Texts("TempLabel(Clone)"));
        EngineHost.Run(1);
        // After the 1 s label the hero holds the turn. Pressing an enemy attacks it at once, hides
        // the buttons and moves the battle to state 5.
        Assert.True(Battle.CurrentState == 2 && Hero().buttonsOn);
        EnemyScript e = Battle.enemies[0];
        e.OnPointerDown(null);
        Assert.True(e.currentHealth.toDouble() < e.maxHealth.toDouble() && Battle.CurrentState == 5 && !Hero().buttonsOn);
    }

    [Fact]
    public void MassiveQuickStrikeWeaponHitsEveryEnemyTwice()
    {
        BattleWithHero("Forest", () => { PrimaryData.highestForestLevel = 6; PrimaryData.Rand = new FixedRandom(0.5);
            PrimaryData.hero1.weapon = new Item("Sword", "Massive", "Quick Strike", Color.white, 1, 1); });
        // The turn is forced rather than waited for. Level 6 yields two enemies, and one hover
        // must leave two damage popups under each.
        Battle.CurrentHero = Hero();
        Hero().ShowButtons();
        Battle.enemies[0].mouseEntered();
        Assert.Equal(2, Battle.enemies.Count);
        Assert.All(Battle.enemies, e => Assert.Equal(2, e.transform.Cast<Transform>().Count(c => c.name == "DamagePrefab(Clone)")));
    }

    [Fact]
    public void BeatingTheLastStageAdvancesTheLevelPastTheSkippedStagesAfterOneSecond()
    {
        // From 1.3, jumping to the last stage and clearing it gives level 2 with two stages
        // skipped, landing on 2.3. The new highest level 2 is written to the area, to Level and to
        // the all-time stats.
        BattleWithHero("Forest", () => PrimaryData.StatueLevelSkip = 2);
        PrimaryData.currentSublevel = 10;
        KillAll();
        EngineHost.Run(2.2f); // 1 s fade-in, then 1 s to the next group
        Assert.Equal("Forest, Lvl 2.3", Location());
        Assert.Contains("New High Area Level!!!", Texts("TempLabel(Clone)"));
        Assert.Equal(new[] { 2, 2, 2.0 }, new[] { PrimaryData.highestForestLevel, Level.currentHighest, Stats.AllTimeForestHighLevel });
        Assert.NotEmpty(Battle.livingEnemies());
    }

    [Fact]
    public void TheLastStageIsAMiniBossOrOnLevel10AMajorBossThatPausesAuto()
    {
        // Nine statue-skipped stages: each level starts on its last stage.
        PrimaryData battle = BattleWithHero("Forest", () => { PrimaryData.highestForestLevel = 9; PrimaryData.StatueLevelSkip = 9;
            // Level 9 with skip 9 opens on 9.10, a lone mini boss. Its health is raised so 2.5 s
            // of auto cannot end it. The clear then leads to 10.10, and BossPause switches auto
            // off.
            PrimaryData.hero1.Level = 1000; Settings.BossPause = true; });
        Assert.True(Battle.enemies.Single().isMiniBoss);
        Battle.enemies[0].currentHealth = new IdleNumber(1e15);
        battle.AutoButtonClick();
        EngineHost.Run(2.5f);
        KillAll();
        EngineHost.Run(2.2f);
        Assert.Equal("Forest, Lvl 10.10", Location());
        Assert.True(Battle.enemies.Single().name == "Cyclops" && Battle.enemies[0].isMajorBoss && !PrimaryData.AUTO_ON);
        Assert.Equal("Song2", GameObject.Find("Music").GetComponent<AudioSource>().clip.name);
    }

    [Fact]
    public void KillsFillTheRunPoolsAndTheLeftPanel()
    {
        BattleWithHero("Forest", () => PrimaryData.Rand = new FixedRandom(0.5));
        KillAll();
        EnemyScript e = Battle.enemies[0];
        // Roll 0.5 makes the first kill pay the enemy's gold and XP straight into the run pools.
        // The gold label uses StringVersionC.
        Assert.Equal(new[] { 1, e.gold.toDouble(), e.xpReward }, new[] { Stats.TotalKills, PrimaryData._currentRunGold.toDouble(), PrimaryData.hero1.currentRunXP.toDouble() });
        Assert.Equal(PrimaryData._currentRunGold.StringVersionC(), Texts("GoldImage/Text")[0]);
        EngineHost.Run(2.2f);
        PrimaryData.Rand = new FixedRandom(0.99); // above the no-drop chance (0.96): loot instead of gold, legendary
        KillAll();
        Assert.Equal("1", Texts("LegendaryChestImage/Text")[0]);
    }

    [Fact]
    public void AllHeroesDownEndsTheRunAndReturnPaysThePoolsIntoTheTown()
    {
        BattleWithHero("Forest");
        KillAll();
        // Run rewards are captured before the death. The return adds them to the 500 starting gold
        // and moves run XP into the hero's XP.
        double gold = PrimaryData._currentRunGold.toDouble(), xp = PrimaryData.hero1.currentRunXP.toDouble();
        Die(Hero());
        EngineHost.Run(1.2f);
        Assert.Equal("(All Heroes Defeated @ Lv. 1.1)", Texts("TextResult")[0]);
        Find<CompleteRunScript>().ClickReturn();
        EngineHost.Frame(0.1f);
        Assert.Equal(new[] { 500 + gold, xp }, new[] { PrimaryData._gold.toDouble(), PrimaryData.hero1.currentXP.toDouble() });
        Assert.Equal(new IdleNumber(500 + gold).StringVersionC(), Texts("Gold/Text")[0]);
    }

    [Fact]
    public void TheMajorBossCompletesTheAreaAndAutoNextAreaGoesOn()
    {
        // Level 10 with skip 9 starts at the major boss, so one clear completes the area.
        // BossNumBeaten goes from the base class's -1 to 1, and AutoNextArea enters the Graveyard
        // at 1.10.
        BattleWithHero("Forest", () => { PrimaryData.highestForestLevel = 10; PrimaryData.StatueLevelSkip = 9; Settings.AutoNextArea = true; });
        KillAll();
        EngineHost.Run(1);
        Assert.Equal("Area completed!!", Texts("TextResult")[0]);
        Assert.True(TownScript.BossNumBeaten == 1 && Hero().hasDied);
        Assert.True(Find<CompleteRunScript>().transform.Find("NextAreaButton").gameObject.activeSelf);
        EngineHost.Run(3.2f);
        Assert.Equal("Graveyard, Lvl 1.10", Location());
    }

    [Fact]
    public void LevelsFirstStageAutosavesPastTheSkippedStagesAndTheSaveResumesTheBattle()
    {
        HeroData second = null;
        // The second hero can die without ending the run. Clearing level 2's last stage leads to
        // 3.2, whose first stage writes save1.json. The restart resumes it with the same gold and
        // the dead hero still dead.
        BattleWithHero("Forest", () => { PrimaryData.highestForestLevel = 2; PrimaryData.StatueLevelSkip = 1; second = SecondHero(); });
        PrimaryData.currentSublevel = 10;
        Die(Hero(second));
        KillAll();
        EngineHost.Run(2.2f);
        double gold = PrimaryData._currentRunGold.toDouble();
        Assert.True(gold > 0 && File.Exists(Path.Combine(saveDir, "save1.json")));
        Restart();
        EngineHost.Frame(0.1f);
        Assert.Equal("Forest, Lvl 3.2", Location());
        Assert.Equal(gold, PrimaryData._currentRunGold.toDouble());
        Assert.True(Hero(PrimaryData.hero2).hasDied && Hero(PrimaryData.hero2).GetComponent<Animator>().lastTrigger == "Death");
    }

    [Fact]
    public void ResumingAPausedBattleAddsTheAwayTimeToTheRunPools()
    {
        BattleWithHero("Forest");
        EngineHost.Pause(true);
        // Moving pauseTime an hour back while paused makes the resume count an hour away. The
        // rewards go to the run pools, not to the 500 town gold.
        TownScript.pauseTime = System.DateTime.Now.AddHours(-1);
        EngineHost.Pause(false);
        Assert.Equal("Added to this run.", Texts("Note")[0]);
        Assert.True(PrimaryData._currentRunGold.toDouble() > 0 && PrimaryData.hero1.currentRunXP.toDouble() > 0 && PrimaryData._gold.toDouble() == 500);
    }

    [Fact]
    public void ASaveLoadedInALakeBattleGetsTheIdleRewardsOfTheNearestAreasFoe()
    {
        BattleWithHero("Lake");
        new SaveData().Save();
        string file = Path.Combine(saveDir, "save1.json");
        var save = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(file));
        // Setting the save's time field an hour back makes the next load pay idle rewards into the
        // resumed Lake battle.
        save["time"] = System.DateTime.Now.AddHours(-1);
        File.WriteAllText(file, save.ToJsonString());
        Restart();
        EngineHost.Frame(0.1f);
        Assert.Equal("Added to this run.", Texts("Note")[0]);
        // The idle foe is the dungeon's (17) at the run's level: its loot has that level.
        Assert.NotEmpty(PrimaryData.currentRunCommon);
        Assert.All(PrimaryData.currentRunCommon, i => Assert.Equal(1, i.level));
    }
}

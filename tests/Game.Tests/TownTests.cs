/*
 * Loads, saves and restarts the town scene and checks what it shows and does on a new game, on
 * return from a run, on pause and resume, on every frame, and under alternate timelines. EditSave
 * changes the save file as JSON between sessions; moving its "time" field back makes the next
 * Restart treat the gap as time away. Battle and town hooks passed to RunAndReturn and
 * BattleWithHero set state at points inside a scene change that a test cannot otherwise reach.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TownTests : GameTest, IDisposable
{
    // Timelines set here are not left to tests that never load a save.
    void IDisposable.Dispose()
    {
        AlternateTimeline.timelineA = AlternateTimeline.timelineB = null;
        Dispose();
    }

    /// <summary>
    /// Reads save1.json, lets the caller change the parsed object, and writes it back, so the next
    /// Load or Restart reads the changed values.
    /// </summary>
    void EditSave(Action<JsonObject> edit)
    {
        string path = Path.Combine(saveDir, "save1.json");
        JsonObject o = JsonNode.Parse(File.ReadAllText(path)).AsObject();
        edit(o);
        File.WriteAllText(path, o.ToJsonString());
    }

    /// <summary>
    /// Reads the save's "time" field, so a later value shows the game saved again.
    /// </summary>
    DateTime SavedTime() => (DateTime)JsonNode.Parse(File.ReadAllText(Path.Combine(saveDir, "save1.json")))["time"];

    static Transform Town(string name) => GameObject.Find("Canvas").transform.Find(name);

    static string[] Shown(string window, string child) => Texts(window + "(Clone)/" + child);

    [Fact]
    public void NewGameShowsMoneyIntroAndTavernTutorialThatBlocksOtherBuildings()
    {
        Load(1);
        // A new game starts with 500 gold, no gems and "0 (0)" time mana, with the waiting amount
        // in brackets.
        Assert.Equal(new[] { "500", "0", "0 (0)" }, new[] { Texts("Gold/Text")[0], Texts("Gems/Text")[0], Texts("TimeMana/Text")[0] });
        Assert.Equal("The Time Wizard", Shown("StoryPrefab", "Title")[0]);
        Assert.StartsWith("This is Figaro's Tavern.", Shown("SpeakerTextPrefab", "Text")[0]);
        // Ascension token and orb counters are absent in a new game.
        Assert.Empty(Texts("AscensionTokens/Text").Concat(Texts("DimensionOrbs/Text")));
        // During the tavern tutorial, other buildings such as Storage do not open.
        Find<TownScript>().ClickBuilding("Storage");
        Assert.DoesNotContain(EngineHost.AllObjects(), g => g.name == "Storage(Clone)");
        // Opening the tavern ends the tutorial: clicks are unblocked and the speaker text is gone.
        Find<TownScript>().ClickBuilding("TavernPrefab");
        EngineHost.Frame(0.1f);
        Assert.NotNull(GameObject.Find("TavernPrefab(Clone)"));
        Assert.False(TownScript.clickBlocked);
        Assert.Empty(Shown("SpeakerTextPrefab", "Text"));
    }

    [Fact]
    public void SecondSessionContinuesTheSavedGame()
    {
        RunAndReturn();
        string name = PrimaryData.hero1.characterName;
        double gold = PrimaryData._gold.toDouble();
        // Restart reloads the save. The hero is the same object in slot 1 and in the tavern, the
        // gold matches, and the intro story is not shown again.
        Restart();
        Assert.Equal(name, PrimaryData.hero1.characterName);
        Assert.Same(PrimaryData.hero1, TavernScript.Heroes[0]);
        Assert.Equal(gold, PrimaryData._gold.toDouble());
        Assert.True(StoryScript.IntroStoryShown);
        Assert.Empty(Shown("StoryPrefab", "Title"));
        Assert.False(TownScript.clickBlocked);
    }

    [Fact]
    public void AwayTimeOnLoadPaysRewardsAdvancesTimersAndSaves()
    {
        RunAndReturn();
        EditSave(o =>
        {
            // Two hours back, with the tavern timer set to 1000 s.
            o["time"] = ((DateTime)o["time"]).AddHours(-2);
            o["TavernScript.secondsToNewHeroes"] = 1000;
            o["PrimaryData.timesDimensionWarped"] = 1; // idle time mana needs a warp
        });
        DateTime oldTime = SavedTime();
        double gold = PrimaryData._gold.toDouble(), level = PrimaryData.hero1.Level;
        Restart();
        string body = Shown("IdleTextPrefab", "Body")[0];
        // The pattern allows for the seconds between editing the save and loading it: 1:59:5x or
        // 2:00:0x.
        Assert.Matches("^~Idle Time: (1:59:5.|2:00:0.)~$", Shown("IdleTextPrefab", "Title")[0]);
        Assert.StartsWith("Your Heroes defeated ", body);
        Assert.Equal(Shown("IdleTextPrefab", "Gold")[0], new IdleNumber(PrimaryData._gold.toDouble() - gold).StringVersionC());
        Assert.Equal(Shown("IdleTextPrefab", "TimeMana")[0], PrimaryData._timeManaWaiting.StringVersionC());
        Assert.True(PrimaryData._timeManaWaiting.toDouble() >= 1);
        Assert.Contains(PrimaryData.hero1.characterName + " gained " + (PrimaryData.hero1.Level - level) + " Levels.", body);
        // Sums the Common, Rare and Legendary loot counts from the idle report; every item found
        // must be in storage.
        int loot = new[] { "Common", "Rare", "Legendary" }.Sum(r => int.Parse(body.Split(r + " Loot Found: +")[1].Split('\n')[0]));
        Assert.Equal(loot, StorageScript.inventory.Count);
        // 1000 s minus 7200 s away gives -6200; the range allows for the load's own time.
        Assert.InRange(TavernScript.secondsToNewHeroes, -6300, -6100);
        // Loading saves again with the current time, so the saved time moves forward by about two
        // hours.
        Assert.True(SavedTime() > oldTime.AddHours(1));
    }

    [Fact]
    public void PauseAndResumeProcessesTheTimeAway()
    {
        TownWithHero();
        double gold = PrimaryData._gold.toDouble();
        EngineHost.Pause(true);
        // Moving pauseTime back two hours while paused makes the resume process two hours of away
        // time.
        TownScript.pauseTime = TownScript.pauseTime.AddHours(-2);
        EngineHost.Pause(false);
        EngineHost.Frame(0.1f);
        Assert.Matches("^~Idle Time: (1:59:5.|2:00:0.)~$", Shown("IdleTextPrefab", "Title")[0]);
        Assert.True(PrimaryData._gold.toDouble() > gold);
        // The gold counter shows the new total.
        Assert.Equal(PrimaryData._gold.StringVersionC(), Texts("Gold/Text")[0]);
    }

    // Each scene's time, spent on the clock too, must not come back as away time in the next scene.
    [Fact]
    public void TimeSpentInTheTownOrABattleIsNotAwayTimeAfterTheSceneChanges()
    {
        // Moves the scene's load time 75 s back and runs 75 s, so the clock and the engine agree
        // that 75 s passed inside the scene.
        Action spend75Seconds = () => { PrimaryData.dateTimeAtSceneLoad = DateTime.Now.AddSeconds(-75); EngineHost.Run(75); };
        // Both hooks spend 75 s. The first hook also checks that pausing and resuming with no time
        // passed shows no idle window.
        RunAndReturn(() =>
        {
            EngineHost.Pause(true); EngineHost.Pause(false);
            Assert.Empty(Shown("IdleTextPrefab", "Title"));
            spend75Seconds();
        }, spend75Seconds);
        // Back in the town after both scenes, an immediate pause and resume must still show no
        // idle window.
        EngineHost.Pause(true); EngineHost.Pause(false);
        Assert.Empty(Shown("IdleTextPrefab", "Title"));
    }

    [Fact]
    public void ReturnFromFirstRunCongratulatesGivesGemsAndSaves()
    {
        RunAndReturn();
        // The first return shows the congratulation and grants 10 gems, which the gem counter
        // shows.
        Assert.Equal("Congrats On Your First Run!", Shown("TextPrefab", "Title")[0]);
        Assert.Equal(10, PrimaryData._gems.toDouble());
        Assert.Equal("10", Texts("Gems/Text")[0]);
        Assert.True(File.Exists(Path.Combine(saveDir, "save1.json")));
    }

    [Fact]
    public void TimelineBAloneGivesItsLabelAndOverlay()
    {
        TownWithHero();
        // Timeline B alone sets both the label and the overlay colour.
        AlternateTimeline.timelineB = new AlternateTimeline(5);
        TownScript.GlobalSetTimelineData();
        Assert.Equal("Poisoned Heroes", Texts("TextTimelines")[0]);
        Assert.Equal(AlternateTimeline.timelineB.TownOverlayColor(), Town("TimelineOverlay").GetComponent<Image>().color);
        // With timeline A set as well, the label lists A first, and timeline 1000 also shows the
        // pumpkins and the seasonal shop button.
        AlternateTimeline.timelineA = new AlternateTimeline(1000);
        TownScript.GlobalSetTimelineData();
        Assert.Equal("Harvest Festival, Poisoned Heroes", Texts("TextTimelines")[0]);
        Assert.True(Town("Pumpkins").gameObject.activeSelf && Town("ScrollRect").Find("Background").Find("SeasonalShopButton").gameObject.activeSelf);
    }

    [Fact]
    public void UpdateCountsTimersDownSwapsTheMapLayersAndSnowsUnderTimeline1001()
    {
        Load(1);
        Image map2 = Town("ScrollRect").Find("Background").Find("Background2").GetComponent<Image>();
        map2.enabled = false; // as the scene holds it: the second layer starts hidden
        HeroData h = TavernScript.Heroes[0];
        // All three timers start at 10 s; 110 frames of 0.1 s run 11 s.
        TavernScript.secondsToNewHeroes = ShopScript.secondsToWeaponShopUpdate = h.secondsToRecover = 10;
        AlternateTimeline.timelineA = new AlternateTimeline(1001);
        var flips = new System.Collections.Generic.List<int>(); // frames of 0.1 s at which the layer swapped
        for (int i = 1; i <= 110; i++)
        {
            bool was = map2.enabled;
            EngineHost.Frame(0.1f);
            if (map2.enabled != was) flips.Add(i);
        }
        Assert.Equal(3, flips.Count);
        Assert.InRange(flips[0], 39, 41); // first after 4 s, then every 3 s (float steps may add a frame)
        Assert.All(new[] { flips[1] - flips[0], flips[2] - flips[1] }, d => Assert.InRange(d, 30, 31));
        // Traced over 11 s: the tavern timer ends between -0.1 and 0, the shop timer runs on to
        // about -1 (10 - 11), and the hero's recovery stops at exactly 0.
        Assert.InRange(TavernScript.secondsToNewHeroes, -0.1, 0);
        Assert.InRange(ShopScript.secondsToWeaponShopUpdate, -1.1, -0.9);
        Assert.Equal(0, h.secondsToRecover);
        // Under timeline 1001 the snowflake panel holds between 4 and 12 flakes.
        Assert.InRange(GameObject.Find("SnowflakePanel").transform.childCount, 4, 12);
    }

    [Fact]
    public void ResourceTextsAndAchievementMark()
    {
        Load(1);
        // Pending tokens show in brackets after the held ones. 0.5 held time mana is shown as "0",
        // and 1500 waiting is shown as "1.50K".
        PrimaryData._ascensionTokensPending = 3;
        PrimaryData._timeMana = new IdleNumber(0.5);
        PrimaryData._timeManaWaiting = new IdleNumber(1500);
        TownScript.SetResourceTextGlobal();
        Assert.Equal("0 (3)", Texts("AscensionTokens/Text")[0]);
        Assert.Equal("0 (1.50K)", Texts("TimeMana/Text")[0]);
        PrimaryData._ascensionTokensPending = 0;
        TownScript.SetResourceTextGlobal();
        // With nothing pending, the token counter is hidden.
        Assert.Empty(Texts("AscensionTokens/Text"));
        // Reaching dimension 2 shows the orb counter.
        PrimaryData.highestDimension = 2;
        TownScript.SetResourceTextGlobal();
        Assert.Equal("0", Texts("DimensionOrbs/Text")[0]);
        // ShowAchievementExclam shows the mark and clears the request flag.
        TownScript.showAchievementExclam = true;
        TownScript.ShowAchievementExclam();
        Assert.True(Town("AchievementsButton").Find("Exclam").gameObject.activeSelf);
        Assert.False(TownScript.showAchievementExclam);
    }

    [Fact]
    public void AMetAchievementRaisesTheMarkOnceAndAllGold()
    {
        PrimaryData battle = BattleWithHero("Forest", () =>
        {
            GameObject mark = Town("AchievementsButton").Find("Exclam").gameObject;
            mark.SetActive(false);
            // 100 kills meet an achievement. The first PostStart raises the mark; the second does
            // not, once that achievement has been counted.
            Stats.TotalKills = 100;
            Find<TownScript>().PostStart(); // as each start of the town runs it
            Assert.True(mark.activeSelf);
            mark.SetActive(false);
            Find<TownScript>().PostStart();
            Assert.False(mark.activeSelf);
            PrimaryData.Rand = new FixedRandom(0.5); // a kill drops gold
        });
        EnemyScript e = Battle.enemies[0];
        // 1e15 damage kills the first enemy in one hit.
        e.DamageEnemy(new IdleNumber(1e15), new ElementalTrait(1), null);
        // Without a milestone the kill pays the enemy's gold (BattleTests.KillsFillTheRunPoolsAndTheLeftPanel).
        Assert.Equal(e.gold.toDouble() * 1.05, PrimaryData._currentRunGold.toDouble(), 6);
        // The kill paid the enemy's gold times 1.05, the met achievement's bonus. BaseBoost shows
        // the same 1.05 after StartBoost, plus 1 on Christmas.
        battle.StartBoost();
        Assert.Equal(1.05 + (IdleTime.IsChristmas() ? 1 : 0), battle.BaseBoost(), 6);
    }

    // Rules (issue 3): away time, the party on return, the story order, timeline effects.

    [Fact]
    public void AwayTimeWithAnEmptyPartyOnlyAdvancesTimers()
    {
        TownWithHero();
        // An empty party is saved and moved two hours back. There is no idle window and gold stays
        // at 500, but the tavern timer still advances to about -6200.
        PrimaryData.hero1 = null;
        new SaveData().Save();
        EditSave(o => { o["time"] = ((DateTime)o["time"]).AddHours(-2); o["TavernScript.secondsToNewHeroes"] = 1000; });
        Restart();
        Assert.Empty(Shown("IdleTextPrefab", "Title"));
        Assert.Equal(500, PrimaryData._gold.toDouble());
        Assert.InRange(TavernScript.secondsToNewHeroes, -6300, -6100);
    }

    [Fact]
    public void AwayTimeCountsAtMostADayForTimersThenClampsThemAndCapsRewards()
    {
        TownWithHero();
        new SaveData().Save();
        EditSave(o =>
        {
            // Three days back, with all three timers far above their caps.
            o["time"] = ((DateTime)o["time"]).AddDays(-3);
            o["ShopScript.secondsToWeaponShopUpdate"] = 100000;
            o["TavernScript.secondsToNewHeroes"] = 100000;
            o["TavernScript.Heroes"][0]["secondsToRecover"] = 90000;
        });
        // The timers end at their caps: 3600 s for the shop, and 1800 s for both the tavern and
        // the hero's recovery.
        Restart();
        // Less the first frame's 0.1 s.
        Assert.InRange(ShopScript.secondsToWeaponShopUpdate, 3599.8, 3600);
        Assert.InRange(TavernScript.secondsToNewHeroes, 1799.8, 1800);
        Assert.InRange(PrimaryData.hero1.secondsToRecover, 1799.8, 1800);
        // The capped rewards are marked with "(MAX)" in the title.
        Assert.EndsWith("(MAX)~", Shown("IdleTextPrefab", "Title")[0]);
    }

    [Fact]
    public void RecoveringVeteransAndOneTimeHiresLeaveThePartyOnReturn()
    {
        // A level 10 hero who is still recovering and a one-time hire both leave their party slots
        // on return.
        HeroData temp = new HeroData { OneTimeHire = true };
        RunAndReturn(() =>
        {
            temp.SetClass(0, false);
            PrimaryData.hero2 = temp;
            PrimaryData.hero1.Level = 10;
            PrimaryData.hero1.secondsToRecover = 100;
        });
        Assert.Null(PrimaryData.hero1);
        Assert.Null(PrimaryData.hero2);
    }

    [Fact]
    public void BossStoryComesBeforeTheDragonAndVeteranNotices()
    {
        // Only the boss story is shown. The dragon notice and any label wait, justUnlockedDragon
        // stays set, and BossNumBeaten resets to -1.
        RunAndReturn(() => { TownScript.BossNumBeaten = 1; TownScript.justUnlockedDragon = TownScript.vetsResting = true; });
        Assert.Equal("The Forest Is Clear", Shown("StoryPrefab", "Title")[0]);
        Assert.DoesNotContain("Dragon Tamed", Shown("TextPrefab", "Title"));
        Assert.Empty(Texts("TempLabel(Clone)"));
        Assert.True(StoryScript.Boss1StoryShown && TownScript.justUnlockedDragon);
        Assert.Equal(-1, TownScript.BossNumBeaten);
    }

    [Fact]
    public void Timelines12And11And6ChangeThePartyAsCoded()
    {
        TownWithHero();
        HeroData h = PrimaryData.hero1;
        Item weapon = h.weapon = new Item();
        h.LevelToLevel(5);
        // Timelines 12 and 11 hide slots 2 and 4 and reset the hero from level 5 to 1, keeping the
        // same weapon object.
        AlternateTimeline.timelineA = new AlternateTimeline(12);
        AlternateTimeline.timelineB = new AlternateTimeline(11);
        TownScript.GlobalSetTimelineData();
        Assert.False(Town("Hero2").gameObject.activeSelf || Town("Hero4").gameObject.activeSelf);
        Assert.Equal(1, h.Level);
        Assert.Same(weapon, h.weapon);
        h.LevelToLevel(4);
        // Timeline 6 turns the hero into class 1000 but keeps level 4 and the weapon.
        AlternateTimeline.timelineB = new AlternateTimeline(6);
        TownScript.GlobalSetTimelineData();
        Assert.Equal(1000, h.classNum);
        Assert.Equal(4, h.Level);
        Assert.Same(weapon, h.weapon);
    }
}

/*
 * Runs the battle scene and keeps most shared game state in static fields. That state covers
 * current-run resources and loot, area progress records, statue levels, boost timers and the four
 * party slots. Start resets per-run counters, spawns the party, picks the area from the map
 * target, applies boosts and spawns the first enemy group. Each frame, Update advances timers, the
 * battle and the boost wheel, and counts down the delay that BeatEnemy sets before SetNewEnemy and
 * SetLevelText bring on the next stage. ProcessAwayTime turns offline seconds into simulated
 * kills, paid either into the bank or into the current run. The boost methods combine every active
 * boost into SpeedMultiplier, capped at 20, and turn the excess into ResourceMultiplier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PrimaryData : MonoBehaviour
{

    public static string BalanceVersion = "v1.1";
    /// <summary>
    /// Set in Awake, so it points at the most recently woken PrimaryData component.
    /// </summary>
    public static PrimaryData instance;
    /// <summary>
    /// Looked up by name the first time BeatEnemy plays the stage transition, then reused for the
    /// rest of the session.
    /// </summary>
    private static GameObject LevelTransitionObject;
    public static GameObject enemyPrefabObject;
    public static DateTime dateTimeAtSceneLoad;
    public static List<int> unlockedHeroClasses;
    public static List<int> unlockedHeroLevels;
    /// <summary>
    /// Shared random source for ambush, surprise, mini-boss, galloping and DW timing rolls. It must
    /// already be assigned when a PrimaryData component is created, because the secondsToNextDW
    /// field initializer reads it.
    /// </summary>
    public static System.Random Rand;
    /// <summary>
    /// The fields without a run prefix hold banked amounts. The _currentRun fields collect what the
    /// present battle earns and are reset by Start unless a saved battle is being resumed. Offline
    /// time mana earned outside battle goes into _timeManaWaiting rather than _timeMana.
    /// </summary>
    public static IdleNumber _tapDamage, _dps, _gold, _gems, _currentRunGold, _currentRunGems, _timeMana,
        _timeManaWaiting, _currentRunTimeMana, _currentRunAscensionTokens, _currentRunSeasonal,
        seasonalCurrency;
    public static double _ascensionTokens;
    public static double _ascensionTokensPending;
    /// <summary>
    /// Loot gathered during the current run. SetResourceText shows only their counts, and
    /// ProcessAwayTime appends to them when away time is processed during a battle.
    /// </summary>
    public static List<Item> currentRunCommon, currentRunRare, CurrentRunLegendary;
    /// <summary>
    /// currentLevel is the level inside the current area and currentSublevel the stage inside that
    /// level. SetLevelText shows them together as "Lvl L.S".
    /// </summary>
    public static int currentLevel, currentSublevel;
    /// <summary>
    /// Cached on the first SetResourceText call. The flags on the next line make sure each resource
    /// icon is brightened only once, and Start clears them so a new battle scene dims the icons
    /// again.
    /// </summary>
    private static Text GoldText, GemText, TimeManaText, CommonText, LegendaryText, RareText, SeasonalText;
    private static bool goldSet = false, tmSet = false, commonSet = false, rareSet = false, legSet = false, seasonalSet = false;
    public static bool CHEAT_INVUL = false, CHEAT_RESOURCES = false;
    public static bool ANALYSIS_MODE = false;
    public static List<int> lakesBeaten = new List<int>();
    /// <summary>
    /// Start sets inBattle to true. loadedInBattle marks a battle resumed from a save: Start then
    /// keeps the run totals and checks for dead heroes, and clears the flag once it has finished.
    /// </summary>
    public static bool inBattle = false, loadedInBattle = false;
    private Button DataModeButton;
    /// <summary>
    /// Party slots. A null slot is skipped by HeroList, InitHeros and the per-run XP reset in
    /// Start.
    /// </summary>
    public static HeroData hero1, hero2, hero3, hero4;
    public static bool newHighLevelShown = false;
    public static bool dimensionBeaten = false;
    public static bool DimensionOrbsAwarded = false;
    public static bool battleTutorialShown = false;
    public static int lastSaveBackupIndex = 0;

    /// <summary>
    /// Seconds counted by Update since the scene loaded or since the last resume.
    /// OnApplicationPause adds it to dateTimeAtSceneLoad to stamp the moment of suspension.
    /// </summary>
    private float secondsSinceStarted = 0f;

    public static bool OptionAIPotionsOn = true;
    public static bool dataMode = false;
    private GameObject leftButton, rightButton;
    private Text boostTimeText, gemBoostTimeText, totalBoostText;
    private Image gemBoostImage1, gemBoostImage2, gemBoostImage3;
    private bool boostAdReady;
    private Transform backgroundImage;
    private Text megaBoostText;
    private Text wheelBoostText;
    private Text resourceBoostText;
    private Transform wheelTransform;
    private Text BoostWindowText;

    //Stuff
    public static double timesRebirthed = 0;
    public static double timesDimensionWarped = 0;
    public static double highestDimension = 1;
    public static int highestForestLevel = 1;
    public static int highestGraveyardLevel = 1;
    public static int highestFactoryLevel = 1;
    public static int highestMushroomLevel = 1;
    public static int highestVolcanoLevel = 1;
    public static int highestDragonLevel = 1;
    public static int dragonsBeaten = 0;
    public static int highestLakeLevel = 1;
    public static bool forestSubBossBeaten = false, forestSubBossBeaten2 = false;
    public static bool graveyardSubBossBeaten = false, graveyardSubBossBeaten2 = false;
    public static bool factorySubBossBeaten = false, factorySubBossBeaten2 = false;
    public static bool mushroomSubBossBeaten = false, mushroomSubBossBeaten2 = false;
    public static bool volcanoSubBossBeaten = false, volcanoSubBossBeaten2 = false;
    public static bool lakeBossBeaten = false;
    public static int DimensionOrbs = 0;

    /// <summary>
    /// SetNewEnemy sets both values to 30 times the first enemy's gold each time a normal group
    /// spawns, so the time mana figure is also derived from gold.
    /// </summary>
    public static double DWGold = 0;
    public static double DWTimeMana = 0;
    /// <summary>
    /// Remaining seconds for the ad boost, the gem boost and the mega boost. UpdateBoost counts
    /// them down while the battle runs.
    /// </summary>
    public static float boostSecondsLeft = 0f;
    public static float gemBoostSecondsLeft = 0f;
    public static float megaBoostSecondsLeft = 0f;
    /// <summary>
    /// Statue levels are passed to TempleTimeScript multiplier lookups. In this file, the gold, XP
    /// and GPM levels feed the offline reward calculation.
    /// </summary>
    public static int StatueLevelXP = 0;
    public static int StatueLevelGold = 0;
    public static int StatueLevelDefense = 0;
    public static int StatueLevelStartingGold = 0;
    public static int StatueLevelStrength = 0;
    public static int StatueLevelAgility = 0;
    public static int StatueLevelVitality = 0;
    public static int StatueLevelIntelligence = 0;
    public static int StatueLevelSpirit = 0;
    public static int StatueLevelCharm = 0;
    public static int StatueLevelLuck = 0;
    public static int StatueLevelGPM = 0;
    public static int StatueLevelConstruction = 0;
    public static int StatueLevelSkip = 0;
    public static int StatueLevelTimelinePicker = 0;
    public static int StatueLevelTreasureFind = 0;
    public static int StatueLevelHeroKeeper = 0;
    /// <summary>
    /// ProcessAwayTime zeroes both fields when it banks offline rewards outside a battle.
    /// </summary>
    public static double idleGP = 0;
    public static double idleTM = 0;

    /// <summary>
    /// SetBoost keeps SpeedMultiplier between 1.25 and 20 and turns any excess above 20 into
    /// ResourceMultiplier. SetSpeedMultiplier copies the value onto every hero and enemy animator.
    /// </summary>
    public static float SpeedMultiplier = 1f;
    public static float ResourceMultiplier = 1f;
    /// <summary>
    /// Each tap adds 0.1 to WheelBoost, up to maxWheelBoost(), and UpdateBoost takes 0.1 off again
    /// after a time. secondsAtCurrentWheelBoost counts the time since the last decay step.
    /// </summary>
    public static float WheelBoost = 0f;
    public static float secondsAtCurrentWheelBoost = 0f;
    public static int TimesRespeced = 0;

    /// <summary>
    /// Chooses both the wheel cap in maxWheelBoost and the decay interval in
    /// secondsPerWheelBoostIncrement.
    /// </summary>
    public static int WheelLevel = 1;

    /// <summary>
    /// Levels 2 to 5 cap the wheel at the level's own value, and any other level, including 1, caps
    /// it at 1. At level 3 the cap is 3, so SetBoost's wheel factor can reach 1 + 3 = 4.
    /// </summary>
    public static float maxWheelBoost()
    {
        switch (WheelLevel)
        {
            case (2):
                return 2f;
            case (3):
                return 3f;
            case (4):
                return 4f;
            case (5):
                return 5f;
        }
        return 1f;
    }

    /// <summary>
    /// Seconds between 0.1 decay steps while the wheel is below its cap; any unlisted level gives 1
    /// second. At level 4, a boost below the cap loses 0.1 every 120 s. A boost sitting at the cap
    /// first waits ten intervals, which is 1200 s.
    /// </summary>
    public static float secondsPerWheelBoostIncrement()
    {
        switch (WheelLevel)
        {
            case (2):
                return 6f;
            case (3):
                return 30f;
            case (4):
                return 120f;
            case (5):
                return 360f;
        }
        return 1f;
    }

    //Battle State / Auto
    public static bool AUTO_ON = false;
    /// <summary>
    /// Countdown set by BeatEnemy. When Update sees it reach zero, it spawns the next stage.
    /// </summary>
    public static float secondsToSetNew = 0f;
    /// <summary>
    /// For the first second after the scene loads, Update skips the battle logic.
    /// </summary>
    private float secondsToFadeIn = 1f;
    /// <summary>
    /// Debounces the auto button for two seconds. It starts at 2 so the first click, including the
    /// one Start may make, is accepted.
    /// </summary>
    private float secondsSicneAuto = 2f;

    /// <summary>
    /// The first DW object can appear 30 to 90 seconds into the battle. AddDWPrefab sets later gaps
    /// to 60 to 120 seconds.
    /// </summary>
    private float secondsToNextDW = 30 + (float)Rand.NextDouble() * 60;

    /// <summary>
    /// Recomputes stats for every hero in the five rosters. CalculateAllPartyStats below covers
    /// only the filled party slots.
    /// </summary>
    public static void CalculateAllHeroStats()
    {
        foreach (HeroData h in AllHeroesList())
        {
            h.CalculateStats();
        }
    }

    public static void CalculateAllPartyStats()
    {
        foreach (HeroData h in HeroList())
        {
            h.CalculateStats();
        }
    }

    /// <summary>
    /// The base chance of 15% drops by each living hero's sneak value. If the sum reaches 0.15, no
    /// ambush can happen. Example: two heroes adding 0.05 each leave a 0.05 chance.
    /// </summary>
    public static bool ambushed()
    {
        float base_chance = .15f;
        foreach (HeroScript h in Battle.livingHeroes())
        {
            base_chance -= h.heroData.SneakAmbushAddition();
        }
        return (Rand.NextDouble() < base_chance);
    }
    /// <summary>
    /// Can only fire when no ambush happened. It uses the same per-hero sneak value as ambushed(),
    /// but adds it to a base of 8%. With the two 0.05 heroes above, the chance is 0.18.
    /// </summary>
    public static bool surprisedEnemy(bool alreadyAmbushed)
    {
        if (alreadyAmbushed)
            return false;
        float base_chance = .08f;
        foreach (HeroScript h in Battle.livingHeroes())
        {
            base_chance += h.heroData.SneakAmbushAddition();
        }
        return (Rand.NextDouble() < base_chance);
    }

    /// <summary>
    /// Never before the first dimension warp. After that, the chance is 20% plus the sum of the
    /// party's TMBossBonus values, so a total bonus of 0.8 or more makes it certain.
    /// </summary>
    public static bool isTimeManaMiniBoss()
    {
        if (timesDimensionWarped < 1)
            return false;
        double chance = 0;
        foreach (HeroData h in HeroList())
        {
            chance = chance + h.TMBossBonus();
        }
        return (Rand.NextDouble() < (.2+chance));
    }

    /// <summary>
    /// Stores the multiplier and pushes it onto every hero and enemy animator. SetNewEnemy calls it
    /// after Battle.init so newly spawned enemies run at the current speed.
    /// </summary>
    private static void SetSpeedMultiplier(float m)
    {
        SpeedMultiplier = m;
        foreach (HeroScript h in Battle.heroes)
        {
            h.gameObject.GetComponent<Animator>().speed = m;
        }
        foreach (EnemyScript e in Battle.enemies)
        {
            e.gameObject.GetComponent<Animator>().speed = m;
        }
    }

    /// <summary>
    /// Estimates seconds per offline kill as weighted enemy HP divided by the party's average
    /// attack, with a floor of 1. Example: attacks of 100 and 300 average 200. Enemies with 1000
    /// and 5000 HP weight to (9000 + 5000) / 10 = 1400 HP, giving 7 s per kill. ProcessAwayTime
    /// only calls this when the party is non-empty.
    /// </summary>
    private static double secondsPerIdleKill(EnemyScript e1, EnemyScript e2)
    {
        double avgAtt = 0;
        foreach (HeroData h in TownScript.HeroesInParty())
        {
            avgAtt = avgAtt + h.TotalCurrentAttack().toDouble();
        }
        avgAtt = avgAtt / TownScript.HeroesInParty().Count;

        double avgHp = ((e1.maxHealth.toDouble() * 9) + e2.maxHealth.toDouble()) / 10;

        return Math.Max(1, (avgHp / avgAtt));
    }

    /// <summary>
    /// Returns the filled party slots in order hero1 to hero4.
    /// </summary>
    public static List<HeroData> HeroList()
    {
        List<HeroData> list = new List<HeroData>();
        if (hero1 != null)
            list.Add(hero1);
        if (hero2 != null)
            list.Add(hero2);
        if (hero3 != null)
            list.Add(hero3);
        if (hero4 != null)
            list.Add(hero4);
        return list;
    }
    /// <summary>
    /// Concatenates the tavern, forest, graveyard, factory and nest rosters in that order.
    /// </summary>
    public static List<HeroData> AllHeroesList()
    {
        List<HeroData> list = new List<HeroData>();
        foreach (HeroData d in TavernScript.Heroes)
        {
            list.Add(d);
        }
        foreach (HeroData d in ForestScript.Heroes)
        {
            list.Add(d);
        }
        foreach (HeroData d in GraveyardScript.Heroes)
        {
            list.Add(d);
        }
        foreach (HeroData d in FactoryScript.Heroes)
        {
            list.Add(d);
        }
        foreach (HeroData d in NestScript.Heroes)
        {
            list.Add(d);
        }
        return list;
    }

    /// <summary>
    /// Four hours, or 14400 s, is the most offline time that can be simulated. With idleRate() at
    /// 0.25, the simulation never covers more than 3600 s of fighting.
    /// </summary>
    public static double maxIdleSeconds()
    {
        return 3600 * 4;
    }
    public static float idleRate()
    {
        return .25f;
    }

    /// <summary>
    /// Toggles between data mode and live mode.
    /// </summary>
    public void ClickDataMode()
    {
        SetDataMode(!dataMode);
    }

    /// <summary>
    /// When turning data mode on, auto battle is switched on first. This must happen before
    /// dataMode is set, because AutoButtonClick returns at once while data mode is on. The button
    /// label names the mode a click will switch to, and the BoostWindow stats panel is visible only
    /// in data mode.
    /// </summary>
    private void SetDataMode(bool on)
    {
        if (on && !AUTO_ON)
            AutoButtonClick();

        dataMode = on;
        if (on)
        {
            gameObject.transform.Find("DataModeButton").transform.Find("Text").transform.GetComponent<Text>().text = "Live Mode";
            transform.Find("BoostWindow").gameObject.SetActive(true);
        }
        else
        {
            gameObject.transform.Find("DataModeButton").transform.Find("Text").transform.GetComponent<Text>().text = "Data Mode";
            transform.Find("BoostWindow").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Measures offline seconds from loadTime to the synced clock and ticks down shop, hero reroll,
    /// recovery and training timers. For a gap over 60 seconds with a non-empty party, it also
    /// simulates kills and pays the rewards. The inBattle parameter, not the static field of the
    /// same name, decides whether rewards are banked or added to the current run. After the sync
    /// check, all these timers are capped.
    /// </summary>
    public static void ProcessAwayTime(bool inBattle, DateTime loadTime, GameObject parentobj)
    {
        float secondsAFK = 0;
        // Without a synced clock, no away time is processed. Only dateTimeAtSceneLoad is set to
        // the local time, and the caps at the end still apply.
        if (IdleTime.TimeSet())
        {
            dateTimeAtSceneLoad = IdleTime.GetTime();
            float timeAFK = (float)(IdleTime.GetTime() - loadTime).TotalSeconds;
            secondsAFK = timeAFK;
            // A negative gap, with loadTime later than the synced time, returns immediately and
            // skips the timer caps at the end as well.
            if (timeAFK < 0)
            {
                return;
            }
            // Timer deductions use at most one day. secondsAFK keeps the unclamped value for the
            // popup title.
            if (timeAFK > 86400)
                timeAFK = 86400;

            // These countdowns can go below zero here. The caps at the end of the method limit
            // only their upper values.
            ShopScript.secondsToWeaponShopUpdate -= timeAFK;
            ShopScript.secondsToArmorShopUpdate -= timeAFK;
            ShopScript.secondsToPotionShopUpdate -= timeAFK;
            ShopScript.secondsToAccessoryShopUpdate -= timeAFK;
            TavernScript.secondsToNewHeroes -= timeAFK;
            ForestScript.secondsToNewHeroes -= timeAFK;
            GraveyardScript.secondsToNewHeroes -= timeAFK;
            FactoryScript.secondsToNewHeroes -= timeAFK;
            NestScript.secondsToNewHeroes -= timeAFK;
            // Only heroes that are still recovering have their timer reduced.
            foreach (HeroData h in TavernScript.Heroes)
            {
                if (h.secondsToRecover > 0)
                    h.secondsToRecover -= timeAFK;
            }
            foreach (HeroData h in ForestScript.Heroes)
            {
                if (h.secondsToRecover > 0)
                    h.secondsToRecover -= timeAFK;
            }
            foreach (HeroData h in GraveyardScript.Heroes)
            {
                if (h.secondsToRecover > 0)
                    h.secondsToRecover -= timeAFK;
            }
            foreach (HeroData h in FactoryScript.Heroes)
            {
                if (h.secondsToRecover > 0)
                    h.secondsToRecover -= timeAFK;
            }
            foreach (HeroData h in NestScript.Heroes)
            {
                if (h.secondsToRecover > 0)
                    h.secondsToRecover -= timeAFK;
            }
            TrainingScript.UpdateTime(timeAFK);
            // Short gaps and empty parties get timer updates but no simulated rewards.
            if (timeAFK > 60 && TownScript.HeroesInParty().Count > 0)
            {
                double idleGold = 1;
                double idleXP = 1;
                double idleTMPerEnemy = 1;

                int idleBaseLevel = 1;
                int lvlscaler = 1;
                // When a saved battle is resumed, the current area is used and the level scaler is
                // currentLevel - 2 with a floor of 1, so level 7 gives 5. Otherwise each later
                // check overrides the earlier one, and the furthest area with progress wins. For
                // example, a factory record above 1 and a mushroom record still at 1 give base
                // level 7.
                if (loadedInBattle)
                {
                    PrimaryData instance = parentobj.transform.GetComponent<PrimaryData>();
                    idleBaseLevel = Level.level;
                    lvlscaler = System.Math.Max(1, currentLevel - 2);
                }
                else
                {
                    idleBaseLevel = 1;
                    if (highestGraveyardLevel > 1)
                        idleBaseLevel = 4;
                    if (highestFactoryLevel > 1)
                        idleBaseLevel = 7;
                    if (highestMushroomLevel > 1)
                        idleBaseLevel = 10;
                    if (highestVolcanoLevel > 1)
                        idleBaseLevel = 13;
                    lvlscaler = 1;
                }
                // These snaps map a sub-boss area back to its main area's base (1, 4, 7, 10, 13),
                // so only those five values reach the multiplier below. The Lake (18) has no idle
                // enemy, so it snaps to the nearest area that has one, 17.
                if (idleBaseLevel == 2 || idleBaseLevel == 3)
                    idleBaseLevel = 1;
                if (idleBaseLevel == 5 || idleBaseLevel == 6)
                    idleBaseLevel = 4;
                if (idleBaseLevel == 8 || idleBaseLevel == 9)
                    idleBaseLevel = 7;
                if (idleBaseLevel == 11 || idleBaseLevel == 12)
                    idleBaseLevel = 10;
                if (idleBaseLevel == 14 || idleBaseLevel == 15)
                    idleBaseLevel = 13;
                if (idleBaseLevel == 18)
                    idleBaseLevel = 17;
                double timeDimMultiplier = timesDimensionWarped;
                if (idleBaseLevel == 4)
                    timeDimMultiplier *= 1.2;
                else if (idleBaseLevel == 7)
                    timeDimMultiplier *= 1.33;
                else if (idleBaseLevel == 10)
                    timeDimMultiplier *= 1.5;
                else if (idleBaseLevel == 13)
                    timeDimMultiplier *= 1.66;

                // Two sample enemies are built only to read rewards and HP. The second gets the
                // alternate idle data, and both are destroyed once the popup is shown.
                enemyPrefabObject = (GameObject)Resources.Load("EnemySprites/EnemyPrefabBasic");
                GameObject enemyObject = GameObject.Instantiate(enemyPrefabObject);
                GameObject enemyObject2 = GameObject.Instantiate(enemyPrefabObject);
                EnemyScript s = enemyObject.GetComponent<EnemyScript>();
                EnemyScript s2 = enemyObject2.GetComponent<EnemyScript>();
                EnemyData.SetIdleData(s, idleBaseLevel, lvlscaler, false);
                EnemyData.SetIdleData(s2, idleBaseLevel, lvlscaler, true);
                // Rewards use the same 9:1 weighting as HP. Gold of 100 and 1000 gives (900 +
                // 1000) / 10 = 190 per kill.
                idleGold = ((s.gold.toDouble() * 9) + s2.gold.toDouble()) / 10;
                idleXP = ((s.xpReward * 9) + s2.xpReward) / 10;
                idleTMPerEnemy = (((double)timeDimMultiplier / 10) * .2);
                // Example: two hours away gives min(14400, 7200) × 0.25 = 1800 s of fighting. At 7
                // s per kill that is about 257 enemies, or about 386 with the permanent boost, and
                // the count never drops below 1.
                double realsecondsToIdle = Math.Min(maxIdleSeconds() * idleRate(), timeAFK * idleRate());
                double totalenemies = realsecondsToIdle / secondsPerIdleKill(s, s2);
                if (Settings.PermBoostOn)
                    totalenemies *= 1.5f;
                if (totalenemies < 1)
                    totalenemies = 1;
                double g = idleGold * totalenemies;
                // For each hero, the flat bonus is added before that hero's multiplier, so later
                // heroes' multipliers also scale earlier flat bonuses. Example: g = 1000, hero A
                // adds 50 and multiplies by 1.2, giving 1260. Hero B adds 0 and multiplies by 1.5,
                // giving 1890.
                foreach (HeroData h in TownScript.HeroesInParty())
                {
                    g += h.FlatGoldBonus().toDouble();
                    g *= h.GoldMultiplier();
                }
                g *= TempleTimeScript.StatueGoldMultiplier(StatueLevelGold);
                if (Settings.GoldBoostPurchased)
                    g *= 1.5f;
                double xp = idleXP * totalenemies;
                // With timeline 11 active, no XP is earned, and both the level-up pass and the
                // run-XP pass below are skipped.
                if (AlternateTimeline.HasTimeline(11))
                    xp = 0;
                double tm = (idleTMPerEnemy * totalenemies);
                double tmm = 1;
                foreach (HeroData h in TownScript.HeroesInParty())
                {
                    tmm = tmm * h.TMMultiplier();
                }
                // Time mana is the per-enemy amount times the kill count, times the product of
                // every party member's TMMultiplier, the timeline modifiers and the GPM statue
                // multiplier.
                tm = tm * AlternateTimeline.TMModifiers() * TempleTimeScript.TMMultiplier(StatueLevelGPM) * tmm;

                // Loot counts are 4%, 1% and 0.25% of the kill count, truncated. With about 386
                // kills that gives 15 common, 3 rare and 0 legendary, since 0.96 truncates to 0.
                double Common = (int)((.04) * totalenemies);
                double Rare = (int)((.01) * totalenemies);
                double Legendary = (int)((.0025) * totalenemies);
                string capped = string.Empty;
                // The MAX tag appears when the simulated time reached the four-hour cap. 3600 /
                // 0.25 = 14400 is at least 14399, and the minus one allows for float rounding.
                if ((realsecondsToIdle / idleRate()) >= (maxIdleSeconds() - 1))
                {
                    capped = " (MAX)";
                }
                string text = string.Empty;
                text += "Your Heroes defeated " + new IdleNumber(totalenemies).StringVersionC() + " enemies!\n";
                text += "Gold Gained: +" + new IdleNumber(g).StringVersionC() + "\n";
                text += "Total Experience Gained: +" + new IdleNumber(xp).StringVersionC() + "\n";
                text += "Time Mana Gained: +" + new IdleNumber(tm).StringVersionC() + "\n";

                // Outside battle, XP is applied to heroes directly. Each hero's share is xp
                // divided by party size, times the hero's multiplier and the XP statue multiplier,
                // with a minimum of 1 and doubled under timeline 13. The while loop keeps
                // levelling up until the hero's XP falls below the next threshold, so one payout
                // can grant many levels.
                if (!inBattle && !AlternateTimeline.HasTimeline(11))
                {
                    //Level ups and total xp:
                    foreach (HeroData h in TownScript.HeroesInParty())
                    {
                        double levelUpsForChar = 0;
                        IdleNumber amnt = new IdleNumber(Math.Max(1, (xp / TownScript.HeroesInParty().Count) * h.XPMultiplier() * TempleTimeScript.StatueXPMultiplier(StatueLevelXP)));
                        if (AlternateTimeline.HasTimeline(13))
                            amnt.MultiplyBy(2);
                        h.currentXP.AddNumber(amnt.toDouble());
                        double preMaxHP = h.Level;
                        while (h.currentXP.IsGreaterThanOrEqualTo(h.XPToLevel()))
                        {
                            levelUpsForChar++;
                            h.LevelUp(false, true, true);
                        }
                        if (levelUpsForChar > 0)
                            text += h.characterName + " gained " + new IdleNumber(levelUpsForChar).StringVersionC() + " Levels.\n";
                        h.CalculateStats();
                    }
                }

                text += "Common Loot Found: +" + new IdleNumber(Common).StringVersionC() + "\n";
                text += "Rare Loot Found: +" + new IdleNumber(Rare).StringVersionC() + "\n";
                text += "Legendary Loot Found: +" + new IdleNumber(Legendary).StringVersionC() + "\n";

                // This is the banking branch. Loot whose bonusLevel is below the auto-sell
                // threshold for its rarity is sold for half its value; everything else goes to
                // storage. Common items are not listed in the popup text.
                if (!inBattle)
                {
                    //And finally, actually add the loot:
                    idleTM = 0;
                    idleGP = 0;
                    realsecondsToIdle = 0;
                    double idleLootSoldForGold = 0;
                    if (Common >= 1)
                    {
                        text += " \nScroll below to view any legendary and rare loot found.\n\n";
                    }
                    if (Legendary >= 1)
                        text += "~Legendary~\n";
                    for (int i = 0; i < Legendary; i++)
                    {

                        Item it = Item.RandomLegendary(s.enemyLevel);
                        if (Settings.AutoSellLegendary && Settings.AutoSellLegendaryNumber > it.bonusLevel)
                        {
                            idleLootSoldForGold = idleLootSoldForGold + (it.Value().toDouble() / 2);
                            text += it.Name() + " (Auto-Sold)\n";
                        }
                        else
                        {
                            StorageScript.AddItem(it);
                            text += it.Name() + "\n";
                        }

                    }

                    if (Rare >= 1)
                        text += "~Rare~\n";
                    for (int i = 0; i < Rare; i++)
                    {
                        Item it = Item.RandomItem(s.enemyLevel, 1);
                        if (Settings.AutoSellRare && Settings.AutoSellRareNumber > it.bonusLevel)
                        {
                            idleLootSoldForGold = idleLootSoldForGold + (it.Value().toDouble() / 2);
                            text += it.Name() + " (Auto-Sold)\n";
                        }
                        else
                        {
                            StorageScript.AddItem(it);
                            text += it.Name() + "\n";
                        }
                    }
                    for (int i = 0; i < Common; i++)
                    {
                        Item it = Item.RandomItem(s.enemyLevel, 0);
                        if (Settings.AutoSell && Settings.AutoSellNumber > it.bonusLevel)
                        {
                            idleLootSoldForGold = idleLootSoldForGold + (it.Value().toDouble() / 2);
                        }
                        else
                            StorageScript.AddItem(it);
                    }

                    _gold.AddNumber(g + idleLootSoldForGold);
                    _timeManaWaiting.AddNumber(tm);
                    TownScript.SetResourceTextGlobal();
                }
                else
                {
                    // During a battle, nothing is banked. Every item goes to the run lists without
                    // auto-sell, XP goes to each hero's currentRunXP using the same share formula,
                    // and gold and time mana go to the run totals.
                    for (int i = 0; i < Legendary; i++)
                    {
                        Item it = Item.RandomLegendary(s.enemyLevel);
                        CurrentRunLegendary.Add(it);
                    }
                    for (int i = 0; i < Rare; i++)
                    {
                        Item it = Item.RandomItem(s.enemyLevel, 1);
                        currentRunRare.Add(it);
                    }
                    for (int i = 0; i < Common; i++)
                    {
                        Item it = Item.RandomItem(s.enemyLevel, 0);
                        currentRunCommon.Add(it);
                    }
                    if (!AlternateTimeline.HasTimeline(11))
                    {
                        foreach (HeroData h in TownScript.HeroesInParty())
                        {
                            IdleNumber amnt = new IdleNumber(Math.Max(1, (xp / TownScript.HeroesInParty().Count) * h.XPMultiplier() * TempleTimeScript.StatueXPMultiplier(StatueLevelXP)));
                            if (AlternateTimeline.HasTimeline(13))
                                amnt.MultiplyBy(2);
                            h.currentRunXP.AddNumber(amnt.toDouble());
                        }
                    }
                    _currentRunGold.AddNumber(g);
                    _currentRunTimeMana.AddNumber(tm);
                }
                Debug.Log(realsecondsToIdle + " " + idleRate());
                // The popup shows the unclamped away time. The sample enemies are then removed,
                // and the game is saved so the payout is not repeated.
                TextScript.ShowIdleText("~Idle Time: " + IdleNumber.FormatTimeB(secondsAFK) + capped + "~", text, g, tm, inBattle);
                UnityEngine.Object.Destroy(enemyObject);
                UnityEngine.Object.Destroy(enemyObject2);
                new SaveData().Save();
            }
        }
        else
        {
            dateTimeAtSceneLoad = System.DateTime.Now;
        }
        // These caps run whether or not the clock was synced: recovery at most 30 minutes, shop
        // restocks at most one hour and hero rerolls at most 30 minutes.
        foreach (HeroData h in AllHeroesList())
        {
            if (h.secondsToRecover > 1800)
                h.secondsToRecover = 1800;
        }
        if (ShopScript.secondsToWeaponShopUpdate > (60 * 60))
        {
            ShopScript.secondsToWeaponShopUpdate = (60 * 60);
        }
        if (ShopScript.secondsToArmorShopUpdate > (60 * 60))
        {
            ShopScript.secondsToArmorShopUpdate = (60 * 60);
        }
        if (ShopScript.secondsToPotionShopUpdate > (60 * 60))
        {
            ShopScript.secondsToPotionShopUpdate = (60 * 60);
        }
        if (ShopScript.secondsToAccessoryShopUpdate > (60 * 60))
        {
            ShopScript.secondsToAccessoryShopUpdate = (60 * 60);
        }
        if (TavernScript.secondsToNewHeroes > (30 * 60))
            TavernScript.secondsToNewHeroes = (30 * 60);
        if (ForestScript.secondsToNewHeroes > (30 * 60))
            ForestScript.secondsToNewHeroes = (30 * 60);
        if (GraveyardScript.secondsToNewHeroes > (30 * 60))
            GraveyardScript.secondsToNewHeroes = (30 * 60);
        if (FactoryScript.secondsToNewHeroes > (30 * 60))
            FactoryScript.secondsToNewHeroes = (30 * 60);
        if (NestScript.secondsToNewHeroes > (30 * 60))
            NestScript.secondsToNewHeroes = (30 * 60);
    }

    public static IdleNumber TapDamage()
    {
        return _tapDamage;
    }

    public static IdleNumber DPS()
    {
        return _dps;
    }

    /// <summary>
    /// Replaces the tavern roster with one freshly refreshed hero of class 0.
    /// </summary>
    public static void InitSampleHeroes()
    {
        HeroData h = new HeroData();
        h.SetClass(0, false);
        h.Refresh();
        TavernScript.Heroes = new List<HeroData>();
        TavernScript.Heroes.Add(h);
    }

    /// <summary>
    /// Keeps all-time highs for area types 1, 4, 7, 10, 13 and 17; any other area type is ignored.
    /// A higher level sets both level and stage, while the same level with a higher stage updates
    /// only the stage. Example: a record of 5.3 becomes 5.4 on reaching stage 4, and 6.1 on
    /// reaching level 6. Stage 1.1 is skipped, and area 17 records levels only.
    /// </summary>
    private static void AllTimeLevelCheck(int levelType, double levelNumber, double stageNumber)
    {
        bool newAchieve = false;
        if (levelNumber == 1 && stageNumber == 1)
            return;
        switch (levelType)
        {
            case 1:
                if (levelNumber > Stats.AllTimeForestHighLevel)
                {
                    newAchieve = true;
                    Stats.AllTimeForestHighLevel = levelNumber;
                    Stats.AllTimeForestHighStage = stageNumber;
                }
                else if (levelNumber == Stats.AllTimeForestHighLevel)
                {
                    if (stageNumber > Stats.AllTimeForestHighStage)
                    {
                        newAchieve = true;
                        Stats.AllTimeForestHighStage = stageNumber;
                    }
                }
                break;
            case 4:
                if (levelNumber > Stats.AllTimeGraveyardHighLevel)
                {
                    newAchieve = true;
                    Stats.AllTimeGraveyardHighLevel = levelNumber;
                    Stats.AllTimeGraveyardHighStage = stageNumber;
                }
                else if (levelNumber == Stats.AllTimeGraveyardHighLevel)
                {
                    if (stageNumber > Stats.AllTimeGraveyardHighStage)
                    {
                        newAchieve = true;
                        Stats.AllTimeGraveyardHighStage = stageNumber;
                    }
                }
                break;
            case 7:
                if (levelNumber > Stats.AllTimeCavesHighLevel)
                {
                    newAchieve = true;
                    Stats.AllTimeCavesHighLevel = levelNumber;
                    Stats.AllTimeCavesHighStage = stageNumber;
                }
                else if (levelNumber == Stats.AllTimeCavesHighLevel)
                {
                    if (stageNumber > Stats.AllTimeCavesHighStage)
                    {
                        newAchieve = true;
                        Stats.AllTimeCavesHighStage = stageNumber;
                    }
                }
                break;
            case 10:
                if (levelNumber > Stats.AllTimeMKHighLevel)
                {
                    newAchieve = true;
                    Stats.AllTimeMKHighLevel = levelNumber;
                    Stats.AllTimeMKHighStage = stageNumber;
                }
                else if (levelNumber == Stats.AllTimeMKHighLevel)
                {
                    if (stageNumber > Stats.AllTimeMKHighStage)
                    {
                        newAchieve = true;
                        Stats.AllTimeMKHighStage = stageNumber;
                    }
                }
                break;
            case 13:
                if (levelNumber > Stats.AllTimeVolcanoHighLevel)
                {
                    newAchieve = true;
                    Stats.AllTimeVolcanoHighLevel = levelNumber;
                    Stats.AllTimeVolcanoHighStage = stageNumber;
                }
                else if (levelNumber == Stats.AllTimeVolcanoHighLevel)
                {
                    if (stageNumber > Stats.AllTimeVolcanoHighStage)
                    {
                        newAchieve = true;
                        Stats.AllTimeVolcanoHighStage = stageNumber;
                    }
                }
                break;
            case 17:
                if (levelNumber > EndlessDungeonScript.AllTimeHighLevel)
                {
                    newAchieve = true;
                    EndlessDungeonScript.AllTimeHighLevel = (int)levelNumber;
                }
                break;
        }
        // The sound and label play once per battle. Start clears newHighLevelShown.
        if (newAchieve && !newHighLevelShown)
        {
            SoundEffectScript.PlayAchievement();
            newHighLevelShown = true;
            TextScript.ShowTempLabel("New High Area Level!!!", 3.5f);
        }
    }

    /// <summary>
    /// Advances progress after a group dies. It clears per-battle item flags, may play the
    /// transition, moves to the next stage (or more with galloping), rolls over into the next level
    /// and updates the records. It then schedules the next spawn through secondsToSetNew and
    /// removes the dead enemy objects.
    /// </summary>
    public static void BeatEnemy()
    {
        foreach (HeroScript h in Battle.heroes)
            h.SetPerBattleItemsFalse();
        // The transition animation is skipped in data mode and above 4× speed. When it plays, it
        // runs at 80% of the battle speed.
        if (!dataMode && SpeedMultiplier <= 4)
        {
            if (LevelTransitionObject == null)
                LevelTransitionObject = GameObject.Find("levelTransition").gameObject;
            LevelTransitionObject.GetComponent<Animator>().SetTrigger("Transition");
            LevelTransitionObject.GetComponent<Animator>().speed = SpeedMultiplier * .8f;
        }
        currentSublevel++;
        // Each living hero with a galloping passive can skip one more stage, at 10% for Galloping
        // or 15% for Galloping II. This only happens while the stage is below 10 and outside area
        // 18. Several heroes can each add a stage in the same win.
        foreach (HeroScript s in Battle.livingHeroes())
        {
            if (s.heroData.HasPassive("Galloping") && Rand.NextDouble() < .1 && currentSublevel < 10 && Level.level != 18)
            {
                currentSublevel++;
                TextScript.ShowTempLabel("Galloping!", 1.25f);
            }
            else if (s.heroData.HasPassive("Galloping II") && Rand.NextDouble() < .15 && currentSublevel < 10 && Level.level != 18)
            {
                currentSublevel++;
                TextScript.ShowTempLabel("Galloping!", 1.25f);
            }
        }
        // Past the last stage, the next level starts at stage 1 plus the statue skip, or stage 1
        // in area 18. Example: with 10 stages per level and a skip of 2, beating 4.10 leads to
        // 5.3. The per-area record and Level.currentHighest follow the new level.
        if (currentSublevel > Level.sublevelsPerLevel)
        {
            currentSublevel = (1 + TempleTimeScript.StageSkipNumber());
            if (Level.level == 18)
                currentSublevel = 1;
            currentLevel++;
            if (Level.level == 1 && currentLevel > highestForestLevel)
                highestForestLevel = currentLevel;
            else if (Level.level == 4 && currentLevel > highestGraveyardLevel)
                highestGraveyardLevel = currentLevel;
            else if (Level.level == 7 && currentLevel > highestFactoryLevel)
                highestFactoryLevel = currentLevel;
            else if (Level.level == 10 && currentLevel > highestMushroomLevel)
                highestMushroomLevel = currentLevel;
            else if (Level.level == 13 && currentLevel > highestVolcanoLevel)
                highestVolcanoLevel = currentLevel;
            else if (Level.level == 16 && currentLevel > highestDragonLevel)
                highestDragonLevel = currentLevel;
            else if (Level.level == 18 && currentLevel > highestLakeLevel)
                highestLakeLevel = currentLevel;
            if (currentLevel > Level.currentHighest)
                Level.currentHighest = currentLevel;
        }
        // The next group appears after 1 / SpeedMultiplier seconds, so 0.25 s at 4× speed. Only
        // children whose names contain EnemyPrefab are destroyed.
        secondsToSetNew = 1 / SpeedMultiplier;
        for (int i = 0; i < GameObject.Find("EnemyPanel").transform.childCount; i++)
        {
            if (GameObject.Find("EnemyPanel").transform.GetChild(i).gameObject.name.Contains("EnemyPrefab"))
                Destroy(GameObject.Find("EnemyPanel").transform.GetChild(i).gameObject);
        }
        // The record check sees the stage just reached, after any rollover.
        AllTimeLevelCheck(Level.level, currentLevel, currentSublevel);
    }

    /// <summary>
    /// Refreshes the left-panel counters for the current run. The gem label shows run time mana. A
    /// resource below 1, or an empty loot list, shows a blank label. The first nonzero value
    /// brightens the icon, and for gold and legendary loot it also starts the icon animator.
    /// </summary>
    public static void SetResourceText()
    {
        if (GoldText == null)
            GoldText = GameObject.Find("LeftPanel").transform.Find("GoldImage").transform.Find("Text").transform.GetComponent<Text>();
        if (GemText == null)
            GemText = GameObject.Find("LeftPanel").transform.Find("GemImage").transform.Find("Text").transform.GetComponent<Text>();
        if (SeasonalText == null)
            SeasonalText = GameObject.Find("LeftPanel").transform.Find("SeasonalImage").transform.Find("Text").transform.GetComponent<Text>();
        if (CommonText == null)
            CommonText = GameObject.Find("LeftPanel").transform.Find("CommonChestImage").transform.Find("Text").transform.GetComponent<Text>();
        if (RareText == null)
            RareText = GameObject.Find("LeftPanel").transform.Find("RareChestImage").transform.Find("Text").transform.GetComponent<Text>();
        if (LegendaryText == null)
            LegendaryText = GameObject.Find("LeftPanel").transform.Find("LegendaryChestImage").transform.Find("Text").transform.GetComponent<Text>();
        GoldText.text = _currentRunGold.StringVersionC();
        GemText.text = _currentRunTimeMana.StringVersionC();
        CommonText.text = currentRunCommon.Count.ToString();
        RareText.text = currentRunRare.Count.ToString();
        LegendaryText.text = CurrentRunLegendary.Count.ToString();
        if (_currentRunSeasonal != null)
            SeasonalText.text = _currentRunSeasonal.StringVersionC();
        if (!_currentRunGold.IsGreaterThanOrEqualTo(1))
            GoldText.text = string.Empty;
        else if (!goldSet)
        {
            GameObject.Find("LeftPanel").transform.Find("GoldImage").transform.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            GameObject.Find("LeftPanel").transform.Find("GoldImage").transform.GetComponent<Animator>().enabled = true;
            goldSet = true;
        }
        if (_currentRunSeasonal != null)
        {
            if (!_currentRunSeasonal.IsGreaterThanOrEqualTo(1))
                SeasonalText.text = string.Empty;
            else if (!seasonalSet)
            {
                GameObject.Find("LeftPanel").transform.Find("SeasonalImage").transform.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
                // With timeline 1001 active, the seasonal icon uses the present sprite.
                if (AlternateTimeline.HasTimeline(1001))
                {
                    GameObject.Find("LeftPanel").transform.Find("SeasonalImage").transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("Icons/Present");
                }
                seasonalSet = true;
            }
        }
        if (!_currentRunTimeMana.IsGreaterThanOrEqualTo(1))
            GemText.text = string.Empty;
        else if (!tmSet)
        {
            GameObject.Find("LeftPanel").transform.Find("GemImage").transform.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            tmSet = true;
        }
        if (currentRunCommon.Count <= 0)
            CommonText.text = string.Empty;
        else if (!commonSet)
        {
            GameObject.Find("LeftPanel").transform.Find("CommonChestImage").transform.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            commonSet = true;
        }
        if (currentRunRare.Count <= 0)
            RareText.text = string.Empty;
        else if (!rareSet)
        {
            GameObject.Find("LeftPanel").transform.Find("RareChestImage").transform.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            rareSet = true;
        }
        if (CurrentRunLegendary.Count <= 0)
            LegendaryText.text = string.Empty;
        else if (!legSet)
        {
            GameObject.Find("LeftPanel").transform.Find("LegendaryChestImage").transform.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            GameObject.Find("LeftPanel").transform.Find("LegendaryChestImage").transform.GetComponent<Animator>().enabled = true;
            legSet = true;
        }
    }

    /// <summary>
    /// Set by each SetNewEnemy and cleared by AddDWPrefab, so at most one DW object appears per
    /// enemy group.
    /// </summary>
    private static bool newEnemy = false;

    /// <summary>
    /// Spawns the DW object under this canvas, starts a new 60 to 120 second gap and resets the
    /// shared timer that Update advances.
    /// </summary>
    public void AddDWPrefab()
    {
        if (!newEnemy)
            return;
        newEnemy = false;
        GameObject DW = ((GameObject)Instantiate(Resources.Load("DWPrefab")));
        DW.transform.SetParent(this.transform, false);
        secondsToNextDW = 60 + (float)Rand.NextDouble() * 60;
        DWPrefabScript.SecondsSinceDW = 0;
    }

    /// <summary>
    /// Starts 10 minutes of mega boost, or 45 when sustained, and returns true. If a mega boost is
    /// already running it returns false and does not add time.
    /// </summary>
    public bool StartMegaBoost(bool sustained)
    {
        if (megaBoostSecondsLeft <= 0)
        {
            if (!sustained)
                megaBoostSecondsLeft = (60 * 10);
            else
                megaBoostSecondsLeft = (60 * 45);
            SetBoost();
            if (megaBoostText == null)
                megaBoostText = transform.Find("TextMegaBoost").transform.GetComponent<Text>();
            megaBoostText.gameObject.SetActive(true);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Adds up the boost sources: 1 base, +1 at Christmas, +1 with the permanent boost, +BoostBonus
    /// while any ad, permanent or gem boost is on, +1 for the gem boost and +5 for the mega boost.
    /// Example: gem boost and mega boost together give 1 + BoostBonus + 1 + 5.
    /// </summary>
    public float BaseBoost()
    {
        float ret = 1;
        if (IdleTime.IsChristmas())
            ret += 1;
        if (Settings.PermBoostOn)
            ret += 1;
        if (boostSecondsLeft > 0 || Settings.PermBoostOn || gemBoostSecondsLeft > 0)
            ret += Settings.BoostBonus();
        if (gemBoostSecondsLeft > 0)
            ret += 1;
        if (megaBoostSecondsLeft > 0)
            ret += 5;
        return ret;
    }

    /// <summary>
    /// Each ad adds 10 minutes. Above 20 minutes left, the button is hidden by setting its alpha to
    /// 0; otherwise boostAdReady is cleared so UpdateBoost waits for the next ad before showing the
    /// button again.
    /// </summary>
    public void StartBoost()
    {
        boostSecondsLeft += 60 * 10;
        if (boostTimeText == null)
            boostTimeText = gameObject.transform.Find("RightPanel").transform.Find("BoostButton").transform.Find("Text (1)").transform.GetComponent<Text>();
        if (boostSecondsLeft > 1200)
        {
            transform.Find("RightPanel").transform.Find("BoostButton").transform.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
        }
        else
        {
            boostAdReady = false;
        }
        transform.Find("RightPanel").transform.Find("BoostButton").transform.Find("Text").transform.GetComponent<Text>().text = "Boost Active!";
        SetBoost();
    }

    /// <summary>
    /// Combines the boosts: base, ×1.5 while the ad boost runs, then ×(1 + wheel). Example: base 3
    /// with the ad boost and a wheel of 0.5 gives 3 × 1.5 × 1.5 = 6.75. Values below 1.25 are
    /// raised to it. Above 20, the overflow becomes resources: 30 gives ResourceMultiplier 1 + 10 /
    /// 10 = 2 and speed 20. SetBoost only sets the fields.
    /// </summary>
    public void SetBoost()
    {
        SpeedMultiplier = BaseBoost();
        if (boostSecondsLeft > 0)
            SpeedMultiplier *= 1.5f;

        SpeedMultiplier *= (1 + WheelBoost);
        if (SpeedMultiplier < 1.25)
            SpeedMultiplier = 1.25f;
        if (SpeedMultiplier > 20)
        {
            ResourceMultiplier = 1 + ((SpeedMultiplier - 20) / 10);
            SpeedMultiplier = 20f;
        }
        else
            ResourceMultiplier = 1;
    }

    public void UpdateBoost(float time)
    {
        // Below the cap, the wheel loses 0.1 after each interval. At the cap it first waits ten
        // intervals. Example: at level 2, a wheel at 2.0 holds for 60 s and then drops by 0.1
        // every 6 s. Each step refreshes speed and the wheel label.
        if (WheelBoost > 0)
        {
            secondsAtCurrentWheelBoost += time;
            if (WheelBoost >= maxWheelBoost())
            {
                if (secondsAtCurrentWheelBoost > (secondsPerWheelBoostIncrement() * 10))
                {
                    WheelBoost -= .1f;
                    if (WheelBoost < 0)
                        WheelBoost = 0;
                    secondsAtCurrentWheelBoost = 0;
                    SetBoost();
                    UpdateBoostWheel();
                }
            }
            else if (secondsAtCurrentWheelBoost > (secondsPerWheelBoostIncrement()))
            {
                WheelBoost -= .1f;
                if (WheelBoost < 0)
                    WheelBoost = 0;
                secondsAtCurrentWheelBoost = 0;
                SetBoost();
                UpdateBoostWheel();
            }

        }
        // When the mega boost runs out, its label is hidden and speed is recomputed without the
        // +5.
        if (megaBoostSecondsLeft > 0)
        {
            megaBoostSecondsLeft -= time;
            if (megaBoostText == null)
                megaBoostText = transform.Find("TextMegaBoost").transform.GetComponent<Text>();
            if (megaBoostSecondsLeft > 0)
            {
                megaBoostText.text = "Mega-Boost: " + IdleNumber.FormatTime(megaBoostSecondsLeft);
            }
            else
            {
                megaBoostText.gameObject.SetActive(false);
                SetBoost();
            }
        }
        // The gem boost shows as 1 to 3 lit gems: over 60 minutes left lights 3, over 30 lights 2,
        // and anything above zero lights 1. The gem images are redrawn only when the count changes
        // or the boost ends, for example when 1801 s drops to 1799 s. The time label is updated
        // every frame.
        if (gemBoostSecondsLeft > 0)
        {
            int oldSeconds = 1;
            if (gemBoostSecondsLeft > (60 * 30))
                oldSeconds = 2;
            if (gemBoostSecondsLeft > (60 * 60))
                oldSeconds = 3;
            gemBoostSecondsLeft -= time;
            int newSeconds = 1;
            if (gemBoostSecondsLeft > (60 * 30))
                newSeconds = 2;
            if (gemBoostSecondsLeft > (60 * 60))
                newSeconds = 3;
            if (oldSeconds != newSeconds || gemBoostSecondsLeft <= 0)
                SetBoostGems();
            SetGemBoostTime();
            if (gemBoostSecondsLeft <= 0)
                SetBoost();
        }
        if (boostSecondsLeft > 0)
        {
            if (boostTimeText == null)
                boostTimeText = gameObject.transform.Find("RightPanel").transform.Find("BoostButton").transform.Find("Text (1)").transform.GetComponent<Text>();
            // When the ad boost falls below 20 minutes, boostAdReady is cleared, so the check
            // below can show the button again once an ad is available.
            if (boostSecondsLeft >= 1200 && (boostSecondsLeft - time) < 1200)
            {
                boostAdReady = false;
            }
            boostSecondsLeft -= time;
            boostTimeText.text = IdleNumber.FormatTimeB(boostSecondsLeft);
            if (boostSecondsLeft <= 0)
            {
                // When the ad boost ends, speed is recomputed from the remaining boosts.
                SetBoost();
                transform.Find("RightPanel").transform.Find("BoostButton").transform.Find("Text").transform.GetComponent<Text>().text = "Boost";
                transform.Find("RightPanel").transform.Find("BoostButton").transform.Find("Text (1)").transform.GetComponent<Text>().text = "Ready";
            }
        }
        // Ad availability is checked every frame until it is found. The button is shown again only
        // while less than 20 minutes of ad boost remain.
        if (!boostAdReady)
        {
            if (AdScript.AdReady() && boostSecondsLeft < 1200)
            {
                boostAdReady = true;
                transform.Find("RightPanel").transform.Find("BoostButton").transform.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
                if (boostSecondsLeft <= 0)
                {
                    transform.Find("RightPanel").transform.Find("BoostButton").transform.Find("Text").transform.GetComponent<Text>().text = "Boost";
                    transform.Find("RightPanel").transform.Find("BoostButton").transform.Find("Text (1)").transform.GetComponent<Text>().text = "Ready";
                }
            }
        }

        // Shows the total speed gain above 1×, so 3.5 displays as "+2.50x". At 20 or more it shows
        // MAX. At the 1.25 floor or below, the label is blank.
        if (SpeedMultiplier > 1.25)
        {
            if (SpeedMultiplier >= 20)
                totalBoostText.text = "(Total: MAX)";
            else
                totalBoostText.text = "(Total: +" + (SpeedMultiplier - 1).ToString("0.00") + "x)";
            if (SpeedMultiplier >= 3 && DataModeButton == null)
            {
                DataModeButton = transform.Find("DataModeButton").transform.GetComponent<Button>();
            }
        }
        else
        {
            totalBoostText.text = string.Empty;
        }
        // The resource label appears only when SetBoost has turned overflow into a multiplier
        // above 1.
        if (ResourceMultiplier > 1.001)
            resourceBoostText.text = "(Resources: +" + (ResourceMultiplier - 1).ToString("0.00") + "x)";
        else
            resourceBoostText.text = string.Empty;
    }

    public static double totalIdleSeconds = 0f;
    /// <summary>
    /// Run statistics for the data-mode panel. RunStagesCompleted starts at -1, so the first
    /// SetNewEnemy of a session brings it to 0 and the opening spawn is not counted.
    /// </summary>
    public static double RunEnemiesKilled = 0f, RunXPGained = 0f, RunStagesCompleted = -1;
    /// <summary>
    /// secondsSinceUpdate starts at 1, so the first UpdateDataMode call writes the panel straight
    /// away.
    /// </summary>
    public static double secondsSinceUpdate = 1f, RunGPGained, RunTMGained, totalRunTime;

    /// <summary>
    /// True while more than 1800 seconds of gem boost remain.
    /// </summary>
    public static bool Over1HourOfGemBoost()
    {
        return gemBoostSecondsLeft > (60 * 30);
    }

    /// <summary>
    /// Rewrites the stats panel once a second. Subtracting 1 instead of zeroing keeps the leftover
    /// fraction, so frame jitter does not delay updates. Per-second rates divide each total by
    /// totalRunTime.
    /// </summary>
    private void UpdateDataMode()
    {
        secondsSinceUpdate += Time.deltaTime;
        if (secondsSinceUpdate < 1)
            return;
        secondsSinceUpdate -= 1;
        if (BoostWindowText == null)
            BoostWindowText = transform.Find("BoostWindow").transform.Find("Text").transform.GetComponent<Text>();
        string text = "Active Run Time: " + IdleNumber.FormatTime(totalRunTime) + "\n";
        text += "Stages Beaten: " + new IdleNumber(RunStagesCompleted).StringVersionC() + "\n";
        text += "Enemies Defeated: " + new IdleNumber(RunEnemiesKilled).StringVersionC() + "\n\n";
        text += "XP Earned: " + new IdleNumber(RunXPGained).StringVersionC() + " (" + new IdleNumber(RunXPGained / totalRunTime).StringVersionC() + "/s)\n";
        text += "GP Earned: " + new IdleNumber(RunGPGained).StringVersionC() + " (" + new IdleNumber(RunGPGained / totalRunTime).StringVersionC() + "/s)\n";
        text += "TM Earned: " + new IdleNumber(RunTMGained).StringVersionC() + " (" + new IdleNumber(RunTMGained / totalRunTime).StringVersionC() + "/s)";
        BoostWindowText.text = text;
    }

    /// <summary>
    /// Spends 5 gems. With less than 30 minutes left it adds 30 minutes, otherwise 60. Example:
    /// 1000 s becomes 2800 s, and 1800 s becomes 5400 s. Speed and the gem display are then
    /// refreshed.
    /// </summary>
    public void StartGemBoost()
    {
        _gems.SubtractNumber(new IdleNumber(5));
        if (gemBoostSecondsLeft < (60 * 30))
        {
            gemBoostSecondsLeft += (60 * 30);
            TextScript.ShowTempLabel("30 Minutes of Gem Boost added!", 2);
        }
        else
        {
            gemBoostSecondsLeft += (60 * 60);
            TextScript.ShowTempLabel("1 Hour of Gem Boost added!", 2);
        }
        SetBoost();
        SetBoostGems();
    }

    /// <summary>
    /// Refuses when 60 minutes or more are already queued or when fewer than 5 gems are held.
    /// Otherwise it opens the gem confirmation, and GemConfirmScript.GemClicked keeps a second
    /// confirmation from opening.
    /// </summary>
    public void GemBoostClick()
    {
        if (gemBoostSecondsLeft >= (60 * 60))
        {
            TextScript.ShowTempLabel("All Boost Gems Active!", 1f);
        }
        else if (!_gems.IsGreaterThanOrEqualTo(5))
        {
            TextScript.ShowTempLabel("Not enough gems!", 1f);
        }
        else if (!GemConfirmScript.GemClicked)
        {
            GemConfirmScript.ShowConfirm("GemBoost", gameObject);
            GemConfirmScript.GemClicked = true;
        }
    }

    /// <summary>
    /// Lights gem 3 above 60 minutes, gem 2 above 30 minutes and gem 1 above zero; the rest are
    /// drawn greyed. The lookups are cached on first use.
    /// </summary>
    private void SetBoostGems()
    {
        if (gemBoostTimeText == null)
        {
            gemBoostTimeText = gameObject.transform.Find("RightPanel").transform.Find("GemBoostButton").transform.Find("Text").transform.GetComponent<Text>();
            gemBoostImage1 = transform.Find("RightPanel").transform.Find("GemBoostButton").transform.Find("Gem1").transform.GetComponent<Image>();
            gemBoostImage2 = transform.Find("RightPanel").transform.Find("GemBoostButton").transform.Find("Gem2").transform.GetComponent<Image>();
            gemBoostImage3 = transform.Find("RightPanel").transform.Find("GemBoostButton").transform.Find("Gem3").transform.GetComponent<Image>();
        }
        if (gemBoostSecondsLeft > (60 * 60))
        {
            gemBoostImage3.color = new Color(1, 1, 1, 1);
        }
        else
        {
            gemBoostImage3.color = new Color(.5f, .5f, .5f, 1f);
        }
        if (gemBoostSecondsLeft > (60 * 30))
        {
            gemBoostImage2.color = new Color(1, 1, 1, 1);
        }
        else
        {
            gemBoostImage2.color = new Color(.5f, .5f, .5f, 1f);
        }
        if (gemBoostSecondsLeft > 0)
        {
            gemBoostImage1.color = new Color(1, 1, 1, 1);
        }
        else
        {
            gemBoostImage1.color = new Color(.5f, .5f, .5f, 1f);
        }
        SetGemBoostTime();
    }
    private void SetGemBoostTime()
    {
        if (gemBoostTimeText == null)
        {
            gemBoostTimeText = gameObject.transform.Find("RightPanel").transform.Find("GemBoostButton").transform.Find("Text").transform.GetComponent<Text>();
            gemBoostImage1 = transform.Find("RightPanel").transform.Find("GemBoostButton").transform.Find("Gem1").transform.GetComponent<Image>();
            gemBoostImage2 = transform.Find("RightPanel").transform.Find("GemBoostButton").transform.Find("Gem2").transform.GetComponent<Image>();
            gemBoostImage3 = transform.Find("RightPanel").transform.Find("GemBoostButton").transform.Find("Gem3").transform.GetComponent<Image>();
        }
        gemBoostTimeText.text = IdleNumber.FormatTime(gemBoostSecondsLeft);
    }

    /// <summary>
    /// Shows the "BattleBoost" ad only when an ad is ready and at most 20 minutes of ad boost
    /// remain.
    /// </summary>
    public void BoostButtonClick()
    {
        if (boostAdReady && boostSecondsLeft <= 1200)
            GameObject.Find("Canvas").transform.GetComponent<AdScript>().ShowAd("BattleBoost", gameObject);
    }

    /// <summary>
    /// Taps beyond the cap are ignored. Rounding to one decimal removes float drift, such as
    /// 0.30000001, so the cap check and the label stay exact.
    /// </summary>
    public void TapIdleObject()
    {
        if (WheelBoost >= maxWheelBoost())
            return;
        WheelBoost = (float)Math.Round(WheelBoost + .1f, 1);
        SetBoost();
        UpdateBoostWheel();
    }

    /// <summary>
    /// Blank at zero, MAX at the cap, otherwise the full factor: a wheel of 0.5 shows "x1.5".
    /// </summary>
    private void UpdateBoostWheel()
    {
        if (wheelBoostText == null)
        {
            wheelBoostText = transform.Find("ImageLevelPanel").transform.Find("BoostWheelText").transform.GetComponent<Text>();
        }
        if (WheelBoost >= maxWheelBoost())
            wheelBoostText.text = "MAX";
        else if (WheelBoost <= 0)
            wheelBoostText.text = string.Empty;
        else
            wheelBoostText.text = "x" + (1 + WheelBoost).ToString("F1");
    }

    public void ClickTopPanel()
    {
        GameObject obj = transform.Find("ImageLevelPanel").gameObject;
        obj.GetComponent<Animator>().SetTrigger("Click");
    }
    public void ClickLeftPanel()
    {
        Debug.Log("ClickeD");
        GameObject obj = transform.Find("LeftPanel").gameObject;
        obj.GetComponent<Animator>().SetTrigger("Click");
    }
    public void ClickRightPanel()
    {
        GameObject obj = transform.Find("RightPanel").gameObject;
        obj.GetComponent<Animator>().SetTrigger("Click");
    }

    /// <summary>
    /// Ignored in data mode. Toggles are accepted only two seconds apart, and the dimmed icon turns
    /// opaque again in Update when the wait ends. Turning auto on while the battle is in state 0,
    /// 1, 2, 10 or 11 hides the current hero's buttons and hands that hero's turn to the AI.
    /// </summary>
    public void AutoButtonClick()
    {
        if (dataMode)
            return;
        if (secondsSicneAuto >= 2)
        {
            GameObject.Find("RightPanel").transform.Find("AutoButton").transform.Find("Image").transform.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.33f);
            
            AUTO_ON = !AUTO_ON;
            GameObject.Find("RightPanel").transform.Find("AutoButton").transform.GetComponent<Animator>().SetTrigger("Rotating");
            if (AUTO_ON)
            {
                
                GameObject.Find("RightPanel").transform.Find("AutoButton").transform.Find("Image").transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("Icons/CircularArrow");
                if (Battle.CurrentState == 2 || Battle.CurrentState == 10 || Battle.CurrentState == 11 || Battle.CurrentState == 1 || Battle.CurrentState == 0)
                {
                    Battle.CurrentState = 5;
                    Battle.CurrentHero.HideButtons();
                    Battle.CurrentHero.AITurn();
                }
            }
            else
            {
                GameObject.Find("RightPanel").transform.Find("AutoButton").transform.Find("Image").transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("Icons/AutoImage");
            }
            secondsSicneAuto = 0f;
        }
        if (!AUTO_ON && dataMode)
            SetDataMode(false);
    }
    /// <summary>
    /// Counts the stage and allows one DW spawn. A stage that is a multiple of sublevelsPerLevel
    /// gets a single boss: a major boss when currentLevel is a multiple of totalLevels, otherwise a
    /// mini boss. Example with 10 of each: 3.10 is a mini boss and 10.10 is a major boss. All other
    /// stages get a random group. The battle is then initialised with every hero object and the
    /// current speed.
    /// </summary>
    private static void SetNewEnemy()
    {
        RunStagesCompleted++;
        newEnemy = true;
        Debug.Log(currentSublevel + " " + Level.sublevelsPerLevel);
        if (currentSublevel % Level.sublevelsPerLevel == 0)
        {
            Battle.enemies = new List<EnemyScript>();
            if (enemyPrefabObject == null)
            {
                enemyPrefabObject = (GameObject)Resources.Load("EnemySprites/EnemyPrefabBasic");
            }
            GameObject enemyObject = GameObject.Instantiate(enemyPrefabObject, new Vector2(), Quaternion.Euler(0, 0, 0));
            if ((currentLevel % Level.totalLevels) != 0)
            {
                EnemyData.SetMiniBoss(enemyObject.transform.GetComponent<EnemyScript>(), Level.level, currentLevel + Level.LevelAddition(), currentSublevel);
            }
            else
            {
                SoundEffectScript.PlayMusic("Song2");
                EnemyData.SetMajorBoss(enemyObject.transform.GetComponent<EnemyScript>(), Level.level, currentLevel + Level.LevelAddition(), currentSublevel);
                // With the boss-pause setting on, a major boss switches auto off through the
                // PrimaryData component on the Canvas.
                if (AUTO_ON && Settings.BossPause)
                {
                    GameObject.Find("Canvas").transform.GetComponent<PrimaryData>().AutoButtonClick();
                }
            }
            Battle.enemies.Add(enemyObject.transform.GetComponent<EnemyScript>());
            enemyObject.transform.SetParent(GameObject.Find("EnemyPanel").transform, false);
        }
        else
        {
            EnemyData.SetRandomEnemyGroup(Level.level, currentLevel + Level.LevelAddition(), currentSublevel);
            DWGold = Battle.enemies.First().gold.toDouble() * 30;
            DWTimeMana = Battle.enemies.First().gold.toDouble() * 30;
            // Autosaves at the first stage of each level above 2 (past any statue-skipped stages).
            if (currentLevel > 2 && currentSublevel == (Level.level == 18 ? 1 : 1 + TempleTimeScript.StageSkipNumber()))
            {
                SaveData s = new SaveData();
                s.Save();
            }
        }
        // Heroes are found by name. Every party member is instantiated from the Characters/Hero1
        // prefab, so each clone's name contains Hero1.
        List<HeroScript> list = new List<HeroScript>();
        GameObject[] obj = UnityEngine.Object.FindObjectsOfType<GameObject>();
        foreach (GameObject enemy in obj)
        {
            if (enemy.name.Contains("Hero1"))
            {
                list.Add(enemy.transform.GetComponent<HeroScript>());
            }
        }
        Battle.init(Battle.enemies, list);
        SetSpeedMultiplier(SpeedMultiplier);
    }

    /// <summary>
    /// Fills the location label and the previous, current and next level badges. An arrow is dimmed
    /// to alpha 0.33 at the first level or at the highest reached level. The arrows are made active
    /// here only after the 8-second cooldown. On the last level of an area, the next-level badge is
    /// hidden.
    /// </summary>
    private static void SetLevelText()
    {
        GameObject.Find("ImageLevelPanel").transform.Find("TextLocationName").transform.GetComponent<Text>().text = Level.LevelName() + ", Lvl " + currentLevel + "." + currentSublevel;
        if (currentLevel > 1)
        {
            GameObject.Find("ImageLastLevel").transform.GetComponent<Image>().color = new Color(255f / 255f, 255f / 255f, 255f / 255f, 255f / 255f);
            GameObject.Find("ImageLastLevel").transform.Find("Text").transform.GetComponent<Text>().text = (currentLevel - 1).ToString();
        }
        else
        {
            GameObject.Find("ImageLastLevel").transform.GetComponent<Image>().color = new Color(0f / 255f, 0f / 255f, 0f / 255f, 0f / 255f);
            GameObject.Find("ImageLastLevel").transform.Find("Text").transform.GetComponent<Text>().text = string.Empty;
        }
        if (currentLevel < Level.currentHighest && GameObject.Find("ImageNextLevel") != null)
        {
            GameObject.Find("ImageNextLevel").transform.GetComponent<Image>().color = new Color(255f / 255f, 255f / 255f, 255f / 255f, 255f / 255f);
        }
        else if (GameObject.Find("ImageNextLevel") != null)
        {
            GameObject.Find("ImageNextLevel").transform.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.33f);
        }
        GameObject.Find("ImageCurrentLevel").transform.Find("Text").transform.GetComponent<Text>().text = currentLevel.ToString();
        if (GameObject.Find("ImageNextLevel") != null)
            GameObject.Find("ImageNextLevel").transform.Find("Text").transform.GetComponent<Text>().text = (currentLevel + 1).ToString();
        if (currentLevel >= Level.currentHighest)
        {
            GameObject.Find("ImageLevelPanel").transform.Find("ButtonRight").transform.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.33f);
        }
        else
        {
            GameObject.Find("ImageLevelPanel").transform.Find("ButtonRight").transform.GetComponent<Image>().color = new Color(255f / 255f, 255f / 255f, 255f / 255f, 255f / 255f);
        }
        if (currentLevel <= 1)
        {
            GameObject.Find("ImageLevelPanel").transform.Find("ButtonLeft").transform.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.33f);
        }
        else
        {
            GameObject.Find("ImageLevelPanel").transform.Find("ButtonLeft").transform.GetComponent<Image>().color = new Color(255f / 255f, 255f / 255f, 255f / 255f, 255f / 255f);
        }
        if (secondsSinceArrow >= 8)
        {
            GameObject.Find("ImageLevelPanel").transform.Find("ButtonLeft").gameObject.SetActive(true);
            GameObject.Find("ImageLevelPanel").transform.Find("ButtonRight").gameObject.SetActive(true);
        }
        if ((currentLevel % Level.totalLevels) == 0)
        {
            if (GameObject.Find("ImageNextLevel") != null)
                GameObject.Find("ImageNextLevel").gameObject.SetActive(false);
        }
    }

    void Awake()
    {
        // Runs before Start, so instance is set before the battle is initialised.
        instance = this;
    }

    /// <summary>
    /// Starts at 1 and adds the tier value of every Tablet of Luster in the inventory. It then
    /// doubles under timeline 10, scales by 0.33 under timeline 14, and finally multiplies by 1.5.
    /// Example: one tablet worth 0.5 gives 1.5 × 1.5 = 2.25.
    /// </summary>
    public static float GoldMultiplier()
    {
        float extra = 1;
        for (int i = 0; i < InventoryScript.inventory.Count; i++)
        {
            if (InventoryScript.inventory[i]._name == "Tablet of Luster")
                extra += (float)InventoryScript.inventory[i].tabletTierValue();
        }
        if (AlternateTimeline.HasTimeline(10))
            extra *= 2;
        if (AlternateTimeline.HasTimeline(14))
            extra *= .33f;
        return 1.5f * extra;
    }

    /// <summary>
    /// Opens the run-end window. A completed area marks every hero as dead and plays their death
    /// animation; a wiped party instead shows the level and stage reached.
    /// </summary>
    public static void ShowRunEnd(bool allDead)
    {
        GameObject RunOverWindow = ((GameObject)Instantiate(Resources.Load("CompleteRunPrefab")));
        RunOverWindow.transform.GetComponent<CompleteRunScript>().SetNextAreaButton(Level.level, allDead);
        if (!allDead)
        {
            RunOverWindow.transform.Find("TextResult").transform.GetComponent<Text>().text = "Area completed!!";
            foreach (HeroScript s in Battle.heroes)
            {
                s.hasDied = true;
                ((GameObject)s.gameObject).transform.GetComponent<Animator>().SetTrigger("Death");
            }
        }
        else
        {
            RunOverWindow.transform.Find("TextResult").transform.GetComponent<Text>().text = "(All Heroes Defeated @ Lv. " + currentLevel + "." + currentSublevel + ")";
        }
        RunOverWindow.transform.SetParent(GameObject.Find("Canvas").transform, false);
    }

    /// <summary>
    /// Adds to the run total and refreshes the left-panel counters at once.
    /// </summary>
    public static void AddBattleGold(IdleNumber amount)
    {
        _currentRunGold.AddNumber(amount);
        SetResourceText();
    }
    public static void AddBattleGems(IdleNumber amount)
    {
        _currentRunGems.AddNumber(amount);
        SetResourceText();
    }

    private float secondsSinceEscape = 0f;
    private bool escaping = false;

    /// <summary>
    /// Needs two taps: the first shows the escape prompt, and a second tap within three seconds,
    /// before Update clears escaping, ends the run. During a mini boss, the escape is refused when
    /// no enemy is alive or any enemy is below 1 HP. Ending the run zeroes every hero's health,
    /// ends their turns and hides their images and bars.
    /// </summary>
    public void ClickEscape()
    {
        if (Level.isMiniBoss())
        {
            if (Battle.livingEnemies().Count() == 0 || Battle.enemies.Where(x => !x.currentHealth.IsGreaterThanOrEqualTo(1)).Count() > 0)
                return;
        }
        if (escaping)
        {
            Battle.escaped = true;
            if (Battle.CurrentState != 8)
                Battle.CurrentState = 7;
            foreach (HeroScript h in Battle.heroes)
            {
                h.heroData.currentHealth = new IdleNumber(0);
                h.EndTurn();
                h.transform.Find("HeroImage").gameObject.SetActive(false);
                h.transform.Find("ManaImage").gameObject.SetActive(false);
                h.transform.Find("HealthImage").gameObject.SetActive(false);
                h.transform.Find("ManaText").gameObject.SetActive(false);
                h.transform.Find("HealthText").gameObject.SetActive(false);

            }
        }
        else
        {
            secondsSinceEscape = 0;
            escaping = true;
            GameObject.Find("ImageLevelPanel").transform.Find("EscapeText").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Seconds since a level arrow was used. A value of 8 or more means the arrows are available,
    /// so it starts at 8.
    /// </summary>
    private static float secondsSinceArrow = 8f;

    /// <summary>
    /// Moves one level back and restarts at the first playable stage. The arrows are hidden for 8
    /// seconds, hero turns are ended and the enemy clones are destroyed. Setting secondsToSetNew to
    /// 0 cancels any pending spawn, and the new group spawns immediately.
    /// </summary>
    public void ClickLevelLeft()
    {
        if (currentLevel > 1)
        {
            leftButton = GameObject.Find("ButtonLeft").gameObject;
            rightButton = GameObject.Find("ButtonRight").gameObject;
            leftButton.SetActive(false);
            rightButton.SetActive(false);
            secondsSinceArrow = 0;
            foreach (HeroScript h in Battle.heroes)
            {
                h.EndTurn();
            }
            currentLevel--;
            currentSublevel = (1 + TempleTimeScript.StageSkipNumber());
            if (Level.level == 18)
                currentSublevel = 1;
            secondsToSetNew = 0;
            GameObject[] obj = UnityEngine.Object.FindObjectsOfType<GameObject>();
            foreach (GameObject enemy in obj)
            {
                if (enemy.name.Contains("EnemyPrefabBasic(Clone)"))
                {
                    Destroy(enemy);
                }
            }
            SetNewEnemy();
            SetLevelText();
        }
    }

    /// <summary>
    /// Same as ClickLevelLeft, one level forward. It is only allowed below Level.currentHighest, so
    /// levels that have not been reached stay locked.
    /// </summary>
    public void ClickLevelRight()
    {
        if (currentLevel < Level.currentHighest)
        {
            leftButton = GameObject.Find("ButtonLeft").gameObject;
            rightButton = GameObject.Find("ButtonRight").gameObject;
            leftButton.SetActive(false);
            rightButton.SetActive(false);
            secondsSinceArrow = 0;
            foreach (HeroScript h in Battle.heroes)
            {
                h.EndTurn();
            }
            currentLevel++;
            currentSublevel = (1 + TempleTimeScript.StageSkipNumber());
            if (Level.level == 18)
                currentSublevel = 1;
            secondsToSetNew = 0;
            GameObject[] obj = UnityEngine.Object.FindObjectsOfType<GameObject>();
            foreach (GameObject enemy in obj)
            {
                if (enemy.name.Contains("EnemyPrefabBasic(Clone)"))
                {
                    Destroy(enemy);
                }
            }
            SetNewEnemy();
            SetLevelText();
        }
    }
    /// <summary>
    /// Reset by Start and advanced every frame by Update.
    /// </summary>
    public static float secondsInRun = 0f;

    /// <summary>
    /// On suspend, the pause moment is stored as the scene-load time plus the seconds counted
    /// since. On resume with a fresh clock sync, that gap is processed as in-battle away time, so
    /// rewards go to the current run. The counter is then reset to match the new
    /// dateTimeAtSceneLoad. If the sync fails, the time sync prompt is shown.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            //App has been suspended!
            if (IdleTime.TimeSet())
            {
                Debug.Log(dateTimeAtSceneLoad);
                TownScript.pauseTime = dateTimeAtSceneLoad.AddSeconds(secondsSinceStarted);
                Debug.Log("SUSPENDED");
            }
        }
        else
        {
            // App has resumed from suspension!
            if (IdleTime.TimeSet())
            {
                if (IdleTime.SetTime())
                {
                    dateTimeAtSceneLoad = IdleTime.GetTime();
                    ProcessAwayTime(true, TownScript.pauseTime, this.gameObject);
                    secondsSinceStarted = 0;
                    Debug.Log("ACTIVATED");
                }
                else
                {
                    TextScript.ShowTimeSyncPrefab(TownScript.pauseTime, true, true, this.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// TownScript.objectClicked stops a second window from opening while one is showing.
    /// </summary>
    public void ClickSettings()
    {
        if (TownScript.objectClicked)
            return;
        SoundEffectScript.PlayOpen();
        if (!TownScript.objectClicked)
        {
            TownScript.objectClicked = true;
        }
        GameObject SettingsPrefab;
        SettingsPrefab = ((GameObject)Instantiate(Resources.Load("SettingsPrefab")));
        SettingsPrefab.transform.SetParent(GameObject.Find("Canvas").transform, false);
        SettingsPrefab.transform.GetComponent<Settings>().SetForBattle();
    }

    /// <summary>
    /// Every filled slot uses the same Hero1 prefab, initialised with that slot's data and parented
    /// to the matching HeroPanel.
    /// </summary>
    public static void InitHeros()
    {
        if (hero1 != null)
        {
            GameObject hero1_object = ((GameObject)Instantiate(Resources.Load("Characters/Hero1")));
            hero1_object.transform.GetComponent<HeroScript>().init(hero1);
            hero1_object.transform.SetParent(GameObject.Find("Canvas").transform.Find("HeroPanel1").transform, false);
        }
        if (hero2 != null)
        {
            GameObject hero2_object = ((GameObject)Instantiate(Resources.Load("Characters/Hero1")));
            HeroScript hs = hero2_object.transform.GetComponent<HeroScript>();
            hs.init(hero2);
            hero2_object.transform.SetParent(GameObject.Find("Canvas").transform.Find("HeroPanel2").transform, false);
        }
        if (hero3 != null)
        {
            GameObject hero3_object = ((GameObject)Instantiate(Resources.Load("Characters/Hero1")));
            hero3_object.transform.GetComponent<HeroScript>().init(hero3);
            hero3_object.transform.SetParent(GameObject.Find("Canvas").transform.Find("HeroPanel3").transform, false);
        }
        if (hero4 != null)
        {
            GameObject hero4_object = ((GameObject)Instantiate(Resources.Load("Characters/Hero1")));
            hero4_object.transform.GetComponent<HeroScript>().init(hero4);
            hero4_object.transform.SetParent(GameObject.Find("Canvas").transform.Find("HeroPanel4").transform, false);
        }
    }

    //Init battle
    void Start()
    {
        // Start sets up the scene in this order: UI caches and reset flags, hero objects, run
        // totals, level and area, boosts, weapon skills, the first enemy group and finally
        // resumed-battle time processing. Other per-run static state is reset as well.
        dataMode = false;
        if (totalBoostText == null)
            totalBoostText = gameObject.transform.Find("ImageLevelPanel").transform.Find("TextTotalBoost").transform.GetComponent<Text>();
        if (resourceBoostText == null)
            resourceBoostText = gameObject.transform.Find("ImageLevelPanel").transform.Find("TextResourceBoost").transform.GetComponent<Text>();
        UpdateBoostWheel();
        legSet = false;
        commonSet = false;
        rareSet = false;
        goldSet = false;
        tmSet = false;
        seasonalSet = false;
        inBattle = true;
        Battle.escaped = false;
        TownScript.justUnlockedDragon = false;
        Battle.fightIsOver = false;
        secondsSinceArrow = 8;
        newHighLevelShown = false;
        Stats.totalRuns++;
        Settings.SetVolume();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        secondsInRun = 0;
        TownScript.BossNumBeaten = -1;
        // Ascension tokens reset even for a resumed battle. The other run totals reset only for a
        // fresh run.
        _currentRunAscensionTokens = new IdleNumber(0);
        InitHeros();
        if (!loadedInBattle)
        {
            _currentRunGems = new IdleNumber(0);
            _currentRunGold = new IdleNumber(0);
            _currentRunSeasonal = new IdleNumber(0);
            _currentRunTimeMana = new IdleNumber(0);
            currentRunCommon = new List<Item>();
            currentRunRare = new List<Item>();
            CurrentRunLegendary = new List<Item>();
            if (hero1 != null)
                hero1.currentRunXP = new IdleNumber(0);
            if (hero2 != null)
                hero2.currentRunXP = new IdleNumber(0);
            if (hero3 != null)
                hero3.currentRunXP = new IdleNumber(0);
            if (hero4 != null)
                hero4.currentRunXP = new IdleNumber(0);
        }
        else//in case the player was dead, correct heros
        {
            // For a resumed battle, heroes saved with less than 1 HP are matched to their objects,
            // marked dead and shown in the death pose without buttons.
            List<HeroScript> list = new List<HeroScript>();
            GameObject[] obj = UnityEngine.Object.FindObjectsOfType<GameObject>();
            foreach (GameObject enemy in obj)
            {
                if (enemy.name.Contains("Hero1"))
                {
                    list.Add(enemy.transform.GetComponent<HeroScript>());
                }
            }
            if (hero1 != null && hero1.currentHealth.toDouble() < 1)
            {
                HeroScript hs = list.Where(x => x.heroData == hero1).First();
                hs.hasDied = true;
                hs.gameObject.transform.GetComponent<Animator>().SetTrigger("Death");
                hs.HideButtons();
            }
            if (hero2 != null && hero2.currentHealth.toDouble() < 1)
            {
                HeroScript hs = list.Where(x => x.heroData == hero2).First();
                hs.hasDied = true;
                hs.gameObject.transform.GetComponent<Animator>().SetTrigger("Death");
                hs.HideButtons();
            }
            if (hero3 != null && hero3.currentHealth.toDouble() < 1)
            {
                HeroScript hs = list.Where(x => x.heroData == hero3).First();
                hs.hasDied = true;
                hs.gameObject.transform.GetComponent<Animator>().SetTrigger("Death");
                hs.HideButtons();
            }
            if (hero4 != null && hero4.currentHealth.toDouble() < 1)
            {
                HeroScript hs = list.Where(x => x.heroData == hero4).First();
                hs.hasDied = true;
                hs.gameObject.transform.GetComponent<Animator>().SetTrigger("Death");
                hs.HideButtons();
            }
        }
        // The level comes from the map selection, and the first stage includes any statue stage
        // skip, except in area 18.
        currentLevel = MapScript.targetLevel;
        currentSublevel = (1 + TempleTimeScript.StageSkipNumber());
        if (Level.level == 18)
            currentSublevel = 1;

        // Only a fresh Endless run records its start time. A resumed one keeps the earlier value.
        if (Level.level == 17 && !loadedInBattle)
            EndlessDungeonScript.TimeLastAttemptStarted = dateTimeAtSceneLoad;

        SetResourceText();
        if (Settings.PermBoostPurchased && Settings.PermBoostOn)
            gameObject.transform.Find("RightPanel").transform.Find("SettingsButton").transform.Find("TextPermBoost").transform.GetComponent<Text>().text = "BOOST ON!";
        else
            gameObject.transform.Find("RightPanel").transform.Find("SettingsButton").transform.Find("TextPermBoost").transform.GetComponent<Text>().text = string.Empty;

        // A resumed battle keeps its saved area. Otherwise the map target name selects the area
        // number, and an unknown name leaves the area unchanged.
        if (loadedInBattle)
            GameObject.Find("ImageBackground").transform.GetComponent<Level>().SetLevel(Level.level);
        else
        {
            switch (MapScript.target)
            {
                case "Forest":
                    GameObject.Find("ImageBackground").transform.GetComponent<Level>().SetLevel(1);
                    break;
                case "ForestSubboss":
                    GameObject.Find("ImageBackground").transform.GetComponent<Level>().SetLevel(2);
                    break;
                case "ForestSubboss2":
                    GameObject.Find("ImageBackground").transform.GetComponent<Level>().SetLevel(3);
                    break;
                case "Graveyard":
                    GameObject.Find("ImageBackground").transform.GetComponent<Level>().SetLevel(4);
                    break;
                case "GraveyardSubboss":
                    GameObject.Find("ImageBackground").transform.GetComponent<Level>().SetLevel(5);
                    break;
                case "GraveyardSubboss2":
                    GameObject.Find("ImageBackground").transform.GetComponent<Level>().SetLevel(6);
                    break;
                case "Factory":
                    GameObject.Find("ImageBackground").transform.GetComponent<Level>().SetLevel(7);
                    break;
                case "FactorySubboss":
                    GameObject.Find("ImageBackground").transform.GetComponent<Level>().SetLevel(8);
                    break;
                case "FactorySubboss2":
                    GameObject.Find("ImageBackground").transform.GetComponent<Level>().SetLevel(9);
                    break;
                case "Mushroom":
                    GameObject.Find("ImageBackground").transform.GetComponent<Level>().SetLevel(10);
                    break;
                case "MushroomSubboss":
                    GameObject.Find("ImageBackground").transform.GetComponent<Level>().SetLevel(11);
                    break;
                case "MushroomSubboss2":
                    GameObject.Find("ImageBackground").transform.GetComponent<Level>().SetLevel(12);
                    break;
                case "Volcano":
                    GameObject.Find("ImageBackground").transform.GetComponent<Level>().SetLevel(13);
                    break;
                case "VolcanoSubboss":
                    GameObject.Find("ImageBackground").transform.GetComponent<Level>().SetLevel(14);
                    break;
                case "VolcanoSubboss2":
                    GameObject.Find("ImageBackground").transform.GetComponent<Level>().SetLevel(15);
                    break;
                case "Dragon":
                    GameObject.Find("ImageBackground").transform.GetComponent<Level>().SetLevel(16);
                    break;
                case "Endless":
                    GameObject.Find("ImageBackground").transform.GetComponent<Level>().SetLevel(17);
                    break;
                case "Lake":
                    GameObject.Find("ImageBackground").transform.GetComponent<Level>().SetLevel(18);
                    break;
            }
        }
        // Restores the gem, mega and ad boost displays for timers that carried over from before
        // the scene.
        if (gemBoostSecondsLeft > 0)
        {
            SetGemBoostTime();
            SetBoostGems();
        }
        if (megaBoostSecondsLeft > 0)
        {
            if (megaBoostText == null)
                megaBoostText = transform.Find("TextMegaBoost").transform.GetComponent<Text>();
            megaBoostText.gameObject.SetActive(true);
        }
        if (boostSecondsLeft > 0)
        {
            if (boostTimeText == null)
                boostTimeText = gameObject.transform.Find("RightPanel").transform.Find("BoostButton").transform.Find("Text (1)").transform.GetComponent<Text>();
            if (boostSecondsLeft > 1200)
            {
                transform.Find("RightPanel").transform.Find("BoostButton").transform.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0f);
            }
            transform.Find("RightPanel").transform.Find("BoostButton").transform.Find("Text").transform.GetComponent<Text>().text = "Boosted!";
            SpeedMultiplier = (BaseBoost() * 1.5f);
        }
        else
        {
            SpeedMultiplier = BaseBoost();
        }
        // SetBoost recomputes the multiplier from scratch, replacing the value assigned just
        // above.
        SetBoost();
        // A weapon whose attached skill gem is an active skill gets its own SkillScript marked as
        // a weapon skill. Every other hero's weapon skill is cleared.
        foreach(HeroData h in HeroList())
        {
            if (h.weapon != null && h.weapon.AttachedSkillGem != String.Empty && SkillScript.isActiveSkill(h.weapon.AttachedSkillGem))
            {
                h.WeaponSkill = new SkillScript(h, h.weapon.AttachedSkillGem);
                h.WeaponSkill.WeaponSkill = true;
            }
            else
                h.WeaponSkill = null;
        }
        SetNewEnemy();
        SetLevelText();
        Stats.CheckClassesUsed();
        GraphicFunctions.FadeIn();
        // Auto always starts off. It is switched on only when the setting is enabled and the
        // tutorial has been seen, and the debounce field's starting value of 2 lets that call
        // through.
        AUTO_ON = false;
        if (Settings.AutoBattle && battleTutorialShown)
            AutoButtonClick();
        // Timeline 3 tints the overlay, but timelines 1000, 1001 and 5 override it in that order
        // of priority. Timeline 5 also gives every living hero status effect 2.
        if (AlternateTimeline.HasTimeline(3))
        {
            transform.Find("TimelineOverlay").transform.GetComponent<Image>().color = new Color(20f / 100, 20f / 100, 45f / 100, 40f / 100);
        }
        if (AlternateTimeline.HasTimeline(1000))
        {
            transform.Find("TimelineOverlay").transform.GetComponent<Image>().color = new Color(25f / 100, 25f / 100, 80f / 100, 50f / 100);
        }
        else if (AlternateTimeline.HasTimeline(1001))
        {
            transform.Find("TimelineOverlay").transform.GetComponent<Image>().color = new Color(80f / 100, 80f / 100, 100f / 100, 50f / 100);
        }
        else if (AlternateTimeline.HasTimeline(5))
        {
            transform.Find("TimelineOverlay").transform.GetComponent<Image>().color = new Color(25f / 100, 75f / 100, 25f / 100, 40f / 100);
            foreach (HeroScript h in Battle.livingHeroes())
            {
                h.AddStatusEffect(new StatusEffect(2));
            }
        }
        if (Level.level == 7) //factory
            SoundEffectScript.PlayMusic("Factory");
        CalculateAllPartyStats();
        // A resumed battle pays out the time since the save was loaded, provided the load time was
        // synced; without a clock sync, the sync prompt is shown.
        if (loadedInBattle)
        {
            IdleTime.SetTime();
            if (IdleTime.TimeSet())
            {
                if (TownScript.LoadTimeSynced)
                    ProcessAwayTime(true, TownScript.LoadTime, this.gameObject);
            }
            else
            {
                TextScript.ShowTimeSyncPrefab(TownScript.LoadTime, true, false, this.gameObject);
            }
        }
        // Cleared so the next battle scene starts as a fresh run.
        loadedInBattle = false;
        if (IdleTime.IsChristmas())
            TextScript.ShowTempLabel("Christmas Bonus Active!", 1.5f);

        if (!battleTutorialShown)
        {
            transform.Find("TutorialObject").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Each TapTutorial call advances this counter. Pages 1 to 5 replace the text, and the sixth
    /// tap hides the tutorial and marks it as seen.
    /// </summary>
    private int tutorialIndex = 0;

    public void TapTutorial()
    {
        tutorialIndex++;
        if (tutorialIndex == 1)
            transform.Find("TutorialObject").transform.Find("Text").transform.GetComponent<Text>().text = "TUTORIAL" +
                "\n\nYour acquired loot will be displayed on the left." +
                "  At the end of the run, your Heroes will gain experience points, and you will have earned gold, treasure, and other resources.";
        else if (tutorialIndex == 2)
            transform.Find("TutorialObject").transform.Find("Text").transform.GetComponent<Text>().text =
                "TUTORIAL\n\nTap the AUTO button (right panel) to switch from Manual play to Auto-Battle." +
                "\n\nWhile on Auto, your Heroes will use their designated A.I. to peform actions on their own.  Tap the Boost Wheel (top panel, right side) to temporarily increase your Auto-Battle speed.";
        else if (tutorialIndex == 3)
            transform.Find("TutorialObject").transform.Find("Text").transform.GetComponent<Text>().text = "TUTORIAL" +
                "\n\nYou can tap the extended tabs of any of the display panels in order to hide them, and better view the action!";
        else if (tutorialIndex == 4)
            transform.Find("TutorialObject").transform.Find("Text").transform.GetComponent<Text>().text = "TUTORIAL" +
                "\n\nYour party WILL perish - but do not fret!  They will maintain their experience and gear, and will be stronger for each successive run." +
                "\n\nYou may tap the Escape button (top panel, left side) twice in order to end a run prematurely.";
        else if (tutorialIndex == 5)
            transform.Find("TutorialObject").transform.Find("Text").transform.GetComponent<Text>().text = "TUTORIAL" +
                "\n\nThat's all for now!\n\nGood luck, Wizard of Time!";
        else
        {
            transform.Find("TutorialObject").gameObject.SetActive(false);
            battleTutorialShown = true;
        }
    }
    // Update is called once per frame
    void Update()
    {
        // Every tenth Endless level animates sparkles on the background.
        secondsSinceStarted += Time.deltaTime;
        if (Level.level == 17 && (currentLevel % 10 == 0))
        {
            if (backgroundImage == null)
                backgroundImage = transform.Find("ImageBackground").transform;
            SparkleScript.UpdateSparkle(backgroundImage);
        }

        Stats.TotalSecondsPlayed += Time.deltaTime;
        if (escaping)
        {
            secondsSinceEscape += Time.deltaTime;
            if (secondsSinceEscape >= 3)
            {
                GameObject.Find("ImageLevelPanel").transform.Find("EscapeText").gameObject.SetActive(false);
                escaping = false;
            }
        }
        // Recovery timers for all rostered heroes run every frame, even while the battle itself is
        // paused.
        foreach (HeroData h in AllHeroesList())
        {
            h.UpdateRecovery(Time.deltaTime);
        }
        // Boosts, data-mode stats and wheel spin are frozen in battle states 7 and 8. The wheel
        // turns at 150 degrees per second per unit of boost, so 0.5 spins at 75 degrees per
        // second, clockwise because the angle is negative.
        if (Battle.CurrentState != 8 && Battle.CurrentState != 7)
        {
            UpdateBoost(Time.deltaTime);
            if (dataMode)
            {
                UpdateDataMode();
            }
            if (WheelBoost > 0)
            {
                if (wheelTransform == null)
                    wheelTransform = transform.Find("ImageLevelPanel").transform.Find("BoostWheel").transform;
                wheelTransform.Rotate(0, 0, -150 * WheelBoost * Time.deltaTime);
            }
        }
        secondsInRun += Time.deltaTime;
        totalRunTime += Time.deltaTime;
        // The battle, spawns and DW timer start only after the one-second fade-in.
        if (secondsToFadeIn > 0)
        {
            secondsToFadeIn -= Time.deltaTime;
        }
        else
        {
            if (secondsSicneAuto < 2)
            {
                secondsSicneAuto += Time.deltaTime;
                if (secondsSicneAuto >= 2)
                {
                    GameObject.Find("RightPanel").transform.Find("AutoButton").transform.Find("Image").transform.GetComponent<Image>().color = new Color(255f / 255f, 255f / 255f, 255f / 255f, 255f / 255f);
                }
            }
            Battle.Update(Time.deltaTime);
            // The DW timer does not advance in battle states 6 and 8.
            if (Battle.CurrentState != 8 && Battle.CurrentState != 6)
            {
                DWPrefabScript.SecondsSinceDW += Time.deltaTime;
                if (DWPrefabScript.SecondsSinceDW >= secondsToNextDW)
                    AddDWPrefab();
            }
            // This is where the stage delay set by BeatEnemy ends in a new group and refreshed
            // level labels.
            if (secondsToSetNew > 0)
            {
                secondsToSetNew -= Time.deltaTime;
                if (secondsToSetNew <= 0)
                {
                    SetNewEnemy();
                    SetLevelText();
                }
            }
            // The level arrows come back after 8 seconds. In area 18 the timer does not advance,
            // so Update leaves the arrows hidden there.
            if (secondsSinceArrow < 8)
            {
                if (!(Level.level == 18))
                {
                    secondsSinceArrow += Time.deltaTime;
                    if (secondsSinceArrow >= 8)
                    {
                        leftButton.SetActive(true);
                        rightButton.SetActive(true);
                    }
                }
            }
        }
    }
}

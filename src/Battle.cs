using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The turn state machine of a stage. States: 0 picking a target, 2 hero buttons shown, 4 item in
/// use, 5 action in progress, 6 all enemies done, 7 escaped, 8 run over, 10 a targeted item
/// waits for its target.
/// </summary>
public static class Battle
{
    public static List<EnemyScript> enemies;
    public static List<HeroScript> heroes;
    public static HeroScript CurrentHero;
    public static int CurrentState;
    public static SkillScript skillBeingUsed;
    public static Item consumableItem;
    public static bool usingSkill, usingItem, escaped, fightIsOver;

    private static List<MonoBehaviour> order = new List<MonoBehaviour>();
    private static int turnIndex;
    private static bool turnEnding, stageDone;
    private static float secondsToNextTurn;

    /// <summary>
    /// Builds the turn order: an ambushed party lets the enemies act first, a surprised enemy
    /// lets the heroes act first; otherwise everyone goes by initiative. The first turn starts on
    /// the next Update.
    /// </summary>
    public static void init(List<EnemyScript> enemies, List<HeroScript> heroes)
    {
        Battle.enemies = enemies;
        Battle.heroes = heroes;
        bool ambush = PrimaryData.ambushed();
        bool surprise = PrimaryData.surprisedEnemy(ambush);
        if (ambush)
            TextScript.ShowTempLabel("Ambushed!", 1.5f);
        else if (surprise)
            TextScript.ShowTempLabel("Surprise Attack!", 1.5f);
        var rolls = new List<KeyValuePair<MonoBehaviour, double>>();
        foreach (EnemyScript e in enemies)
        {
            e.SetRandomInitiative();
            rolls.Add(new KeyValuePair<MonoBehaviour, double>(e, e.initiative));
        }
        foreach (HeroScript h in heroes)
        {
            double agility = h.heroData.Agility().toDouble();
            rolls.Add(new KeyValuePair<MonoBehaviour, double>(h, agility / 4 + PrimaryData.Rand.NextDouble() * agility));
        }
        order = rolls.OrderBy(r => ambush ? (r.Key is EnemyScript ? 0 : 1) : surprise ? (r.Key is HeroScript ? 0 : 1) : 0)
            .ThenByDescending(r => r.Value).Select(r => r.Key).ToList();
        turnIndex = -1;
        turnEnding = true;
        secondsToNextTurn = 0;
        stageDone = false;
        usingSkill = false;
        usingItem = false;
        CurrentHero = heroes.FirstOrDefault();
        CurrentState = fightIsOver ? 8 : 5;
    }

    public static List<EnemyScript> livingEnemies()
    {
        return enemies.Where(e => e != null && !e.done).ToList();
    }

    public static List<HeroScript> livingHeroes()
    {
        return heroes.Where(h => h != null && !h.hasDied && h.heroData.currentHealth.IsGreaterThanOrEqualTo(1)).ToList();
    }

    /// <summary>
    /// Ends the current turn after the given seconds. The wait is counted by Update, not here:
    /// Unity stops a destroyed object's coroutines, and the enemy that started this may be killed
    /// (by reflected or spike damage) and destroyed before the wait is over. Only the first call
    /// of a turn counts, so a second one (a stunned enemy starts two) changes nothing.
    /// </summary>
    public static IEnumerator NextTurnAfterTime(float seconds)
    {
        if (!turnEnding)
        {
            turnEnding = true;
            secondsToNextTurn = seconds;
        }
        yield break;
    }

    /// <summary>
    /// Ends the run once when the party is down or escaped; beats the stage once when every
    /// enemy is done (the area's major boss completes the area); otherwise starts the next
    /// living participant's turn once the previous action is finished.
    /// </summary>
    public static void Update(float deltaTime)
    {
        if (fightIsOver)
            return;
        if (escaped || CurrentState == 7 || livingHeroes().Count == 0)
        {
            EndRun(true);
            return;
        }
        if (stageDone)
            return;
        if (CurrentState == 6 || livingEnemies().Count == 0)
        {
            stageDone = true;
            CurrentState = 6;
            if (PrimaryData.currentSublevel % Level.sublevelsPerLevel == 0 && PrimaryData.currentLevel % Level.totalLevels == 0)
            {
                AreaBeaten(Level.level);
                EndRun(false);
            }
            else
                PrimaryData.BeatEnemy();
            return;
        }
        if (!turnEnding)
            return;
        secondsToNextTurn -= deltaTime;
        if (secondsToNextTurn <= 0)
            NextTurn();
    }

    private static void NextTurn()
    {
        for (int n = 0; n < order.Count; n++)
        {
            turnIndex = (turnIndex + 1) % order.Count;
            turnEnding = false;
            if (order[turnIndex] is EnemyScript e && e != null && !e.done)
            {
                CurrentState = 5;
                e.TakeTurn();
                return;
            }
            if (order[turnIndex] is HeroScript h && livingHeroes().Contains(h))
            {
                CurrentHero = h;
                if (!h.BeginTurn())
                {
                    CurrentState = 5;
                    h.StartCoroutine(NextTurnAfterTime(1f / PrimaryData.SpeedMultiplier));
                }
                else if (PrimaryData.AUTO_ON)
                {
                    CurrentState = 5;
                    h.AITurn();
                }
                else
                    h.ShowButtons();
                return;
            }
        }
    }

    private static void EndRun(bool allDead)
    {
        fightIsOver = true;
        CurrentState = 8;
        foreach (HeroScript h in heroes)
            h.EndTurn();
        PrimaryData.ShowRunEnd(allDead);
    }

    /// <summary>
    /// Records a completed area: the main areas' boss number for the town's story, the sub-boss
    /// flags, the dragon (which opens the Nest the first time) and the lake.
    /// </summary>
    private static void AreaBeaten(int area)
    {
        if (area <= 13 && area % 3 == 1)
            TownScript.BossNumBeaten = (area + 2) / 3;
        if (area == 13)
            PrimaryData.dimensionBeaten = true;
        switch (area)
        {
            case 2: PrimaryData.forestSubBossBeaten = true; break;
            case 3: PrimaryData.forestSubBossBeaten2 = true; break;
            case 5: PrimaryData.graveyardSubBossBeaten = true; break;
            case 6: PrimaryData.graveyardSubBossBeaten2 = true; break;
            case 8: PrimaryData.factorySubBossBeaten = true; break;
            case 9: PrimaryData.factorySubBossBeaten2 = true; break;
            case 11: PrimaryData.mushroomSubBossBeaten = true; break;
            case 12: PrimaryData.mushroomSubBossBeaten2 = true; break;
            case 14: PrimaryData.volcanoSubBossBeaten = true; break;
            case 15: PrimaryData.volcanoSubBossBeaten2 = true; break;
            case 18: PrimaryData.lakeBossBeaten = true; break;
            case 16:
                if (!NestScript.unlocked)
                    TownScript.justUnlockedDragon = true;
                NestScript.unlocked = true;
                // Counts dimensions with the dragon beaten (RebirthScript keeps the dragon level
                // only while it is beaten in every dimension so far).
                PrimaryData.dragonsBeaten = System.Math.Max(PrimaryData.dragonsBeaten, (int)PrimaryData.timesDimensionWarped + 1);
                break;
        }
    }
}

// Test base: builds the scenes as the example host does, with a fresh save folder and a fresh new game per test.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    static bool scenesHooked;
    protected readonly string saveDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("GAME_DATA", saveDir);
        if (!scenesHooked)
        {
            scenesHooked = true;
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                var canvas = new GameObject("Canvas");
                if (scene.buildIndex == 1) canvas.AddComponent<TownScript>();
                if (scene.buildIndex == 1) canvas.transform.Find("BuildingAnimation").gameObject.AddComponent<BuildingSkipScript>();
                if (scene.buildIndex == 2) canvas.AddComponent<PrimaryData>();
            };
        }
        ResetSession();
        AchievementsScript.Clicked = GemConfirmScript.GemClicked = false;
        TownScript.firstRebirthPoints = TownScript.justRebirthed = TownScript.justDimensionWarped = TownScript.justUnlockedDragon = false;
        TownScript.vetsResting = TownScript.showAchievementExclam = false;
        TownScript.BossNumBeaten = -1;
    }

    // What a new process of the game starts with: no scene, the first load still to come, no window open.
    static void ResetSession()
    {
        EngineHost.Reset();
        TownScript.firstLoad = true;
        TownScript.objectClicked = TownScript.mapClicked = TownScript.invClicked = TownScript.heroClicked = TownScript.clickBlocked = false;
    }

    public void Dispose()
    {
        EngineHost.Reset();
        if (Directory.Exists(saveDir)) Directory.Delete(saveDir, true);
    }

    /// <summary>Loads a scene and runs one frame, as the example host does.</summary>
    protected static void Load(int scene)
    {
        SceneManager.LoadScene(scene);
        EngineHost.Frame(0.1f);
    }

    /// <summary>The first active object carrying T, as the example host presses it.</summary>
    protected static T Find<T>() where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>().First();
    }

    /// <summary>The texts of the active objects whose path ends with the given name.</summary>
    protected static string[] Texts(string pathEnd)
    {
        return EngineHost.AllObjects().Where(g => EngineHost.Path(g).EndsWith(pathEnd))
            .Select(g => g.GetComponent<Text>().text).ToArray();
    }

    /// <summary>A new game in the town with the starting hero hired into slot 1.</summary>
    protected static void TownWithHero()
    {
        Load(1);
        TownScript.GlobalClickBuilding("TavernPrefab");
        Find<TavernScript>().ClickHero(0);
        Find<CloseButtonScript>().ClickClose();
        EngineHost.Run(1.5f);
    }

    /// <summary>TownWithHero, a seeded Rand, the town-side setup, then the map and a battle in the given area (Start has run).</summary>
    protected static PrimaryData BattleWithHero(string area, Action setup = null)
    {
        TownWithHero();
        PrimaryData.Rand = new System.Random(1);
        setup?.Invoke();
        Find<TownScript>().ClickLeaveTown();
        Find<MapScript>().ClickArea(area);
        EngineHost.Frame(0.1f);
        return Find<PrimaryData>();
    }

    /// <summary>A run in the Forest (after the town-side setup) ended by escaping, then the run-end window's return to the town.</summary>
    protected static void RunAndReturn(Action inBattle = null, Action setup = null)
    {
        PrimaryData battle = BattleWithHero("Forest", setup);
        inBattle?.Invoke();
        battle.ClickEscape();
        battle.ClickEscape();
        EngineHost.Run(3);
        Find<CompleteRunScript>().ClickReturn();
        EngineHost.Frame(0.1f);
    }

    /// <summary>A second session of the game on the same save folder: the scene is rebuilt and the save loaded.</summary>
    protected static void Restart()
    {
        ResetSession();
        Load(1);
    }
}

/*
 * Saves and loads the game by reflection over public static fields. The field list is built once
 * from Saved: Capture reads each field into a JSON node and Restore writes nodes back through the
 * same Field lookup. Hero references are stored as list indices, and Restore resolves them after
 * the plain fields. LoadData first restores the defaults captured when the class is first used,
 * then lays the file over them, so fields absent from a save keep their new-game values. Save
 * writes the captured fields plus the time and the battle flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The save: one JSON file (save1.json) in Application.persistentDataPath holding the static game state
/// named in Saved, each under "Class.field", plus the time of the save and whether it was made in battle.
/// </summary>
public class SaveData
{
    // The saved static fields, "Class: field field ...". UI and per-session flags are left out.
    static readonly string[] Saved = {
        "PrimaryData: _gold _gems _timeMana _timeManaWaiting seasonalCurrency _ascensionTokens _ascensionTokensPending " +
            "DimensionOrbs DimensionOrbsAwarded dimensionBeaten battleTutorialShown unlockedHeroClasses unlockedHeroLevels lakesBeaten " +
            "timesRebirthed timesDimensionWarped highestDimension highestForestLevel highestGraveyardLevel highestFactoryLevel " +
            "highestMushroomLevel highestVolcanoLevel highestDragonLevel highestLakeLevel dragonsBeaten " +
            "forestSubBossBeaten forestSubBossBeaten2 graveyardSubBossBeaten graveyardSubBossBeaten2 factorySubBossBeaten " +
            "factorySubBossBeaten2 mushroomSubBossBeaten mushroomSubBossBeaten2 volcanoSubBossBeaten volcanoSubBossBeaten2 lakeBossBeaten " +
            "StatueLevelXP StatueLevelGold StatueLevelDefense StatueLevelStartingGold StatueLevelStrength StatueLevelAgility " +
            "StatueLevelVitality StatueLevelIntelligence StatueLevelSpirit StatueLevelCharm StatueLevelLuck StatueLevelGPM " +
            "StatueLevelConstruction StatueLevelSkip StatueLevelTimelinePicker StatueLevelTreasureFind StatueLevelHeroKeeper " +
            "boostSecondsLeft gemBoostSecondsLeft megaBoostSecondsLeft WheelLevel WheelBoost secondsAtCurrentWheelBoost TimesRespeced " +
            "_currentRunGold _currentRunGems _currentRunTimeMana _currentRunSeasonal currentRunCommon currentRunRare CurrentRunLegendary " +
            "currentLevel RunEnemiesKilled RunXPGained RunStagesCompleted RunGPGained RunTMGained totalRunTime",
        "TavernScript: Heroes secondsToNewHeroes BedQuantityLevel DrinkLevel FoodLevel StoolLevel",
        "ForestScript: Heroes secondsToNewHeroes BedQuantityLevel DrinkLevel FoodLevel StoolLevel unlocked",
        "GraveyardScript: Heroes secondsToNewHeroes BedQuantityLevel DrinkLevel FoodLevel StoolLevel unlocked",
        "FactoryScript: Heroes secondsToNewHeroes BedQuantityLevel DrinkLevel FoodLevel StoolLevel Unlocked",
        "NestScript: Heroes secondsToNewHeroes BedQuantityLevel DrinkLevel FoodLevel StoolLevel unlocked",
        "BuilderScript: WeaponShopLevel ArmorShopLevel PotionShopLevel AccessoryShopLevel BlacksmithLevel JewelerLevel " +
            "TrainingLevel EnchanterLevel StableLevel AlchemistLevel ManasmithLevel",
        "ShopScript: stock secondsToWeaponShopUpdate secondsToArmorShopUpdate secondsToPotionShopUpdate secondsToAccessoryShopUpdate",
        "InventoryScript: inventory maxInventorySize",
        "StorageScript: inventory",
        "StoryScript: TutorialsShown IntroStoryShown RebirthStoryShown Boss1StoryShown Boss2StoryShown Boss3StoryShown " +
            "Boss4StoryShown Boss5StoryShown",
        "Stats: AllTimeForestHighLevel AllTimeForestHighStage AllTimeGraveyardHighLevel AllTimeGraveyardHighStage " +
            "AllTimeCavesHighLevel AllTimeCavesHighStage AllTimeMKHighLevel AllTimeMKHighStage AllTimeVolcanoHighLevel " +
            "AllTimeVolcanoHighStage TotalSecondsPlayed totalRuns TotalKills totalGPEarned totalTimeManaSpent highDamageNumber " +
            "highDamageclass RatingClicked ClassesUsed",
        "Settings: AutoBattle BossPause HideDamage AutoNextArea PermBoostPurchased PermBoostOn GoldBoostPurchased AutoSell " +
            "AutoSellRare AutoSellLegendary AutoSellNumber AutoSellRareNumber AutoSellLegendaryNumber Volume",
        "AlternateTimeline: currentTimelineA currentTimelineB",
        "EndlessDungeonScript: AllTimeHighLevel TimeLastAttemptStarted",
        "MapScript: target",
        "AchievementsScript: achievementCount",
        "WhatsNew: lastVersionShown",
        "Level: level",
    };
    // Heroes that are also in a building's list, saved as their index in PrimaryData.AllHeroesList() (-1 none).
    static readonly string[] HeroRefs = { "PrimaryData.hero1", "PrimaryData.hero2", "PrimaryData.hero3", "PrimaryData.hero4", "TrainingScript.hero1", "TrainingScript.hero2" };

    /// <summary>
    /// IncludeFields makes System.Text.Json write and read public fields of the saved objects, not
    /// only properties. The named floating-point literals let NaN or Infinity be written and read
    /// back instead of throwing.
    /// </summary>
    static readonly JsonSerializerOptions options = new JsonSerializerOptions
    {
        IncludeFields = true,
        WriteIndented = true,
        NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, // keeps the time readable ("+01:00")
    };
    /// <summary>
    /// Each entry is split at ':' and then at spaces, dropping the blank left after the colon. For
    /// example, "StorageScript: inventory" gives "StorageScript" and " inventory", which become
    /// "StorageScript.inventory".
    /// </summary>
    static readonly List<string> fields = Saved.SelectMany(s => s.Split(':')[1].Split(' ', StringSplitOptions.RemoveEmptyEntries)
        .Select(f => s.Split(':')[0] + "." + f)).ToList();
    /// <summary>
    /// Static initializers run in textual order, so options and fields are already set when Capture
    /// runs here. The new-game values are whatever the statics hold when SaveData is first touched.
    /// </summary>
    static readonly JsonObject defaults = Capture(); // a new game's values, taken before anything is loaded
    /// <summary>
    /// LoadData sets this, and FilePath uses it for the read and for every later Save.
    /// </summary>
    static int slot = 1;

    /// <summary>
    /// Takes a "Class.field" name. An unknown class or field makes GetType or GetField return null,
    /// and the next call on it throws.
    /// </summary>
    static FieldInfo Field(string name)
    {
        // p[0] is the class name and p[1] is the field name.
        string[] p = name.Split('.');
        // The bare class name is looked up in the calling assembly. FlattenHierarchy finds statics
        // that are declared on a base class, such as Heroes and secondsToNewHeroes, which
        // TavernScript inherits from HeroBuilding.
        return Type.GetType(p[0]).GetField(p[1], BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
    }

    static string FilePath()
    {
        // For example, slot 1 gives save1.json in the persistent data folder.
        return Path.Combine(Application.persistentDataPath, "save" + slot + ".json");
    }

    /// <summary>
    /// Each value is serialized with the field's declared type, so it matches the type Restore
    /// deserializes into.
    /// </summary>
    static JsonObject Capture()
    {
        JsonObject o = new JsonObject();
        foreach (string name in fields)
            o[name] = JsonSerializer.SerializeToNode(Field(name).GetValue(null), Field(name).FieldType, options);
        // A hero missing from AllHeroesList also gets IndexOf's -1, which is the same as null.
        foreach (string name in HeroRefs)
        {
            HeroData h = (HeroData)Field(name).GetValue(null);
            o[name] = h == null ? -1 : PrimaryData.AllHeroesList().IndexOf(h);
        }
        return o;
    }

    /// <summary>
    /// Only keys present in o are written, and any other field keeps its current value. A JSON null
    /// sets the field to null.
    /// </summary>
    static void Restore(JsonObject o)
    {
        foreach (string name in fields)
            if (o.TryGetPropertyValue(name, out JsonNode n))
                Field(name).SetValue(null, n == null ? null : n.Deserialize(Field(name).FieldType, options));
        // These indices are resolved after the loop above, so they point into the hero lists that
        // were just read back.
        foreach (string name in HeroRefs)
        {
            // A missing or null entry counts as -1, which clears the field.
            int i = o[name] == null ? -1 : (int)o[name];
            Field(name).SetValue(null, i >= 0 ? PrimaryData.AllHeroesList()[i] : null);
        }
    }

    public void Save()
    {
        JsonObject o = Capture();
        // The time is read back by the DateTime cast in LoadData.
        o["time"] = JsonSerializer.SerializeToNode(IdleTime.GetTime());
        o["inBattle"] = PrimaryData.inBattle;
        // Replaces the whole file for the current slot.
        File.WriteAllText(FilePath(), o.ToJsonString(options));
    }

    /// <summary>
    /// Loads the save of this slot; without one, a new game starts. A save made in battle goes back into that battle.
    /// </summary>
    public void LoadData(string unused, int slot)
    {
        // Must be set before FilePath is called below.
        SaveData.slot = slot;
        JsonObject o = File.Exists(FilePath()) ? JsonNode.Parse(File.ReadAllText(FilePath())).AsObject() : null;
        // Resetting to the defaults first keeps values from a previously loaded slot from leaking
        // into a save that lacks them.
        Restore(defaults);
        if (o != null)
            Restore(o);
        // The timelines are rebuilt from their saved numbers, and a negative number means none.
        AlternateTimeline.timelineA = AlternateTimeline.currentTimelineA >= 0 ? new AlternateTimeline(AlternateTimeline.currentTimelineA) : null;
        AlternateTimeline.timelineB = AlternateTimeline.currentTimelineB >= 0 ? new AlternateTimeline(AlternateTimeline.currentTimelineB) : null;
        // inBattle is only read when a file exists, so a new game never starts in battle.
        TownScript.LoadTimeSynced = o != null;
        PrimaryData.loadedInBattle = o != null && (bool)o["inBattle"];
        if (o == null)
        {
            // A new game gets the sample heroes and returns before the stats and time steps.
            PrimaryData.InitSampleHeroes();
            return;
        }
        PrimaryData.CalculateAllHeroStats();
        // This cast requires the "time" key that Save always writes.
        TownScript.LoadTime = (DateTime)o["time"];
        if (PrimaryData.loadedInBattle)
        {
            // The battle autosaves at the first stage of a level; it resumes there.
            MapScript.targetLevel = PrimaryData.currentLevel;
            // targetLevel is set before the scene loads, so the battle scene can pick it up.
            SceneManager.LoadScene(2);
        }
    }
}

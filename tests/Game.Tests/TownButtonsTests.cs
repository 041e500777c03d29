/*
 * Clicks the town's buildings and buttons through TownScript and checks which windows open, which
 * clicks are refused, and the effects on TownScript.objectClicked, the tutorial, zoom and the
 * building animation. Count finds windows by their clone names among all engine objects. Close
 * shuts the newest window and runs 1.5 s so it is destroyed before the next click. The order
 * matters, because a building clicked while another window is open opens nothing.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TownButtonsTests : GameTest
{
    /// <summary>
    /// Calls Find on every use instead of caching the script.
    /// </summary>
    static TownScript Town => Find<TownScript>();
    /// <summary>
    /// Counts live objects by exact name, so windows are matched by their "(Clone)" suffix.
    /// </summary>
    static int Count(string name) => EngineHost.AllObjects().Count(g => g.name == name);
    static Transform Canvas(string child) => GameObject.Find("Canvas").transform.Find(child);

    // Closes the newest window.
    static void Close()
    {
        Object.FindObjectsOfType<CloseButtonScript>().Last().ClickClose();
        // 1.5 s is longer than the 1.1 s other tests show a closing window needs before it is
        // destroyed.
        EngineHost.Run(1.5f);
    }

    [Fact]
    public void TavernEndsTheTutorialHighlightThenOneWindowAtATime()
    {
        Load(1);
        // Opening the tavern in a new game hides the tutorial highlight on its button.
        Town.ClickBuilding("TavernPrefab");
        Assert.False(Canvas("ScrollRect/Background/TavernButton/Highlight").gameObject.activeSelf);
        // While the tavern is open, the weapon shop click opens nothing.
        Town.ClickBuilding("WeaponShop");
        Assert.Equal(0, Count("ShopPrefab(Clone)"));
        Close();
        Town.ClickBuilding("WeaponShop");
        Assert.Equal("Weapon Shop", Texts("ShopPrefab(Clone)/TextName").Single());
    }

    [Fact]
    public void ShutBuildingsRefuseWithTheirLabelsAndSetNoFlag()
    {
        TownWithHero();
        // Each refusal must leave objectClicked false; the label is checked only when one is
        // given.
        void Refused(string building, string label)
        {
            Town.ClickBuilding(building);
            Assert.False(TownScript.objectClicked, building);
            if (label != null) Assert.Contains(label, Texts("TempLabel(Clone)"));
        }
        // In the starting state these four buildings are refused without any message.
        Refused("ForestPrefab", null);
        Refused("GraveyardPrefab", null);
        Refused("RebirthPrefab", null);
        Refused("BlacksmithPrefab", null);
        // Under timeline 7 the factory refuses with its own message.
        AlternateTimeline.timelineA = new AlternateTimeline(7);
        Refused("FactoryPrefab", "Your Heroes of Destiny have been determined.  You have no need for such buildings.");
        GraveyardScript.unlocked = true;
        // Under timeline 2, the tavern, the graveyard (now unlocked), the factory and the nest
        // each refuse with an abandoned-realm message.
        AlternateTimeline.timelineA = new AlternateTimeline(2);
        Refused("TavernPrefab", "Humans have abandoned this realm.");
        Refused("GraveyardPrefab", "Undead have abandoned this realm.");
        Refused("FactoryPrefab", "Machines have abandoned this realm.");
        Refused("NestPrefab", "Dragons have abandoned this realm.");
        AlternateTimeline.timelineA = new AlternateTimeline(13);
        Refused("TrainingGroundsPrefab", "The Training Grounds are currently closed.");
    }

    [Fact]
    public void OpenedBuildingsGetTheirPrefab()
    {
        TownWithHero();
        // Unlocking the forest, reserving 1 time mana, building the blacksmith and setting
        // timeline 1001 let each of these buildings open its prefab.
        ForestScript.unlocked = true;
        PrimaryData._timeManaWaiting = new IdleNumber(1);
        BuilderScript.BlacksmithLevel = 1;
        AlternateTimeline.timelineA = new AlternateTimeline(1001);
        foreach (string b in new[] { "ForestPrefab", "RebirthPrefab", "BlacksmithPrefab", "WinterShop" })
        {
            // Under timeline 1001 the SeasonalShop building opens the WinterShop prefab.
            Town.ClickBuilding(b == "WinterShop" ? "SeasonalShop" : b);
            Assert.Equal(1, Count(b + "(Clone)"));
            Close();
        }
        Town.ClickBuilding("AccessoryShop");
        Assert.Equal("Accessory Shop", Texts("ShopPrefab(Clone)/TextName").Single());
        Close();
        // The Weapon Shop stocks weapons, the Armor Shop armour and helmets.
        PrimaryData.Rand = new FixedRandom(0.5);
        BuilderScript.WeaponShopLevel = BuilderScript.ArmorShopLevel = 1;
        ShopScript.secondsToWeaponShopUpdate = ShopScript.secondsToArmorShopUpdate = 0;
        foreach (string shop in new[] { "WeaponShop", "ArmorShop" })
        {
            Town.ClickBuilding(shop);
            // Distinct().Single() requires every listed item to share one name: Axe in the weapon
            // shop and Cerberus' Collar in the armour shop.
            Assert.Equal(shop == "WeaponShop" ? "Axe" : "Cerberus' Collar", Texts("ListItemPrefab(Clone)/Text").Distinct().Single());
            Close();
        }
    }

    [Fact]
    public void StorageOpensTheStoragePanelToo()
    {
        TownWithHero();
        Town.ClickBuilding("Storage");
        EngineHost.Frame(0.1f);
        // The Storage building opens two windows: Storage(Clone) and the StoragePrefab panel,
        // which lists 0 items.
        Assert.Equal(1, Count("Storage(Clone)"));
        Assert.Equal("Storage: 0", Texts("StoragePrefab(Clone)/TextItems").Single());
    }

    [Fact]
    public void MapOpensAgainAfterCloseAndAfterARun()
    {
        RunAndReturn();
        // After a run, the map opens, is closed and destroyed, and opens again, with exactly one
        // instance each time.
        Town.ClickLeaveTown();
        Assert.Equal(1, Count("MapPrefab(Clone)"));
        Find<MapScript>().ClickClose();
        EngineHost.Run(1.5f);
        Town.ClickLeaveTown();
        Assert.Equal(1, Count("MapPrefab(Clone)"));
    }

    [Fact]
    public void WindowsOpenOnceUntilClosed()
    {
        TownWithHero();
        // A double click still opens only one inventory, which shows 15 slots.
        Town.ClickInventory(false);
        Town.ClickInventory(false);
        EngineHost.Frame(0.1f);
        Assert.Equal("Inventory: 0/15", Texts("InventoryPrefab(Clone)/TextItems").Single());
        Find<InventoryScript>().ClickClose();
        EngineHost.Run(1.5f);
        Town.ClickInventory(false);
        Assert.Equal(1, Count("InventoryPrefab(Clone)"));
        Find<InventoryScript>().ClickClose();
        // The store, the settings and the endless window each open once for two clicks and are
        // closed before the next one.
        foreach (var (open, window) in new (System.Action, string)[] { (Town.ClickIAPStore, "IAPStorePrefab"), (Town.ClickSettings, "SettingsPrefab"), (Town.ClickEndless, "EndlessPrefab") })
        {
            open();
            open();
            Assert.Equal(1, Count(window + "(Clone)"));
            Close();
        }
        // Opening achievements hides the mark that ShowAchievementExclam raised, and a second
        // click adds no window.
        TownScript.ShowAchievementExclam();
        Town.ClickAchievements();
        Town.ClickAchievements();
        Assert.Equal(1, Count("AchievementsPrefab(Clone)"));
        Assert.False(Canvas("AchievementsButton/Exclam").gameObject.activeSelf);
    }

    [Fact]
    public void StatsShowWhatTheRunRecorded()
    {
        // The run auto-battles for 20 s so that kills and damage are recorded.
        RunAndReturn(() => { Find<PrimaryData>().AutoButtonClick(); EngineHost.Run(20); });
        Town.ClickStats();
        string body = Texts("ScrollTextPrefab(Clone)/Body").Single();
        Assert.True(Stats.TotalKills > 0);
        // The stats body is built from the recorded totals: one run, the kill count, one Warrior
        // run and the highest damage formatted by StringVersionC.
        Assert.Contains("Total Runs: 1\n\nTotal Kills: " + Stats.TotalKills, body);
        Assert.Contains("Warrior: 1 runs", body);
        Assert.Contains("~Highest Damage Dealt~\n" + new IdleNumber(Stats.highDamageNumber).StringVersionC(), body);
    }

    [Fact]
    public void ZoomClampsToThreeLevels()
    {
        TownWithHero();
        Image map = Canvas("ScrollRect/Background").GetComponent<Image>();
        // Three zoom-ins reach scale 1.19 with the map at y -1350 and the zoom-in button hidden.
        for (int i = 0; i < 3; i++) Town.ClickZoomIn();
        Assert.Equal(1.19f, map.rectTransform.localScale.x, 3);
        Assert.Equal(-1350f, map.rectTransform.anchoredPosition.y);
        Assert.False(Canvas("ZoomInButton").gameObject.activeSelf);
        // Three zoom-outs from there reach scale 0.45 at y -440, hide zoom-out and show zoom-in
        // again.
        for (int i = 0; i < 3; i++) Town.ClickZoomOut();
        Assert.Equal(0.45f, map.rectTransform.localScale.x, 3);
        Assert.Equal(-440f, map.rectTransform.anchoredPosition.y);
        Assert.False(Canvas("ZoomOutButton").gameObject.activeSelf);
        Assert.True(Canvas("ZoomInButton").gameObject.activeSelf);
    }

    [Fact]
    public void EmptySlotOpensTheTavernAndFilledSlotShowsTheHero()
    {
        TownWithHero();
        // Sample heroes fill the tavern and hero1 is put first, so index 1 holds a sample hero.
        PrimaryData.InitSampleHeroes();
        TavernScript.Heroes.Insert(0, PrimaryData.hero1);
        // Empty slot 2 opens the tavern; picking tavern hero 1 there seats that hero in slot 2.
        Town.ClickHero(2);
        Find<TavernScript>().ClickHero(1);
        HeroData second = TavernScript.Heroes[1];
        Assert.Same(second, PrimaryData.hero2);
        Assert.Equal(second.characterName + " joined your party in slot 2.", Texts("TempLabel(Clone)").Last());
        // Slot 2 is now filled, so it opens the hero's character panel instead of the tavern.
        Town.ClickHero(2);
        Assert.Equal("Hero 2: " + second.characterName, Texts("CharacterPanelPrefab(Clone)/TextName").Single());
    }

    [Fact]
    public void CloseClosesOnceAndFreesTheBuildings()
    {
        Load(1);
        Town.ClickBuilding("TavernPrefab");
        CloseButtonScript tavern = Find<TavernScript>().GetComponent<CloseButtonScript>();
        // ClickClose sets the Close animation trigger and plays the Close sound.
        tavern.ClickClose();
        Assert.Equal("Close", tavern.GetComponent<Animator>().lastTrigger);
        Assert.Equal("Close", GameObject.Find("SoundEffects").GetComponent<AudioSource>().lastPlayed.name);
        // The weapon shop click sets objectClicked, and the second ClickClose on the closing
        // tavern leaves it set.
        Town.ClickBuilding("WeaponShop");
        tavern.ClickClose();
        Assert.True(TownScript.objectClicked);
        // The tavern is destroyed within 1.1 s.
        EngineHost.Run(1.1f);
        Assert.Equal(0, Count("TavernPrefab(Clone)"));
    }

    [Fact]
    public void BuildingSkipSpeedsUpOnlyOnceAShopExists()
    {
        Load(1);
        // The town scene's building animation (scenes are not written).
        BuildingSkipScript skip = Canvas("BuildingAnimation").gameObject.AddComponent<BuildingSkipScript>();
        // With no shop built, the click leaves the animation at speed 1.
        skip.Click();
        Assert.Equal(1f, skip.GetComponent<Animator>().speed);
        // Once the potion shop exists, the click triples the speed and sets the static clicked
        // flag.
        BuilderScript.PotionShopLevel = 1;
        skip.Click();
        Assert.Equal(3f, skip.GetComponent<Animator>().speed);
        Assert.True(BuildingSkipScript.clicked);
        // A new BuildingSkipScript's first frame resets the static multiplier to 1 and clicked to
        // false.
        Canvas("BuildingAnimation2").gameObject.AddComponent<BuildingSkipScript>();
        EngineHost.Frame(0.1f);
        Assert.Equal(1f, BuildingSkipScript.multiplier);
        Assert.False(BuildingSkipScript.clicked);
    }
}

/*
 * Runs the town screen: it opens building, map, inventory, store, settings, hero and achievement
 * panels from clicks, keeps the resource counters and hero portraits current, and counts down the
 * town timers each frame. Start resets per-run counters, loads the save on the first load or saves
 * on later returns, then calls PostStart, which unlocks map parts, drops departing heroes, applies
 * time spent in the run to timers and shows at most one story or notice popup. Static flags such
 * as objectClicked, invClicked, mapClicked, heroClicked and clickBlocked are shared with the
 * panels and stop a second panel from opening while one is up or a tutorial waits for its target.
 * Static Global* methods find the Canvas object and call the TownScript on it.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;
using System.Linq;

public class TownScript : MonoBehaviour
{
    /// <summary>
    /// Snowflake prefab and the panel the flakes go under; both are loaded on the first flake and
    /// reused for later ones.
    /// </summary>
    private GameObject SnowflakeObject;
    private Transform SnowflakeLayer;
    /// <summary>
    /// Counts up toward the next snowflake; after each flake it restarts at a random value below 1,
    /// so flakes come between 0.4 and 1.4 seconds apart.
    /// </summary>
    private float secondsSinceSnowflake = 0f;

    /// <summary>
    /// Zoom step kept between 1 and 3 by the zoom buttons; it is static, so the step is kept when
    /// the town scene loads again.
    /// </summary>
    private static int CurrentZoomLevel = 2;

    /// <summary>
    /// Start passes this time to ProcessAwayTime on the first load only when LoadTimeSynced is set;
    /// otherwise it hands it to the time sync prompt.
    /// </summary>
    public static DateTime LoadTime; //local date and times obtained from pause and load.
    public static bool LoadTimeSynced = false;
    private bool inEndless;

    /// <summary>
    /// True until the first Start runs; while true, Start loads the save and OnApplicationPause
    /// does nothing.
    /// </summary>
    public static bool firstLoad = true;

    /// <summary>
    /// Clock time at suspend, worked out as scene load time plus seconds played since; on resume it
    /// is passed to ProcessAwayTime as the start of the away period.
    /// </summary>
    public static DateTime pauseTime;

    /// <summary>
    /// Set when the inventory or storage panel opens; while set, ClickInventory and ClickBuilding
    /// return at once.
    /// </summary>
    public static bool invClicked;

    /// <summary>
    /// Set when the map panel opens; ClickLeaveTown returns while it is set.
    /// </summary>
    public static bool mapClicked;

    /// <summary>
    /// Set when a building, store, settings or endless panel opens; while set, the click handlers
    /// that check it open nothing more.
    /// </summary>
    public static bool objectClicked;

    /// <summary>
    /// When set at PostStart and no higher-priority popup is due, a short label says the veterans
    /// are resting; PostStart then clears it.
    /// </summary>
    public static bool vetsResting;

    /// <summary>
    /// Checked in PostStart, which then calls ShowAchievementExclam to light the marker and clear
    /// this flag.
    /// </summary>
    public static bool showAchievementExclam;

    public float musicVolume = 0.8f; //default

    /// <summary>
    /// Start shows the rating prompt only when this is false, the rating was never clicked and more
    /// than 3600 seconds have been played.
    /// </summary>
    public static bool ratingShownThisSession = false;

    /// <summary>
    /// Scale applied to the map background; SetZoom sets it from the zoom step and the two limits
    /// below.
    /// </summary>
    private float currentZoomScale = 1f;
    float maxScale = 2.3f;
    float minScale = .45f;

    /// <summary>
    /// Seconds since this scene started or since the last resume; OnApplicationPause adds it to the
    /// scene load time to get the pause time.
    /// </summary>
    private float secondsSinceStarted;

    /// <summary>
    /// Set when a hero panel opens; ClickHero returns while it is set.
    /// </summary>
    public static bool heroClicked;

    /// <summary>
    /// Which boss was just beaten; PostStart shows its story once and then resets it to -1.
    /// </summary>
    public static int BossNumBeaten = -1;

    /// <summary>
    /// While a tutorial waits on one target, only clicks on clickBlockBuilding get through, and
    /// that click clears the block.
    /// </summary>
    public static bool clickBlocked;
    public static string clickBlockBuilding = string.Empty;




    Vector2 touchToWorldA;
    Vector2 touchToWorldB;


	/// <summary>
	/// Map1Image is the main background and map2Image a child image inside it; Update flips
	/// map2Image on and off on a timer.
	/// </summary>
	Image map1Image;
	Image map2Image;
    /// <summary>
    /// First flip happens after 4 seconds; later flips come every 3 seconds.
    /// </summary>
    float secondsToToggleMapImage = 4f;
    bool map2ImageOn;



    /// <summary>
    /// One-shot flags set before the town loads; PostStart reads them to pick a popup and then
    /// clears justRebirthed, justDimensionWarped and justUnlockedDragon.
    /// </summary>
    public static bool justRebirthed;
    public static bool justDimensionWarped;
    public static bool justUnlockedDragon;
    public static bool wentDownDimension;
    public static bool firstRebirthPoints;

    /// <summary>
    /// Collects the filled hero slots in order 1 to 4, skipping empty ones; with no heroes the list
    /// is empty, not null.
    /// </summary>
    public static List<HeroData> HeroesInParty()
    {
        List<HeroData> heroList = new List<HeroData>();
        if (PrimaryData.hero1 != null)
            heroList.Add(PrimaryData.hero1);
        if (PrimaryData.hero2 != null)
            heroList.Add(PrimaryData.hero2);
        if (PrimaryData.hero3 != null)
            heroList.Add(PrimaryData.hero3);
        if (PrimaryData.hero4 != null)
            heroList.Add(PrimaryData.hero4);
        return heroList;
    }

    /// <summary>
    /// Opens the panel for a clicked map building after a chain of guards; each guard returns
    /// early, and only the last steps set objectClicked and create the prefab.
    /// </summary>
    public void ClickBuilding(string prefabName)
    {
        // Returns before the sound plays, so clicks under an open inventory make no sound.
        if (invClicked)
            return;

        SoundEffectScript.PlayOpen();

        // During a tutorial only the target building opens; clicking it lifts the block and
        // removes the tutorial pointer before the other guards run.
        if (clickBlocked)
        {
            if (prefabName != clickBlockBuilding)
                return;
            else
            {
                clickBlocked = false;
                clickBlockBuilding = string.Empty;
                TextScript.RemoveTutorialTarget();
            }
        }

        string building = prefabName;
        // Timeline 7 closes the five hero-recruiting buildings with a message.
        if (AlternateTimeline.HasTimeline(7))
        {
            if (building == "TavernPrefab" || building == "ForestPrefab" || building == "GraveyardPrefab" || building == "FactoryPrefab" || building == "NestPrefab")
            {
                TextScript.ShowTempLabel("Your Heroes of Destiny have been determined.  You have no need for such buildings.", 2f);
                return;
            }
        }

        // Locked forest and graveyard buttons do nothing, with no message.
        if (building == "ForestPrefab" && !ForestScript.unlocked)
            return;

        if (building == "GraveyardPrefab" && !GraveyardScript.unlocked)
            return;

        // The temple stays shut until the player has rebirthed once, or has at least 1 time mana
        // pending or in hand, or has spent some.
        if (building == "RebirthPrefab" && PrimaryData.timesRebirthed == 0 && PrimaryData._timeManaWaiting.toDouble() < 1d && PrimaryData._timeMana.toDouble() < 1d && Stats.totalTimeManaSpent < 1)
            return;

        if (building == "BlacksmithPrefab" && BuilderScript.BlacksmithLevel < 1)
            return;

        // Timeline 2 shuts the nest, tavern, graveyard and factory, each with its own message; a
        // locked nest shows the same message as timeline 2.
        if (building == "NestPrefab")
        {
            if (!NestScript.unlocked || AlternateTimeline.HasTimeline(2))
            {
                TextScript.ShowTempLabel("Dragons have abandoned this realm.", 1f);
                return;
            }
        }
        if (building == "TavernPrefab" && AlternateTimeline.HasTimeline(2))
        {
            TextScript.ShowTempLabel("Humans have abandoned this realm.", 1f);
            return;
        }
        if (building == "GraveyardPrefab" && AlternateTimeline.HasTimeline(2))
        {
            TextScript.ShowTempLabel("Undead have abandoned this realm.", 1f);
            return;
        }
        if (building == "FactoryPrefab" && AlternateTimeline.HasTimeline(2))
        {
            TextScript.ShowTempLabel("Machines have abandoned this realm.", 1f);
            return;
        }

        if (building == "TrainingGroundsPrefab" && AlternateTimeline.HasTimeline(13))
        {
            TextScript.ShowTempLabel("The Training Grounds are currently closed.", 1.5f);
            return;
        }



        // Checked after the timeline and unlock guards, so their messages still show while a panel
        // is open.
        if (objectClicked)
            return;

        // Storage also opens the storage item panel. It goes through ClickInventory before
        // objectClicked is set (ClickInventory returns at once while it is), and then
        // Resources.Load("Storage") below creates the storage building prefab as well.
        if (building == "Storage")
            ClickInventory(true);
        objectClicked = true;

        // All four shop names load the same ShopPrefab; init below passes 1 to 4 to pick the shop,
        // e.g. ArmorShop gives init(2).
        if (prefabName == "WeaponShop" || prefabName == "ArmorShop" || prefabName == "PotionShop" || prefabName == "AccessoryShop")
            building = "ShopPrefab";

        // Under timeline 1001 the SeasonalShop name loads the WinterShop prefab instead.
        if (AlternateTimeline.HasTimeline(1001))
        {
            if (prefabName == "SeasonalShop")
                building = "WinterShop";
        }

        // The prefab is loaded by the building name and parented to the Canvas with
        // worldPositionStays false, so it keeps its own layout.
        GameObject thePrefab = (GameObject)Instantiate((GameObject)Resources.Load(building));
        thePrefab.transform.SetParent(GameObject.Find("Canvas").transform, false);

        if (prefabName == "WeaponShop")
            thePrefab.transform.GetComponent<ShopScript>().init(1);
        else if (prefabName == "ArmorShop")
            thePrefab.transform.GetComponent<ShopScript>().init(2);
        else if (prefabName == "PotionShop")
            thePrefab.transform.GetComponent<ShopScript>().init(3);
        else if (prefabName == "AccessoryShop")
            thePrefab.transform.GetComponent<ShopScript>().init(4);
    }

    /// <summary>
    /// Opens the world map; during the tutorial only the "Map" target is accepted, and mapClicked
    /// stops a second copy.
    /// </summary>
    public void ClickLeaveTown()
    {
        SoundEffectScript.PlayOpen ();
       
        if (clickBlocked)
        {
            if (clickBlockBuilding != "Map")
                return;
            else
            {
                clickBlocked = false;
                TextScript.RemoveTutorialTarget();
            }
        }

        if (mapClicked)
            return;
        mapClicked = true;

        GameObject thePrefab = (GameObject)Instantiate((GameObject)Resources.Load("MapItems/MapPrefab"));
        thePrefab.transform.SetParent(GameObject.Find("Canvas").transform, false);
    }

    /// <summary>
    /// Opens either the storage panel or the inventory panel; objectClicked, clickBlocked and
    /// invClicked are checked in turn, and the sound plays only once objectClicked is clear.
    /// </summary>
    public void ClickInventory(bool inStorage)
    {
        if (objectClicked)
            return;

        SoundEffectScript.PlayOpen ();

        if (clickBlocked)
            return;

        if (invClicked)
            return;
        // Set before the prefab is made, so a second click in the same frame returns at the check
        // above.
        invClicked = true;

        if (inStorage)
        {
            GameObject thePrefab = (GameObject)Instantiate((GameObject)Resources.Load("StoragePrefab"));
            thePrefab.transform.SetParent(GameObject.Find("Canvas").transform, false);
        }
        else
        {
            GameObject thePrefab = (GameObject)Instantiate((GameObject)Resources.Load("InventoryPrefab"));
            thePrefab.transform.SetParent(GameObject.Find("Canvas").transform, false);
        }
    }

    /// <summary>
    /// Opens the in-app store panel and sets objectClicked so other panels wait until it is
    /// cleared.
    /// </summary>
    public void ClickIAPStore()
    {
        if (objectClicked)
            return;

        SoundEffectScript.PlayOpen();

        if (!objectClicked)
        {
            objectClicked = true;
        }
        GameObject thePrefab = (GameObject)Instantiate((GameObject)Resources.Load("IAPStorePrefab"));
        thePrefab.transform.SetParent(GameObject.Find("Canvas").transform, false);
    }

    /// <summary>
    /// Builds one text block from the lifetime stats and shows it in a scroll window; each optional
    /// line is added only when its stat is above zero.
    /// </summary>
    public void ClickStats()
    {
        // Stages print as level and stage joined by a dot, e.g. level 12 and stage 4 gives "12.4".
        string statsText = "Total Time Played: " + IdleNumber.FormatTime(Stats.TotalSecondsPlayed) + "\n\n" +
            "Highest Forest Stage: " + Stats.AllTimeForestHighLevel + "." + Stats.AllTimeForestHighStage;

        if (Stats.AllTimeGraveyardHighLevel > 0)
            statsText = statsText + "\nHighest Graveyard Stage: " + Stats.AllTimeGraveyardHighLevel + "." + Stats.AllTimeGraveyardHighStage;

        if (Stats.AllTimeCavesHighStage > 0)
            statsText = statsText + "\nHighest Factory Caves Stage: " + Stats.AllTimeCavesHighLevel + "." + Stats.AllTimeCavesHighStage;

        if (Stats.AllTimeMKHighLevel > 0)
            statsText = statsText + "\nHighest Magic Realm Stage: " + Stats.AllTimeMKHighLevel + "." + Stats.AllTimeMKHighStage;

        if (Stats.AllTimeVolcanoHighLevel > 0)
            statsText = statsText + "\nHighest Volcano Stage: " + Stats.AllTimeVolcanoHighLevel + "." + Stats.AllTimeVolcanoHighStage;

		if (EndlessDungeonScript.AllTimeHighLevel > 0)
			statsText = statsText + "\nHighest IDD Level: " + EndlessDungeonScript.AllTimeHighLevel;

        statsText = statsText+ "\n\nTotal Runs: " + new IdleNumber(Stats.totalRuns).StringVersionC();

        if (PrimaryData.timesRebirthed > 0)
        {
            statsText = statsText + "\nTotal Time Warps: " + PrimaryData.timesRebirthed;
            statsText = statsText + "\nTotal Time Mana Spent: " + new IdleNumber(Stats.totalTimeManaSpent).StringVersionC();
        }

        // Dimensions saved is one less than the highest dimension reached, e.g. highestDimension 3
        // shows 2.
        if (PrimaryData.highestDimension > 1)
            statsText = statsText + "\nTotal Dimensions Saved: " + (PrimaryData.highestDimension - 1);


        statsText = statsText + "\n\nTotal Kills: " + new IdleNumber(Stats.TotalKills).StringVersionC();
        statsText = statsText + "\nTotal GP Won: " + new IdleNumber(Stats.totalGPEarned).StringVersionC();

        statsText = statsText + "\n\n~Most Used Classes~\n" + Stats.MostUsedClasses();

        //Highest damage dealt
        if (Stats.highDamageNumber > 0)
        {
            statsText = statsText + "\n\n~Highest Damage Dealt~\n" + new IdleNumber(Stats.highDamageNumber).StringVersionC() + " (" + Stats.highDamageclass + ")";
        }

        TextScript.ShowScrollText("Stats", statsText);

    }

    /// <summary>
    /// Opens the settings panel, guarded by objectClicked like the store.
    /// </summary>
    public void ClickSettings()
    {
        if (objectClicked)
            return;

        SoundEffectScript.PlayOpen();

        if (!objectClicked)
        {
            objectClicked = true;
        }
        GameObject thePrefab = (GameObject)Instantiate((GameObject)Resources.Load("SettingsPrefab"));
        thePrefab.transform.SetParent(GameObject.Find("Canvas").transform, false);
    }

    /// <summary>
    /// Opens the achievements panel once per AchievementsScript.Clicked flag and hides the "new
    /// achievement" marker on its button.
    /// </summary>
    public void ClickAchievements()
    {
        SoundEffectScript.PlayOpen();

        if (clickBlocked)
            return;

        if (AchievementsScript.Clicked)
            return;
        AchievementsScript.Clicked = true;
        GameObject thePrefab = (GameObject)Instantiate((GameObject)Resources.Load("AchievementsPrefab"));
        thePrefab.transform.SetParent(GameObject.Find("Canvas").transform, false);

        transform.Find("AchievementsButton").transform.Find("Exclam").gameObject.SetActive(false);


    }

    private void Zoom(float increment)
    {
        currentZoomScale = currentZoomScale + increment;
        if (currentZoomScale >= maxScale)
            currentZoomScale = maxScale;
        else if (currentZoomScale <= minScale)
            currentZoomScale = minScale;

        gameObject.transform.transform.Find("ScrollRect").transform.Find("Background").transform.GetComponent<Image>().rectTransform.localScale = new Vector2(currentZoomScale, currentZoomScale);

    }

    /// <summary>
    /// Static entry that finds the Canvas, takes its TownScript and runs ClickBuilding, so code
    /// without a reference to the town can open a building.
    /// </summary>
    public static void GlobalClickBuilding(string bname)
    {
        GameObject o = GameObject.Find("Canvas");
        TownScript t = o.transform.GetComponent<TownScript>();
        t.ClickBuilding(bname);
    }

    /// <summary>
    /// Steps the zoom in, stopping at 3, then applies it.
    /// </summary>
    public void ClickZoomIn()
    {
        CurrentZoomLevel++;
        if (CurrentZoomLevel > 3)
            CurrentZoomLevel = 3;

        SetZoom();
    }

    /// <summary>
    /// Steps the zoom out, stopping at 1, then applies it.
    /// </summary>
    public void ClickZoomOut()
    {
        CurrentZoomLevel--;
        if (CurrentZoomLevel < 1)
            CurrentZoomLevel = 1;

        SetZoom();
    }

    /// <summary>
    /// Turns the zoom step into a background scale and position and shows only the zoom buttons
    /// that can still move.
    /// </summary>
    private void SetZoom()
    {
        // The range 0.45 to 2.3 is cut into fifths; step 1 gives 0.45, step 2 gives 0.45 + 0.37 =
        // 0.82 and step 3 gives 1.19.
        currentZoomScale = minScale + (( CurrentZoomLevel - 1) * ((maxScale - minScale) / 5));

        gameObject.transform.transform.Find("ScrollRect").transform.Find("Background").transform.GetComponent<Image>().rectTransform.localScale = new Vector2(currentZoomScale, currentZoomScale);
        // The clamps in the zoom buttons keep the step between 1 and 3, so one of the three
        // branches below replaces this start value.
        Vector2 newloc = new Vector2(0, -1100);

        if (CurrentZoomLevel == 1)
        {
            newloc = new Vector2(0f, -440);
            transform.Find("ZoomInButton").gameObject.SetActive(true);
            transform.Find("ZoomOutButton").gameObject.SetActive(false);
        }
        else if (CurrentZoomLevel == 2)
        {
            newloc = new Vector2(0f, -950);
            transform.Find("ZoomInButton").gameObject.SetActive(true);
            transform.Find("ZoomOutButton").gameObject.SetActive(true);
        }
        else if (CurrentZoomLevel == 3)
        {
            newloc = new Vector2(0f, -1350);
            transform.Find("ZoomInButton").gameObject.SetActive(false);
            transform.Find("ZoomOutButton").gameObject.SetActive(true);
        }

        // The position is set after the scale so the map lines up at the new size.
        gameObject.transform.transform.Find("ScrollRect").transform.Find("Background").transform.GetComponent<Image>().rectTransform.anchoredPosition = newloc;


    }

    /// <summary>
    /// A click on an empty hero slot goes to the tavern through ClickBuilding, so its guards and
    /// tutorial block apply; a filled slot opens that hero's panel.
    /// </summary>
    public void ClickHero(int index)
    {
        if (clickBlocked)
            return;

        if (index == 1 && PrimaryData.hero1 == null)
        {
            ClickBuilding("TavernPrefab");
            return;
        }
        else if (index == 2 && PrimaryData.hero2 == null)
        {
            ClickBuilding("TavernPrefab");
            return;
        }
        else if (index == 3 && PrimaryData.hero3 == null)
        {
            ClickBuilding("TavernPrefab");
            return;
        }
        else if (index == 4 && PrimaryData.hero4 == null)
        {
            ClickBuilding("TavernPrefab");
            return;
        }
        if (heroClicked)
            return;
        // Set only for a filled slot; an empty-slot click never sets it.
        heroClicked = true;

        GameObject thePrefab = (GameObject)Instantiate((GameObject)Resources.Load("Characters/CharacterPanelPrefab"));
        thePrefab.transform.SetParent(GameObject.Find("Canvas").transform, false);
        if (index == 1)
            thePrefab.transform.GetComponent<HeroPanelScript>().SetData(PrimaryData.hero1, 1);
        else if (index == 2)
            thePrefab.transform.GetComponent<HeroPanelScript>().SetData(PrimaryData.hero2, 2);
        else if (index == 3)
            thePrefab.transform.GetComponent<HeroPanelScript>().SetData(PrimaryData.hero3, 3);
        else if (index == 4)
            thePrefab.transform.GetComponent<HeroPanelScript>().SetData(PrimaryData.hero4, 4);
    }

    /// <summary>
    /// Puts every slot back through SetHero, which refreshes stats and portraits, then stops the
    /// pulsing mark on each hero present.
    /// </summary>
    public static void SetHeros()
    {
        SetHero(PrimaryData.hero1, 1);
        SetHero(PrimaryData.hero2, 2);
        SetHero(PrimaryData.hero3, 3);
        SetHero(PrimaryData.hero4, 4);
        if (PrimaryData.hero1 != null)
            PrimaryData.hero1.pulsing = false;
        if (PrimaryData.hero2 != null)
            PrimaryData.hero2.pulsing = false;
        if (PrimaryData.hero3 != null)
            PrimaryData.hero3.pulsing = false;
        if (PrimaryData.hero4 != null)
            PrimaryData.hero4.pulsing = false;
    }

    /// <summary>
    /// Stores a hero in a slot, recalculates all hero stats, and repaints the slot's portrait if
    /// the "Hero" + index object is in the scene.
    /// </summary>
    public static void SetHero(HeroData hero, int index)
    {
        switch (index)
        {
            case 1:
                PrimaryData.hero1 = hero;
                break;
            case 2:
                // Under timeline 12, slots 2 to 4 return here untouched, so neither stats nor
                // portraits change for them.
                if (AlternateTimeline.HasTimeline(12))
                    return;
                PrimaryData.hero2 = hero;
                break;
            case 3:
                if (AlternateTimeline.HasTimeline(12))
                    return;
                PrimaryData.hero3 = hero;
                break;
            case 4:
                if (AlternateTimeline.HasTimeline(12))
                    return;
                PrimaryData.hero4 = hero;
                break;
        }

        PrimaryData.CalculateAllHeroStats();

        GameObject heroObj = GameObject.Find("Hero" + index);
        // With no town UI in the scene only the data and stats change.
        if (heroObj == null)
            return;
        GameObject heroPanel = GameObject.Find("Hero" + index.ToString()).gameObject;
        // An empty slot hides the portrait, shows the add button at 44% opacity and turns the
        // frame black.
        if (hero == null)
        {
            heroPanel.transform.Find("Image").transform.GetComponent<Image>().color = new Color(1, 1, 1, 0);
            heroPanel.transform.Find("Button").transform.GetComponent<Image>().color = new Color(1, 1, 1, 0.44f);
            heroPanel.transform.GetComponent<Image>().color = Color.black;
        }
        else
        {
            // Frame 1 of the hero's sprite sheet is used as the portrait.
            Sprite[] sheet = Resources.LoadAll<Sprite>("Characters/PrimarySheets/" + hero.spriteSheetName);
            heroPanel.transform.Find("Image").transform.GetComponent<Image>().sprite = sheet[1];
            heroPanel.transform.Find("Image").transform.GetComponent<Image>().color = new Color(1, 1, 1, 1);

            heroPanel.transform.Find("Button").transform.GetComponent<Image>().color = new Color(1, 1, 1, 0);
            // The frame takes the element colour at 30% brightness, e.g. red (1, 0, 0) becomes
            // (0.3, 0, 0).
            heroPanel.transform.GetComponent<Image>().color = new Color(hero.element.color().r * .3f, hero.element.color().g * .3f, hero.element.color().b * .3f);
        }
    }

    /// <summary>
    /// Static entry that finds the Canvas TownScript and refreshes its resource counters.
    /// </summary>
    public static void SetResourceTextGlobal()
    {
        GameObject g = GameObject.Find("Canvas");
        TownScript t = g.transform.GetComponent<TownScript>();
        t.SetResourceText();
    }

    /// <summary>
    /// Writes gold, gems, time mana and, when active, seasonal currency, ascension tokens and
    /// dimension orbs into their labels; any amount below 1 is shown as "0".
    /// </summary>
    public void SetResourceText()
    {
        Text goldText = GameObject.Find("Gold").transform.Find("Text").transform.GetComponent<Text>();
        Text gemText = GameObject.Find("Gems").transform.Find("Text").transform.GetComponent<Text>();
        Text mText = GameObject.Find("TimeMana").transform.Find("Text").transform.GetComponent<Text>();

        
        // Timelines 1000 and 1001 show the seasonal currency counter.
        if (AlternateTimeline.HasTimeline(1000) || AlternateTimeline.HasTimeline(1001))
        {
            Text candyText = GameObject.Find("Pumpkins").transform.Find("Text").transform.GetComponent<Text>();
            candyText.text = PrimaryData.seasonalCurrency.StringVersionC();
            if (!PrimaryData.seasonalCurrency.IsGreaterThanOrEqualTo(1))
                candyText.text = "0";
		}

        goldText.text = PrimaryData._gold.StringVersionC();
        gemText.text = PrimaryData._gems.StringVersionC();

        string mtext = PrimaryData._timeMana.StringVersionC();
        string mtextp = PrimaryData._timeManaWaiting.StringVersionC();
        if (!PrimaryData._gold.IsGreaterThanOrEqualTo(1))
        {
            goldText.text = "0";
        }
        if (!PrimaryData._gems.IsGreaterThanOrEqualTo(1))
        {
            gemText.text = "0";
        }
        if (!PrimaryData._timeMana.IsGreaterThanOrEqualTo(1))
        {
            mtext = "0";
        }
        if (!PrimaryData._timeManaWaiting.IsGreaterThanOrEqualTo(1))
        {
            mtextp = "0";
        }

        // Time mana shows as held then pending, e.g. 120 held and 0.4 pending gives "120 (0)".
        mtext = mtext + " (" + mtextp + ")";

        mText.text = mtext;

        //ASCENSION TOKENS
        if (PrimaryData._ascensionTokensPending > 0 || PrimaryData._ascensionTokens > 0)
        {
            GameObject.Find("Canvas").transform.Find("AscensionTokens").gameObject.SetActive(true);
            Text aText = GameObject.Find("Canvas").transform.Find("AscensionTokens").transform.Find("Text").transform.GetComponent<Text>();
            aText.text = PrimaryData._ascensionTokens + " (" + PrimaryData._ascensionTokensPending + ")";
        }
        else
        {
            // GameObject.Find returns only active objects, so the null check covers a row that is
            // already hidden.
            if (GameObject.Find("AscensionTokens") != null)
                GameObject.Find("AscensionTokens").gameObject.SetActive(false);
        }

        //DIMENSION ORBS
        if (PrimaryData.DimensionOrbs > 0 || PrimaryData.highestDimension >= 2)
        {
            GameObject.Find("Canvas").transform.Find("DimensionOrbs").gameObject.SetActive(true);
            Text aText = GameObject.Find("Canvas").transform.Find("DimensionOrbs").transform.Find("Text").transform.GetComponent<Text>();
            aText.text = PrimaryData.DimensionOrbs.ToString();
        }
        else
        {
            if (GameObject.Find("DimensionOrbs") != null)
                GameObject.Find("DimensionOrbs").gameObject.SetActive(false);
        }
    }

    void Awake()
    {
    }

    /// <summary>
    /// Counts down the four shop restock timers by the given seconds; Update passes the frame time
    /// and PostStart passes the time spent in the last run.
    /// </summary>
    private void UpdateShopTimers(float seconds)
    {
        ShopScript.secondsToWeaponShopUpdate -= seconds;
        ShopScript.secondsToArmorShopUpdate -= seconds;
        ShopScript.secondsToPotionShopUpdate -= seconds;
        ShopScript.secondsToAccessoryShopUpdate -= seconds;
    }

    void ProcessCheats()
    {
        if (PrimaryData.CHEAT_RESOURCES)
        {
        }
    }

    /// <summary>
    /// Builds the town state after loading: repairs saved values, opens map areas and buttons,
    /// applies time spent away in battle, and picks at most one popup; Start calls it after loading
    /// or saving.
    /// </summary>
    public void PostStart()
    {
        // Players past the fifth boss story or volcano level 30 who have never dimension warped
        // and have no pending tokens get 3 pending ascension tokens.
        if (StoryScript.Boss5StoryShown || PrimaryData.highestVolcanoLevel > 30)
        {
            if (PrimaryData.timesDimensionWarped < 1 && PrimaryData._ascensionTokensPending <= 0)
                PrimaryData._ascensionTokensPending = 3;
        }

        // Runs after the grant above, so the fifth boss story flag is reset only when no tokens
        // stay pending, e.g. for a player who has already dimension warped.
        if (StoryScript.Boss5StoryShown && PrimaryData._ascensionTokensPending <= 0)
            StoryScript.Boss5StoryShown = false;

        Settings.SetVolume();

        // Missing currencies get defaults; gold starts at 500 and the rest at 0.
        if (PrimaryData.seasonalCurrency == null)
            PrimaryData.seasonalCurrency = new IdleNumber(0);
        if (PrimaryData._gold == null)
            PrimaryData._gold = new IdleNumber(500);
        if (PrimaryData._gems == null)
            PrimaryData._gems = new IdleNumber(0);
        if (PrimaryData._timeMana == null)
            PrimaryData._timeMana = new IdleNumber(0);
        if (PrimaryData._timeManaWaiting == null)
            PrimaryData._timeManaWaiting = new IdleNumber(0);

        // Negative token counts are raised to 0.
        if (PrimaryData._ascensionTokens < 0)
            PrimaryData._ascensionTokens = 0;

        if (PrimaryData._ascensionTokensPending < 0)
            PrimaryData._ascensionTokensPending = 0;

		map1Image = transform.Find("ScrollRect").transform.Find("Background").transform.GetComponent<Image>();
		map2Image = transform.Find("ScrollRect").transform.Find("Background").transform.Find("Background2").transform.GetComponent<Image>();
		// Any built shop switches the background to the second map image and swaps fog layer 3 for
		// fog layer 2.
		if (BuilderScript.WeaponShopLevel > 0 || BuilderScript.ArmorShopLevel > 0 || BuilderScript.PotionShopLevel > 0 || BuilderScript.AccessoryShopLevel > 0)
		{
			map1Image.sprite = Resources.Load<Sprite>("MapItems/Map2");
			transform.Find("ScrollRect").transform.Find("Background").transform.Find("Fog2").gameObject.SetActive(true);
			transform.Find("ScrollRect").transform.Find("Background").transform.Find("Fog3").gameObject.SetActive(false);
		}

        // The first fog lifts at 25 pending time mana, after any rebirth or once a jeweler is
        // built.
        if (PrimaryData._timeManaWaiting != null)
        {
            if (PrimaryData._timeManaWaiting.IsGreaterThanOrEqualTo(25) || PrimaryData.timesRebirthed > 0 || BuilderScript.JewelerLevel > 0)
                transform.Find("ScrollRect").transform.Find("Background").transform.Find("Fog1").gameObject.SetActive(false);
        }

        if (ForestScript.unlocked)
        {
            transform.Find("ScrollRect").transform.Find("Background").transform.Find("Fog4").gameObject.SetActive(false);
        }
        // An unlocked graveyard clears fog layers 2 and 3; a locked one hides its button.
        if (GraveyardScript.unlocked)
        {
            transform.Find("ScrollRect").transform.Find("Background").transform.Find("Fog2").gameObject.SetActive(false);
            transform.Find("ScrollRect").transform.Find("Background").transform.Find("Fog3").gameObject.SetActive(false);
        }
        else
        {
            gameObject.transform.Find("ScrollRect").transform.Find("Background").transform.Find("GraveyardButton").gameObject.SetActive(false);
        }

        if (FactoryScript.Unlocked)
        {
            gameObject.transform.Find("ScrollRect").transform.Find("Background").transform.Find("FactoryButton").gameObject.SetActive(true);
        }
        else
        {
            gameObject.transform.Find("ScrollRect").transform.Find("Background").transform.Find("FactoryButton").gameObject.SetActive(false);
        }

        // Each built building shows its map button; TrainingScript.Init runs only when the
        // training grounds exist.
        if (BuilderScript.WeaponShopLevel > 0)
        {
            transform.Find("ScrollRect").transform.Find("Background").transform.Find("WeaponShopButton").gameObject.SetActive(true);
        }
        if (BuilderScript.ArmorShopLevel > 0)
        {
            transform.Find("ScrollRect").transform.Find("Background").transform.Find("ArmorShopButton").gameObject.SetActive(true);
        }
        if (BuilderScript.PotionShopLevel > 0)
        {
            transform.Find("ScrollRect").transform.Find("Background").transform.Find("ApothecaryButton").gameObject.SetActive(true);
        }
        if (BuilderScript.AccessoryShopLevel > 0)
        {
            transform.Find("ScrollRect").transform.Find("Background").transform.Find("AccessoryShopButton").gameObject.SetActive(true);
        }
        if (BuilderScript.BlacksmithLevel > 0)
        {
            transform.Find("ScrollRect").transform.Find("Background").transform.Find("BlacksmithButton").gameObject.SetActive(true);
        }
        if (BuilderScript.JewelerLevel > 0)
        {
            transform.Find("ScrollRect").transform.Find("Background").transform.Find("JewelerButton").gameObject.SetActive(true);
        }
        if (BuilderScript.TrainingLevel > 0)
        {
            transform.Find("ScrollRect").transform.Find("Background").transform.Find("TrainingGroundsButton").gameObject.SetActive(true);
            TrainingScript.Init();
        }
        // The dimension label shows one more than the number of dimension warps, e.g. 2 warps
        // gives "~ Dimension 3 ~".
        if (PrimaryData.timesDimensionWarped > 0 || PrimaryData.highestDimension > 1)
        {
            transform.Find("TextDimension").gameObject.SetActive(true);
            transform.Find("TextDimension").transform.GetComponent<Text>().text = "~ Dimension " + (PrimaryData.timesDimensionWarped + 1) + " ~";
        }
        // Timeline 8 takes the weapon off every hero that has one.
        if (AlternateTimeline.HasTimeline(8))
        {
            foreach (HeroData h in PrimaryData.AllHeroesList())
                if (h.weapon != null)
                    EquipPopupScript.RemoveEquipment(h, 1, false);

        }

        ProcessCheats();
        BuilderScript.setTownMap();

        // Returning to town from a finished run starts fresh loot lists and run gold; a save
        // loaded mid-battle keeps them.
        if (!PrimaryData.loadedInBattle)
        {
            PrimaryData.currentRunCommon = new List<Item>();
            PrimaryData.currentRunRare = new List<Item>();
            PrimaryData.CurrentRunLegendary = new List<Item>();
            PrimaryData._currentRunGold = new IdleNumber(0);
        }

        if (InventoryScript.inventory == null)
            InventoryScript.inventory = new List<Item>();

        if (StorageScript.inventory == null)
            StorageScript.inventory = new List<Item>();

        // Counters are drawn here and again after the shop timers change below.
        SetResourceText();

        // && binds before ||, so a hero leaves the slot when level 10 or higher and still
        // recovering, or when hired for one time only.
        if (PrimaryData.hero1 != null)
        {
            if (PrimaryData.hero1.Level >= 10 && PrimaryData.hero1.secondsToRecover > 0 || PrimaryData.hero1.OneTimeHire)
                PrimaryData.hero1 = null;
        }
        if (PrimaryData.hero2 != null)
        {
            if (PrimaryData.hero2.Level >= 10 && PrimaryData.hero2.secondsToRecover > 0 || PrimaryData.hero2.OneTimeHire)
                PrimaryData.hero2 = null;
        }
        if (PrimaryData.hero3 != null)
        {
            if (PrimaryData.hero3.Level >= 10 && PrimaryData.hero3.secondsToRecover > 0 || PrimaryData.hero3.OneTimeHire)
                PrimaryData.hero3 = null;
        }
        if (PrimaryData.hero4 != null)
        {
            if (PrimaryData.hero4.Level >= 10 && PrimaryData.hero4.secondsToRecover > 0 || PrimaryData.hero4.OneTimeHire)
                PrimaryData.hero4 = null;
        }
        // Repaints all four slots after the removals above.
        SetHeros();

        GraphicFunctions.FadeIn();

        // Time spent in the run is taken off each recruit timer; the result can drop below zero,
        // and Update only counts timers that are above zero.
        TavernScript.secondsToNewHeroes -= PrimaryData.secondsInRun;
        ForestScript.secondsToNewHeroes -= PrimaryData.secondsInRun;
        GraveyardScript.secondsToNewHeroes -= PrimaryData.secondsInRun;
        FactoryScript.secondsToNewHeroes -= PrimaryData.secondsInRun;
        NestScript.secondsToNewHeroes -= PrimaryData.secondsInRun;

        TrainingScript.UpdateTime(PrimaryData.secondsInRun);

        UpdateShopTimers(PrimaryData.secondsInRun);
        SetResourceText();

        if (PrimaryData.unlockedHeroClasses == null)
        {
            PrimaryData.unlockedHeroClasses = new List<int>();
            PrimaryData.unlockedHeroLevels = new List<int>();
        }

        AchievementsScript.SetMultipliers();

        // On a new game the first tutorial points at the tavern and blocks every other click until
        // the tavern is opened.
        if (StoryScript.TutorialsShown[0] == false)
        {
            GameObject thePrefab = (GameObject)Instantiate((GameObject)Resources.Load("SpeakerTextPrefab"));
            thePrefab.transform.SetParent(GameObject.Find("Canvas").transform, false);
            thePrefab.transform.GetComponent<TextScript>().SetTutorialText("This is Figaro's Tavern.  Tap here to find some Heroes to get you started.", GameObject.Find("Canvas").transform.Find("ScrollRect").transform.Find("Background").transform.Find("TavernButton").gameObject);
            clickBlocked = true;
            clickBlockBuilding = "TavernPrefab";
            StoryScript.TutorialsShown[0] = true;
        }
        else
        {
            StoryScript.SetFirstTutorialsTrue();
        }

        // The time mana explanation shows once, after the first pending time mana is earned.
        if (firstRebirthPoints && StoryScript.RebirthStoryShown == false)
        {
            TextScript.ShowText("Time Mana", "This is where your power as a Time Wizard comes in!  You've earned your first Time Mana, but it is still pending (as indicated by the parenthesis).  The Temple of Time is now open, to the west.  Once you defeat your first Area Boss, you may Time Warp, claim your Time Mana, and grow in power, permanently.  Defeat Area Bosses and Time Bosses to earn more!  ");
            StoryScript.RebirthStoryShown = true;
        }

        // The else-if chain shows only the first popup that applies: intro story, then a beaten
        // boss story (only before the second dimension warp), then rebirth, dimension warp,
        // dragon, resting veterans, and last the "what's new" message.
        if (StoryScript.IntroStoryShown == false)
        {
            GameObject thePrefab = (GameObject)Instantiate((GameObject)Resources.Load("StoryPrefab"));
            thePrefab.transform.SetParent(GameObject.Find("Canvas").transform, false);
            thePrefab.transform.GetComponent<StoryScript>().InitText(0);
        }
        else if (BossNumBeaten == 1 && StoryScript.Boss1StoryShown == false && PrimaryData.timesDimensionWarped < 2)
        {
            GameObject thePrefab = (GameObject)Instantiate((GameObject)Resources.Load("StoryPrefab"));
            thePrefab.transform.SetParent(GameObject.Find("Canvas").transform, false);
            thePrefab.transform.GetComponent<StoryScript>().InitText(1);
        }
        else if (BossNumBeaten == 2 && StoryScript.Boss2StoryShown == false && PrimaryData.timesDimensionWarped < 2)
        {
            GameObject thePrefab = (GameObject)Instantiate((GameObject)Resources.Load("StoryPrefab"));
            thePrefab.transform.SetParent(GameObject.Find("Canvas").transform, false);
            thePrefab.transform.GetComponent<StoryScript>().InitText(3);
        }
        else if (BossNumBeaten == 3 && StoryScript.Boss3StoryShown == false && PrimaryData.timesDimensionWarped < 2)
        {
            GameObject thePrefab = (GameObject)Instantiate((GameObject)Resources.Load("StoryPrefab"));
            thePrefab.transform.SetParent(GameObject.Find("Canvas").transform, false);
            thePrefab.transform.GetComponent<StoryScript>().InitText(4);
        }
        else if (BossNumBeaten == 4 && StoryScript.Boss4StoryShown == false && PrimaryData.timesDimensionWarped < 2)
        {
            GameObject thePrefab = (GameObject)Instantiate((GameObject)Resources.Load("StoryPrefab"));
            thePrefab.transform.SetParent(GameObject.Find("Canvas").transform, false);
            thePrefab.transform.GetComponent<StoryScript>().InitText(6);
        }
        else if (BossNumBeaten == 5 && StoryScript.Boss5StoryShown == false && PrimaryData.timesDimensionWarped < 2)
        {
            GameObject thePrefab = (GameObject)Instantiate((GameObject)Resources.Load("StoryPrefab"));
            thePrefab.transform.SetParent(GameObject.Find("Canvas").transform, false);
            thePrefab.transform.GetComponent<StoryScript>().InitText(7);
        }
        else if (justRebirthed)
        {
            GameObject thePrefab = (GameObject)Instantiate((GameObject)Resources.Load("StoryPrefab"));
            thePrefab.transform.SetParent(GameObject.Find("Canvas").transform, false);
            thePrefab.transform.GetComponent<StoryScript>().InitText(5);
        }
        else if (justDimensionWarped)
        {
            GameObject thePrefab = (GameObject)Instantiate((GameObject)Resources.Load("StoryPrefab"));
            thePrefab.transform.SetParent(GameObject.Find("Canvas").transform, false);
            thePrefab.transform.GetComponent<StoryScript>().InitText(8);
        }
        else if (justUnlockedDragon)
        {
            TextScript.ShowText("Dragon Tamed", "You've just unlocked the power of a dragon!\n\nThe nests are in the mountains to the South West of your village.  Go forth, and vanquish your enemies with their might!");
            justUnlockedDragon = false;
        }
        else if (vetsResting)
        {
            TextScript.ShowTempLabel("Your veteran Heroes have returned to rest and recover.", 3);
        }
        else
        {
            WhatsNew.ShowMessage();
        }

        // Orbs are granted once for earlier progress, one fewer than the highest dimension, e.g.
        // dimension 4 gives 3 orbs.
        if (PrimaryData.DimensionOrbsAwarded == false && PrimaryData.highestDimension > 1)
        {
            PrimaryData.DimensionOrbs = (int)PrimaryData.highestDimension - 1;
            TextScript.ShowText("Dimension Orbs Awarded!", "Based upon previous progress, you've been awarded " + PrimaryData.DimensionOrbs + " Dimension Orbs, to be spent on new potential statues at the Temple of Time.");
            PrimaryData.DimensionOrbsAwarded = true;

        }

        // After a rebirth the timeline overlay and its effects are not applied here; the one-shot
        // flags are then cleared whatever popup was shown.
        if (!justRebirthed)
            SetTimelineData();
        justRebirthed = false;
        justDimensionWarped = false;
        wentDownDimension = false;
        

        vetsResting = false;
        BossNumBeaten = -1;
        if (showAchievementExclam)
            ShowAchievementExclam();
        AchievementsScript.OtherAchievementCheck();


        if (PrimaryData.ANALYSIS_MODE)
        {
            StatAnalysis sa = new StatAnalysis("Bear", false);
            sa.GetEnemyStats(4000, 4200, 75);

        }
    }

    /// <summary>
    /// Clears the per-run counters, makes sure the recruit lists exist, loads or saves, runs
    /// PostStart, and on a fresh load starts the away-time check.
    /// </summary>
    void Start()
    {

        PrimaryData.idleGP = 0;
        PrimaryData.idleTM = 0;
        PrimaryData.RunStagesCompleted = 0;
        PrimaryData.RunXPGained = 0;
        PrimaryData.totalRunTime = 0;
        PrimaryData.RunGPGained = 0;
        PrimaryData.RunTMGained = 0;
        PrimaryData.RunEnemiesKilled = 0;
        PrimaryData.dataMode = false;
        PrimaryData.WheelBoost = 0;
        PrimaryData.secondsAtCurrentWheelBoost = 0;
        PrimaryData.inBattle = false;

        if (TavernScript.Heroes == null)
            TavernScript.Heroes = new List<HeroData>();
        if (ForestScript.Heroes == null)
            ForestScript.Heroes = new List<HeroData>();
        if (GraveyardScript.Heroes == null)
            GraveyardScript.Heroes = new List<HeroData>();
        if (FactoryScript.Heroes == null)
            FactoryScript.Heroes = new List<HeroData>();
        if (NestScript.Heroes == null)
            NestScript.Heroes = new List<HeroData>();

        // The random generator is seeded from a new GUID's hash, so each scene load gets a
        // different sequence.
        PrimaryData.Rand = new System.Random(System.Guid.NewGuid().GetHashCode());

        bool newTime = false;
        // On the first load the save is read and away time will be processed, unless the save was
        // made mid-battle.
        if (firstLoad == true)
        {
            newTime = true;
            firstLoad = false;
            StoryScript.InitTutorials();
            new SaveData().LoadData(null, 1);
            if (PrimaryData.loadedInBattle)
            { 
                newTime = false;
            }
        }
        else
        {
            // A return to town after the first run shows the congratulation text and adds 10 gems
            // once; later returns may show the rating prompt, and every return saves.
            if (StoryScript.TutorialsShown[4] == false)
            {
                TextScript.ShowText("Congrats On Your First Run!", "Well done, Time Wizard!  As you adventure, you'll earn more resources.  Spend them as you wish for Buildings, new Heroes and Upgrades. Later, you'll earn Time Mana and the ability to Time Warp!\nThis realm counts on you!  Good luck!");
                PrimaryData._gems.AddNumber(10);
                StoryScript.TutorialsShown[4] = true;
            }
            else
            {
                if (Stats.RatingClicked == false && Stats.TotalSecondsPlayed > 3600 && ratingShownThisSession == false)
                {
                    GameObject thePrefab = (GameObject)Instantiate((GameObject)Resources.Load("RatingPrefab"));
                    thePrefab.transform.SetParent(GameObject.Find("Canvas").transform, false);
                }
            }
            new SaveData().Save();
        }

        PostStart();

        // When the clock can be set, the scene load time is stored and, if LoadTime was synced,
        // the time since it is processed; otherwise the sync prompt gets LoadTime.
        if (newTime)
        {
            newTime = false;
            IdleTime.SetTime();
            if (IdleTime.TimeSet())
            {
                PrimaryData.dateTimeAtSceneLoad = IdleTime.GetTime();
                if (LoadTimeSynced)
                    PrimaryData.ProcessAwayTime(false, LoadTime, gameObject);
            }
            else
            {
                TextScript.ShowTimeSyncPrefab(LoadTime, false, false, gameObject);
            }
        }
    }

    public void UpdateEndless()
    {
    }

    /// <summary>
    /// Opens the endless dungeon panel when no other panel is open and no tutorial block is active.
    /// </summary>
    public void ClickEndless()
    {
        if (objectClicked)
            return;

        else
        {
            if (!clickBlocked)
            {
                objectClicked = true;

                GameObject thePrefab = (GameObject)Instantiate((GameObject)Resources.Load("EndlessPrefab"));
                thePrefab.transform.SetParent(GameObject.Find("Canvas").transform, false);

            }
        }
    }

    /// <summary>
    /// Static entry that finds the Canvas TownScript and reapplies the timeline data.
    /// </summary>
    public static void GlobalSetTimelineData()
    {
        GameObject o = GameObject.Find("Canvas");
        TownScript t = o.transform.GetComponent<TownScript>();
        t.SetTimelineData();
    }

    /// <summary>
    /// Shows the active timelines and applies their effects on heroes: overlay colour, label text,
    /// seasonal shop and currency, slot count, and class or level resets; ends with a stat recalc
    /// and counter refresh.
    /// </summary>
    public void SetTimelineData()
    {
        string timelineText = string.Empty;

        if (AlternateTimeline.timelineA != null)
        {
            transform.Find("TimelineOverlay").transform.GetComponent<Image>().color = AlternateTimeline.timelineA.TownOverlayColor();
            timelineText = AlternateTimeline.timelineA.TimelineShortDescription();
            // Timeline 1000 shows the seasonal counter and shop; 1001 does the same with the
            // present icon and winter shop sprite; any other ID hides both.
            if (AlternateTimeline.timelineA.timelineID == 1000)
            {
				transform.Find("Pumpkins").gameObject.SetActive(true);
                gameObject.transform.Find("ScrollRect").transform.Find("Background").transform.Find("SeasonalShopButton").gameObject.SetActive(true);
            }
            else if (AlternateTimeline.timelineA.timelineID == 1001)
            {
			    transform.Find("Pumpkins").gameObject.SetActive(true);
                transform.Find("Pumpkins").transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("Icons/Present");
                gameObject.transform.Find("ScrollRect").transform.Find("Background").transform.Find("SeasonalShopButton").gameObject.SetActive(true);
                gameObject.transform.Find("ScrollRect").transform.Find("Background").transform.Find("SeasonalShopButton").transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("MapItems/WinterShop");
            }
            else
            {
				transform.Find("Pumpkins").gameObject.SetActive(false);
                gameObject.transform.Find("ScrollRect").transform.Find("Background").transform.Find("SeasonalShopButton").gameObject.SetActive(false);
			}
        }
        else
        {
            transform.Find("TimelineOverlay").transform.GetComponent<Image>().color = Color.clear;
            transform.Find("Pumpkins").gameObject.SetActive(false);
        }
        if (AlternateTimeline.timelineB != null)
        {
            // Timeline B's colour replaces A's only when B has a colour of its own.
            if (AlternateTimeline.timelineB.TownOverlayColor() != Color.clear)
                transform.Find("TimelineOverlay").transform.GetComponent<Image>().color = AlternateTimeline.timelineB.TownOverlayColor();
            // The ", " separator is used only when timeline A's text comes first.
            timelineText = (timelineText == string.Empty ? "" : timelineText + ", ") + AlternateTimeline.timelineB.TimelineShortDescription();
        }

        if (timelineText != string.Empty)
        {
            transform.Find("TextTimelines").gameObject.SetActive(true);
            transform.Find("TextTimelines").transform.GetComponent<Text>().text = timelineText;
        }
        else
        {
            transform.Find("TextTimelines").transform.GetComponent<Text>().text = string.Empty;
            transform.Find("TextTimelines").gameObject.SetActive(false);
        }

        // Timeline 12 hides slots 2 to 4, in step with SetHero refusing to fill them.
        if (AlternateTimeline.HasTimeline(12))
        {
            transform.Find("Hero2").gameObject.SetActive(false);
            transform.Find("Hero3").gameObject.SetActive(false);
            transform.Find("Hero4").gameObject.SetActive(false);

        }
        else
        {
            transform.Find("Hero2").gameObject.SetActive(true);
            transform.Find("Hero3").gameObject.SetActive(true);
            transform.Find("Hero4").gameObject.SetActive(true);

        }

        
        // Under timeline 11 every hero above level 1 is set up again in its class and brought to
        // level 1; weapon and armor are held across SetClass and put back.
        if (AlternateTimeline.HasTimeline(11))
        {
            foreach (HeroData hero in PrimaryData.AllHeroesList())
            {
                if (hero.Level > 1)
                {
                    Item wep = hero.weapon;
                    Item arm = hero.armor;
                    hero.SetClass(hero.classNum, true);
                    hero.weapon = wep;
                    hero.armor = arm;
                    hero.LevelToLevel(1);
                }
            }
        }

        // Under timeline 6 each hero is changed to class 1000 at its current level, keeping weapon
        // and armor the same way.
        if (AlternateTimeline.HasTimeline(6))
        {
            foreach (HeroData hero in PrimaryData.AllHeroesList())
            {
                if (hero.classNum != 1000)
                {
                    Item wep = hero.weapon;
                    Item arm = hero.armor;
                    hero.SetClass(1000, false);
                    hero.weapon = wep;
                    hero.armor = arm;
                    hero.LevelToLevel((int)hero.Level);
                }
            }
        }
        PrimaryData.CalculateAllHeroStats();
        SetResourceText();
    }

    /// <summary>
    /// Plays the achievement sound, shows the marker if the button exists, and clears the pending
    /// flag.
    /// </summary>
    public static void ShowAchievementExclam()
    {
        SoundEffectScript.PlayAchievement();

        if (GameObject.Find("Canvas").transform.Find("AchievementsButton") != null)
            GameObject.Find("Canvas").transform.Find("AchievementsButton").transform.Find("Exclam").gameObject.SetActive(true);
        showAchievementExclam = false;
    }

    /// <summary>
    /// On suspend the pause time is recorded; on resume the clock is set again and the time away is
    /// processed, or the sync prompt opens when the clock cannot be set.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (firstLoad)
            return;
        if (pause)
        {
            if (IdleTime.TimeSet())
            {
                Debug.Log(PrimaryData.dateTimeAtSceneLoad);
                // Clock at scene load plus seconds played since gives the suspend time without
                // reading the clock again.
                pauseTime = PrimaryData.dateTimeAtSceneLoad.AddSeconds(secondsSinceStarted);
                Debug.Log("SUSPENDED");
            }
        }
        else
        {
            if (IdleTime.TimeSet())
            {
                if (IdleTime.SetTime())
                {
                    PrimaryData.dateTimeAtSceneLoad = IdleTime.GetTime();
                    PrimaryData.ProcessAwayTime(false, pauseTime, gameObject);
                    // Reset because dateTimeAtSceneLoad now holds the resume time.
                    secondsSinceStarted = 0;
                    Debug.Log("ACTIVATED");
                }
                else
                {
                    TextScript.ShowTimeSyncPrefab(pauseTime, false, true, gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Each frame adds play time, counts down recruit, recovery, training and shop timers, flips
    /// the second map image and, under timeline 1001, drops snowflakes.
    /// </summary>
    void Update()
    {
        secondsSinceStarted += Time.deltaTime;
        Stats.TotalSecondsPlayed += Time.deltaTime;

        // Recruit timers count down only while above zero, so they stop near zero instead of going
        // far negative.
        if (TavernScript.secondsToNewHeroes > 0)
            TavernScript.secondsToNewHeroes -= Time.deltaTime;
        if (ForestScript.secondsToNewHeroes > 0)
            ForestScript.secondsToNewHeroes -= Time.deltaTime;
        if (GraveyardScript.secondsToNewHeroes > 0)
            GraveyardScript.secondsToNewHeroes -= Time.deltaTime;
        if (FactoryScript.secondsToNewHeroes > 0)
            FactoryScript.secondsToNewHeroes -= Time.deltaTime;
        if (NestScript.secondsToNewHeroes > 0)
            NestScript.secondsToNewHeroes -= Time.deltaTime;

        foreach (HeroData hd in PrimaryData.AllHeroesList())
            hd.UpdateRecovery(Time.deltaTime);
        TrainingScript.UpdateTime(Time.deltaTime);
        UpdateShopTimers(Time.deltaTime);

		// Start runs PostStart, which sets map2Image, before the first Update, so the image exists
		// when the timer first fires.
		secondsToToggleMapImage -= Time.deltaTime;
		if (secondsToToggleMapImage < 0)
		{
			map2ImageOn = !map2ImageOn;
			if (map2ImageOn)
				map2Image.enabled = true;
			else
                map2Image.enabled = false;
			secondsToToggleMapImage = 3f;
		}


        if (AlternateTimeline.HasTimeline(1001))
        {
            secondsSinceSnowflake += Time.deltaTime;
            if (secondsSinceSnowflake >= 1.4f)
            {
                secondsSinceSnowflake = (float)PrimaryData.Rand.NextDouble();

                if (SnowflakeObject == null)
                {
                    SnowflakeObject = Resources.Load<GameObject>("SnowflakePrefab");
                    SnowflakeLayer = GameObject.Find("SnowflakePanel").transform;
                }
                GameObject thePrefab = GameObject.Instantiate(SnowflakeObject);

                // Flakes start at x from -200 to 799 and y from 0 to 199.
                thePrefab.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(-200 + PrimaryData.Rand.Next(1000), PrimaryData.Rand.Next(200));

                // Each flake is destroyed 8 seconds after it is made.
                Destroy(thePrefab, 8f);

                thePrefab.transform.SetParent(SnowflakeLayer, false);
            }
        }
    }
}

/*
 * Drives the Dimension gate window through its public click handlers and checks what it shows and
 * what it changes in PrimaryData, TavernScript, the inventories and the builder levels. Each test
 * starts from TownWithHero, sets the static state it needs, then calls Open, which clicks the town
 * building, lets one 0.1 s frame pass and finds the script. The warp and revert confirm dialog is
 * a second DimensionalGateScript on DimensionConfirmPrefab, so after the first window has been
 * destroyed, Find returns the confirm instead.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using P = PrimaryData;

// Issue 10: the Dimension gate window, opened from the town as the example opens it.
public class GateTests : GameTest
{
    /// <summary>
    /// Clicks the gate building through the town's static entry point, advances one 0.1 s frame,
    /// then returns the window's script.
    /// </summary>
    static DimensionalGateScript Open()
    {
        TownScript.GlobalClickBuilding("DimensionPrefab");
        EngineHost.Frame(0.1f);
        return Find<DimensionalGateScript>();
    }

    /// <summary>
    /// Joins the texts of every floating message (TempLabel clones) with "|", so one assertion can
    /// check a whole sequence of refusals in order.
    /// </summary>
    static string Labels() { return string.Join("|", Texts("TempLabel(Clone)")); }
    static Transform Sub(DimensionalGateScript g, string path) { return g.transform.Find("SubFrame/" + path); }
    /// <summary>
    /// Builds a white test item whose last constructor argument is 3. An empty prefix gets an empty
    /// suffix and any other prefix gets the suffix "Time"; the warp test later uses that suffix to
    /// choose between an item's name and its suffix when listing storage.
    /// </summary>
    internal static Item New(string name, string prefix, int type) { return new Item(name, prefix, prefix == "" ? "" : "Time", Color.white, type, 3); }

    [Fact]
    public void StartShowsTheGateStateAndOpensOnSkillGems()
    {
        TownWithHero();
        // With highestDimension 3, the revert dropdown lists the options 1 to 3, read back as
        // "123". Classes 0 and 18 make the Buy button report the Wizard as unlocked and put both
        // class names in the skill gem list.
        P.highestDimension = 3;
        P.unlockedHeroClasses.AddRange(new[] { 0, 18 });
        var g = Open();
        Assert.Equal("Gate Inactive", Texts("TimeWarpButton/Text")[0]);
        Assert.Equal("123", string.Concat(Sub(g, "RevertButton/Dropdown").GetComponent<Dropdown>().options.Select(o => o.text)));
        Assert.Equal("Already Unlocked!", Sub(g, "CharacterPanel/Buy/Text").GetComponent<Text>().text);
        Assert.Equal(new[] { "Warrior", "Wizard of Dimension" }, Texts("SkillGemCharacterPrefab(Clone)/TextName"));
        g.Close();
        // The window is still alive 0.9 s after Close and gone by 1.1 s (see
        // CloseWorksOnceAndHelpShowsItsText), so this wait ensures the next Open finds only the
        // new window.
        EngineHost.Run(1.1f);
        // With only dimension 1 reached, the Revert button is expected to be hidden.
        P.highestDimension = 1;
        Assert.False(Sub(Open(), "RevertButton").gameObject.activeSelf);
    }

    [Fact]
    public void PanelsWrapBothWaysAndImbueListsEachItemOnce()
    {
        TownWithHero();
        // Of these five items, only the unimbued Sword (type 1) is expected in the imbue list; the
        // imbued Helm and the items of types 600, 601 and 1000 are left out.
        InventoryScript.inventory.AddRange(new[] { New("Sword", "", 1), New("Helm", "", 3), New("Jewel", "", 600), New("Tablet", "", 601), New("Gem", "", 1000) });
        InventoryScript.inventory[1].Imbued = true;
        var g = Open();
        string shown = "";
        // The gate opens on the skill gem panel, and the panels form the ring C, S, I, R. Traced:
        // L from S gives C, a second L wraps to R, then seven Rs walk C, S, I, R, C, S, I.
        foreach (char c in "LLRRRRRRR")
        {
            if (c == 'L') g.ClickLeft(); else g.ClickRight();
            EngineHost.Frame(0.1f);
            // Records the first letter of the active panel's name; Single fails the test unless
            // exactly one panel is shown.
            shown += "CharacterPanel SkillGemPanel ItemImbuePanel RespecPanel".Split(' ').Single(p => Sub(g, p).gameObject.activeSelf)[0];
        }
        Assert.Equal("CRCSIRCSI", shown);
        Assert.Equal(new[] { "Sword" }, Texts("ListItemPrefab(Clone)/Text"));
    }

    [Fact]
    public void RespecRefundsEveryStatueLevelAndEachRespecCostsMore()
    {
        TownWithHero();
        P._ascensionTokens = 250;
        var g = Open();
        // Two left clicks from the skill gem panel reach the Respec panel.
        g.ClickLeft(); g.ClickLeft();
        g.ClickRespecAT();
        // With no statue levels bought, the token respec refuses, two texts read "No Orbs Spent!",
        // and all 250 tokens remain.
        Assert.Equal(("No Orbs Spent!|No Orbs Spent!", 250d), (string.Join("|", Texts("Text").Where(t => t.StartsWith("No"))), P._ascensionTokens));
        P.StatueLevelSkip = 2;
        // Five statue levels in all: Skip at 2, and one level each of TimelinePicker, TreasureFind
        // and HeroKeeper.
        P.StatueLevelTimelinePicker = P.StatueLevelTreasureFind = P.StatueLevelHeroKeeper = 1;
        // Right then left goes round to the character panel and back to Respec after the statue
        // levels were changed.
        g.ClickRight(); g.ClickLeft();
        g.ClickRespecAT();
        // The first respec costs 100 tokens (250 to 150), returns the levels as 8 Dimension Orbs
        // and zeroes the statue levels.
        Assert.Equal((150d, 8, 0), (P._ascensionTokens, P.DimensionOrbs, P.StatueLevelSkip + P.StatueLevelHeroKeeper));
        EngineHost.Run(2.1f);
        // A successful respec is expected to close the window on its own; Unity's == null is true
        // once the object is destroyed.
        Assert.True(g == null);
        // the second respec costs 200 tokens: 150 are short; 500 gems do
        P.StatueLevelSkip = 1;
        P._gems = new IdleNumber(500);
        g = Open();
        g.ClickLeft(); g.ClickLeft();
        g.ClickRespecAT();
        // The button now shows the raised price of 200 AT, and the token respec is refused with a
        // label because only 150 tokens are held.
        Assert.Equal("Reset Orbs\n200 AT|Not enough tokens!", string.Join("|", Texts("RespecOrbs/Text").Concat(Texts("TempLabel(Clone)"))));
        g.ClickRespecGems();
        // Paying with gems takes all 500 gems and leaves the 150 tokens untouched; the single Skip
        // level adds one orb, from 8 to 9.
        Assert.Equal((150d, 0d, 9, 0), (P._ascensionTokens, P._gems.toDouble(), P.DimensionOrbs, P.StatueLevelSkip));
    }

    [Fact]
    public void WizardCostsTenTokensAndABedOnce()
    {
        TownWithHero();
        // Nine tokens are one short of the price, so the first buy is refused.
        P._ascensionTokens = 9;
        var g = Open();
        g.ClickBuyWizard();
        P._ascensionTokens = 10;
        while (TavernScript.Heroes.Count < TavernScript.MaxBeds()) TavernScript.Heroes.Add(new HeroData());
        // With every bed taken, this buy is refused for lack of a bed even though the tokens now
        // suffice.
        g.ClickBuyWizard();
        // Freeing one bed lets the next buy succeed. The buy after that, with the class already
        // unlocked, adds neither a hero nor a label.
        TavernScript.Heroes.RemoveAt(3);
        g.ClickBuyWizard();
        g.ClickBuyWizard();
        Assert.Equal("Not enough Ascension Tokens!|You should make sure the Wizard has a bed at the tavern, first!", Labels());
        HeroData wizard = TavernScript.Heroes.Last();
        // The Wizard is class 18 with 15 maximum health and sits last in the tavern, and all 10
        // tokens are spent. The count of 4 equals MaxBeds, the number the loop filled to.
        Assert.Equal((0d, 18, 15d, 4), (P._ascensionTokens, wizard.classNum, wizard.maxHealth.toDouble(), TavernScript.Heroes.Count));
        Assert.Contains(18, P.unlockedHeroClasses);
        Assert.Equal("Dimensional Wizard Unlocked!", Texts("TextPrefab(Clone)/Title")[0]);
    }

    [Fact]
    public void YesAndRevertOpenTheConfirmForTheirDimension()
    {
        TownWithHero();
        P.highestDimension = 3;
        P.timesDimensionWarped = 1;
        var g = Open();
        // With no pending ascension tokens, Yes is refused with the unconquered-dimension label.
        g.ClickYes();
        var dropdown = Sub(g, "RevertButton/Dropdown").GetComponent<Dropdown>();
        // Dropdown index 1 is refused with the second label; index 0 then opens the confirm for
        // dimension 1.
        dropdown.value = 1;
        g.ClickRevert();
        Assert.Equal("You must have conquered this Dimension's villains to activate the Gate!|What - are you crazy?!", Labels());
        dropdown.value = 0;
        g.ClickRevert();
        EngineHost.Run(1.1f);
        var confirm = Find<DimensionalGateScript>();
        Text body = confirm.transform.Find("Frame/TextBody").GetComponent<Text>();
        // The revert confirm takes its target dimension from the dropdown and shows a yellow body
        // text.
        Assert.Equal((1, Color.yellow, true), (confirm.targetDimension, body.color, body.text.StartsWith("You are returning")));
        confirm.Close();
        EngineHost.Run(1.1f);
        // One pending token lets Yes through, and the confirm that opens targets dimension 3.
        P._ascensionTokensPending = 1;
        Open().ClickYes();
        EngineHost.Run(1.1f);
        Assert.Equal(("DimensionConfirmPrefab(Clone)", 3), (Find<DimensionalGateScript>().name, Find<DimensionalGateScript>().targetDimension));
    }

    [Fact]
    public void WarpKeepsEternalGearAndThePartyAndReloadsTheTown()
    {
        TownWithHero();
        // The party hero wears eternal Chainmail. A second hero, only in the tavern, carries an
        // eternal Sword with the Courage gem. The inventory holds an imbued tablet and a plain
        // mace with Power Strike, and storage holds a plain helm.
        HeroData kept = P.hero1, dismissed = new HeroData();
        dismissed.SetClass(0, false);
        TavernScript.Heroes.Add(dismissed);
        Item sword = dismissed.weapon = New("Sword", "Eternal", 1), mail = kept.armor = New("Chainmail", "Eternal", 2), tablet = New("Tablet", "", 601), mace = New("Mace", "", 1);
        sword.AttachedSkillGem = "Courage";
        mace.AttachedSkillGem = "Power Strike";
        tablet.Imbued = true;
        InventoryScript.inventory.AddRange(new[] { tablet, mace });
        StorageScript.inventory.Add(New("Helm", "", 3));
        P.StatueLevelHeroKeeper = 1;
        P.StatueLevelConstruction = P.StatueLevelStartingGold = 2;
        P._ascensionTokensPending = 4;
        P.highestForestLevel = TavernScript.BedQuantityLevel = 7;
        P.forestSubBossBeaten = StoryScript.Boss1StoryShown = true;
        Open().ClickYes();
        EngineHost.Run(1.1f);
        Find<DimensionalGateScript>().ClickYesYes();
        EngineHost.Frame(0.1f);
        // Traced: dimension 1 becomes 2, with one warp and one orb; Starting Gold level 2 gives
        // 2500 gold; the 4 pending tokens become held tokens.
        Assert.Equal((2d, 1d, 1, 2500d, 4d), (P.highestDimension, P.timesDimensionWarped, P.DimensionOrbs, P._gold.toDouble(), P._ascensionTokens));
        // Construction level 2 keeps the Weapon Shop at 2 and the Manasmith at 1, while beds,
        // forest progress and both story flags are reset.
        Assert.Equal((2, 1, 1, 1, false, false), (BuilderScript.WeaponShopLevel, BuilderScript.ManasmithLevel, TavernScript.BedQuantityLevel, P.highestForestLevel, P.forestSubBossBeaten, StoryScript.Boss1StoryShown));
        // Only the imbued tablet stays in the inventory. Storage lists the Power Strike gem taken
        // off the mace, the Courage gem taken off the sword, and then the sword itself; the mace
        // and the helm are gone.
        Assert.Equal(new[] { tablet }, InventoryScript.inventory);
        Assert.Equal("Power Strike|Courage|Sword", string.Join("|", StorageScript.inventory.Select(i => i._suffix == "Time" ? i._name : i._suffix)));
        // The sword of the dismissed hero moves to storage (location 2) and gains a bonus level,
        // while the kept hero's Chainmail stays at bonus level 0.
        Assert.Equal((2, 1, 0), (sword.location, sword.bonusLevel, mail.bonusLevel));
        // With HeroKeeper at 1, the party hero is the tavern's only hero and is still hero1; the
        // tavern-only hero is dropped.
        Assert.Equal(new[] { kept, kept }, TavernScript.Heroes.Append(P.hero1));
        Assert.True(File.Exists(Path.Combine(saveDir, "save1.json")));
        Assert.Equal("A New Dimension", Texts("StoryPrefab(Clone)/Title")[0]);
        // Without the Construction statue's second level, a warp takes the Manasmith away again.
        P._ascensionTokensPending = 1;
        P.StatueLevelConstruction = 0;
        Open().ClickYes();
        EngineHost.Run(1.1f);
        Find<DimensionalGateScript>().ClickYesYes();
        Assert.Equal((3d, 0), (P.highestDimension, BuilderScript.ManasmithLevel));
    }

    [Fact]
    public void CloseWorksOnceAndHelpShowsItsText()
    {
        TownWithHero();
        var g = Open();
        g.Close();
        // Close sets the Animator's Close trigger and clears TownScript.objectClicked.
        Assert.Equal(("Close", false), (g.GetComponent<Animator>().lastTrigger, TownScript.objectClicked));
        // A second Close on the same window does nothing, so the flag set by hand stays true.
        TownScript.objectClicked = true;
        g.Close();
        // The window survives 0.9 s after Close and is destroyed by 1.1 s.
        EngineHost.Run(0.9f);
        Assert.True(g != null && TownScript.objectClicked);
        EngineHost.Run(0.2f);
        Assert.True(g == null);
        TownScript.objectClicked = false;
        g = Open();
        g.ClickSkillGemHelp();
        g.ClickItemImbueHelp();
        // The two help popups are checked by their first ten characters, in the order they were
        // opened.
        Assert.Equal("Creates an|Imbues a p", string.Join("|", Texts("TextPrefab(Clone)/Body").Select(t => t.Substring(0, 10))));
        // GlobalClose on the reopened window has the same effect as Close.
        DimensionalGateScript.GlobalClose();
        Assert.Equal(("Close", false), (g.GetComponent<Animator>().lastTrigger, TownScript.objectClicked));
    }
}

/*
 * Opens the time store from the town and checks its three panels, its gem purchases and its
 * real-money purchases. Gem purchases are checked against PrimaryData._gems and Settings, and
 * Restart then shows the results survive a reload. Money purchases take effect only while
 * UnityPurchasing.SetPaidForTesting(true) is set; a finally block turns it off again so later
 * tests see unpaid purchases.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using P = PrimaryData;

// Issue 12: the store window (IAPScript on IAPStorePrefab), opened with TownScript.ClickIAPStore.
public class StoreTests : GameTest
{
    /// <summary>
    /// Clicks the store button on the scene's TownScript, advances one 0.1 s frame and returns the
    /// window's script.
    /// </summary>
    static IAPScript Open()
    {
        Find<TownScript>().ClickIAPStore();
        EngineHost.Frame(0.1f);
        return Find<IAPScript>();
    }

    /// <summary>
    /// Gives one character per path, "1" for an active object and "0" otherwise, so "011" means the
    /// first path is hidden and the other two are shown.
    /// </summary>
    static string Shown(IAPScript s, params string[] paths) { return string.Concat(paths.Select(p => s.transform.Find(p).gameObject.activeSelf ? "1" : "0")); }
    static string Shown(string pathEnd) { return string.Join("|", Texts(pathEnd)); }

    [Fact]
    public void StartInitialisesPurchasingAndMarksBoostsOwned()
    {
        TownWithHero();
        // Clears the private static store controller by reflection, so a non-null value after Open
        // proves that opening the store set it up.
        FieldInfo controller = typeof(IAPScript).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static);
        controller.SetValue(null, null);
        Settings.PermBoostPurchased = Settings.GoldBoostPurchased = true;
        var s = Open();
        Assert.NotNull(controller.GetValue(null));
        // Both boosts already bought read "Owned!", and the second boost's button is disabled.
        Assert.Equal("Owned!|Owned!", Shown("Panel2/Button/Text") + "|" + Shown("Panel2/Button3/Text"));
        Assert.False(s.transform.Find("Frame/Panel2/Button3").GetComponent<Button>().enabled);
    }

    [Fact]
    public void ArrowsMoveBetweenThreePanels()
    {
        TownWithHero();
        // A 25-slot inventory, auto proceed already on and wheel level 2 decide what the later
        // panels show.
        InventoryScript.maxInventorySize = 25;
        Settings.AutoNextArea = true;
        P.WheelLevel = 2;
        var s = Open();
        s.ClickRight();
        // With those purchases already made, the two Panel3 button texts together read just "SOLD
        // OUT".
        Assert.Equal("SOLD OUT", Shown("Panel3/Button/Text") + Shown("Panel3/Button (1)/Text"));
        s.ClickRight();
        // On the last panel the right arrow is hidden and the left arrow is shown.
        Assert.Equal("011", Shown(s, "RightButton", "LeftButton", "Frame/Panel5"));
        // The Panel6 button reads OWNED, and Panel5 describes the step from the current wheel
        // level to the next.
        Assert.Equal("OWNED|Next Level:\nSpeed: 3x -> 4x\nCooldown: 60s -> 5m", Shown("Panel6/Button/Text") + "|" + Shown("Panel5/Text (1)"));
        s.ClickLeft();
        s.ClickLeft();
        // Two left clicks return to the first panel, which hides the left arrow again.
        Assert.Equal("101", Shown(s, "RightButton", "LeftButton", "Frame/Panel"));
        P.WheelLevel = 5;
        s.ClickRight();
        s.ClickRight();
        // At wheel level 5 the wheel button reads MAX!.
        Assert.Equal("MAX!", Shown("Panel5/Button/Text"));
    }

    [Fact]
    public void GemPurchasesRaiseInventoryAndUnlockAutoProceedOnce()
    {
        TownWithHero();
        var s = Open();
        s.Inventory25Click();
        s.ClickAutoNext();
        // With no gems, both purchases are refused, each with its own label.
        Assert.Equal("Not enough gems available!|Not enough gems!", Shown("TempLabel(Clone)"));
        P._gems = new IdleNumber(700);
        // 700 gems buy auto proceed for 500; the second click charges nothing more.
        s.ClickAutoNext();
        s.ClickAutoNext();
        Assert.Equal((200d, true), (P._gems.toDouble(), Settings.AutoNextArea));
        s.Inventory25Click();
        EngineHost.Frame(0.1f);
        // The 25-slot purchase costs 50 (200 to 150), updates the inventory button to 0/25 and
        // destroys the store window within one frame.
        Assert.Equal((150d, 25, "0/25", true), (P._gems.toDouble(), InventoryScript.maxInventorySize, Shown("InventoryButton/Text"), s == null));
        // Each purchase needs a freshly opened window because the previous one is destroyed.
        // Together these two spend the remaining 150 gems and leave 50 slots, and Restart shows
        // that gems, size and auto proceed were saved.
        Open().Inventory50Click();
        Open().Inventory25Click();
        Restart();
        Assert.Equal((0d, 50, true), (P._gems.toDouble(), InventoryScript.maxInventorySize, Settings.AutoNextArea));
    }

    [Fact]
    public void MoneyPurchasesGrantOnlyWhenPaid()
    {
        TownWithHero();
        var s = Open();
        s.InstaClaimScript();
        P.WheelLevel = 5;
        s.WheelClick();
        // Claiming with nothing reserved and buying the wheel at level 5 produce a single label
        // between them, and objectClicked stays set because the store is still open.
        Assert.Equal(("You have no Time Mana reserved!", true), (Shown("TempLabel(Clone)"), TownScript.objectClicked));
        P.WheelLevel = 1;
        P._timeManaWaiting = new IdleNumber(5);
        System.Action<IAPScript> buyAll = w =>
        {
            w.Gem75Click(); w.Gem450Click(); w.Gem1000Click(); w.Boost50Click(); w.GoldBoostClick(); w.MegaBoostClick(); w.WheelClick(); w.InstaClaimScript();
        };
        buyAll(s);
        // Unpaid, none of the eight clicks grants anything, and the window is destroyed within 1.1
        // s.
        EngineHost.Run(1.1f);
        Assert.True(s == null);
        Assert.Equal((0d, false, false, 1, 5d, 0), (P._gems.toDouble(), Settings.PermBoostPurchased, Settings.GoldBoostPurchased, P.WheelLevel, P._timeManaWaiting.toDouble(), InventoryScript.inventory.Count));
        UnityPurchasing.SetPaidForTesting(true);
        // The finally block restores unpaid mode even if one of the clicks throws.
        try { buyAll(Open()); }
        finally { UnityPurchasing.SetPaidForTesting(false); }
        Restart();
        // The gem packs add 75 + 450 + 1000 = 1525 gems. The wheel goes from level 1 to 2, and the
        // 5 reserved time mana is claimed into _timeMana.
        Assert.Equal((1525d, true, true, 2, 5d, 0d), (P._gems.toDouble(), Settings.PermBoostPurchased, Settings.GoldBoostPurchased, P.WheelLevel, P._timeMana.toDouble(), P._timeManaWaiting.toDouble()));
        // The Mega-Boost purchase grants five jewels of type 600.
        Assert.Equal(5, InventoryScript.inventory.Count(i => i.type == 600 && i._name == "Mega-Boost Jewel"));
    }

    [Fact]
    public void HelpShowsItsTextAndCloseDestroysTheWindow()
    {
        TownWithHero();
        var s = Open();
        s.PrefabHelpClick();
        s.CloseClick();
        EngineHost.Frame(0.1f);
        // The help title reads Time Store, and the store is destroyed one frame after CloseClick.
        Assert.Equal(("Time Store", true), (Shown("TextPrefab(Clone)/Title"), s == null));
    }
}

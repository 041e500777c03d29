/*
 * Checks how the speed multiplier is built from the tap wheel, the ad, gem and mega-boost timers,
 * and the base boost. It also checks how the boost labels, gem icons and button alpha follow the
 * remaining seconds. The text and popup lookups come from BattleControlTests through Ctl.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static UnityEngine.EngineHost;
using Ctl = BattleControlTests;

// Issue 8: the battle's speed boosts.
public class BoostTests : GameTest
{
    static Color Color(string name) { return GameObject.Find(name).GetComponent<Image>().color; }
    static string Wheel() { return Ctl.Text("BoostWheelText"); }

    [Fact]
    public void WheelTapsUpToItsMaximumThenDecays()
    {
        PrimaryData p = BattleWithHero("Forest");
        p.TapIdleObject();
        // One tap shows x1.1, yet the multiplier is the 1.25 floor. Thirteen taps reach MAX at 2,
        // which holds through 9.5 s and then falls by 0.1 each second.
        Assert.Equal("x1.1", Wheel());
        Assert.Equal(1.25f, PrimaryData.SpeedMultiplier);
        for (int i = 0; i < 12; i++) p.TapIdleObject();
        Assert.Equal("MAX", Wheel());
        Assert.Equal(2, PrimaryData.SpeedMultiplier, 3);
        Run(9.5f);
        Assert.Equal("MAX", Wheel());
        Run(1);
        Assert.Equal("x1.9", Wheel());
        Run(1);
        Assert.Equal("x1.8", Wheel());
        // After the escape, 5 s more leave the wheel at x1.8, so the decay stops with the battle.
        p.ClickEscape(); p.ClickEscape();
        Run(5);
        Assert.Equal("x1.8", Wheel());
    }

    [Fact]
    public void SpeedAbove20BecomesAResourceBonus()
    {
        PrimaryData p = BattleWithHero("Forest");
        PrimaryData.WheelLevel = 5;
        for (int i = 0; i < 50; i++) p.TapIdleObject();
        Assert.Equal("MAX", Wheel());
        p.BoostButtonClick();
        p.StartMegaBoost(false);
        Frame(0.1f);
        Assert.Equal(20, PrimaryData.SpeedMultiplier); // 6 * 1.5 * 6 = 54
        Assert.Equal("(Total: MAX)", Ctl.Text("TextTotalBoost"));
        Assert.Equal("(Resources: +3.40x)", Ctl.Text("TextResourceBoost"));
    }

    // PrimaryData.cs:1135: when the ad boost ran out the speed fell to BaseBoost alone, below the 1.25 floor.
    [Fact]
    public void AdBoostAddsTenMinutesUpTo30AndEndsAtTheFloor()
    {
        PrimaryData p = BattleWithHero("Forest");
        p.BoostButtonClick();
        Assert.Equal("Boost Active!", Ctl.Text("BoostButton/Text"));
        Assert.Equal(1.5f, PrimaryData.SpeedMultiplier);
        Frame(0.1f);
        Assert.Equal("09:59", Ctl.Text("BoostButton/Text (1)"));
        // Each press adds 600 s. The trace runs 600, then 599.9, 1199.9, 1199.8, 1799.8 and
        // 1799.7. The button is then transparent and a fourth press changes nothing. From 1200.05,
        // one frame gives 1199.95 and the button shows again.
        p.BoostButtonClick(); Frame(0.1f);
        p.BoostButtonClick(); Frame(0.1f);
        Assert.Equal(0, Color("BoostButton").a);
        p.BoostButtonClick();
        Assert.Equal(1799.7f, PrimaryData.boostSecondsLeft, 1);
        PrimaryData.boostSecondsLeft = 1200.05f;
        Frame(0.1f);
        Assert.Equal(1, Color("BoostButton").a);
        PrimaryData.boostSecondsLeft = 0.05f;
        Frame(0.1f);
        Assert.Equal("Ready", Ctl.Text("BoostButton/Text (1)"));
        Assert.Equal(1.25f, PrimaryData.SpeedMultiplier);
    }

    [Fact]
    public void GemBoostCostsFiveGemsForHalfAnHourOrAnHour()
    {
        PrimaryData p = BattleWithHero("Forest");
        PrimaryData._gems = new IdleNumber(4);
        p.GemBoostClick();
        Assert.Equal("Not enough gems!", Ctl.Label());
        PrimaryData._gems = new IdleNumber(20);
        // The double click still opens one confirm window. Three confirmations trace 1800, 1799.9,
        // +1800 to 3599.9, 3599.8, then +3600 to 7199.8, shown as 1h 59m 59s. Three buys at 5 gems
        // leave 5 of the 20.
        p.GemBoostClick(); p.GemBoostClick();
        Assert.Single(Object.FindObjectsOfType<GemConfirmScript>());
        Find<GemConfirmScript>().ClickYes();
        Assert.Equal(1800, PrimaryData.gemBoostSecondsLeft);
        Assert.Equal(2, PrimaryData.SpeedMultiplier);
        Assert.Equal(new[] { 1, .5f }, new[] { Color("Gem1").r, Color("Gem2").r });
        for (int i = 0; i < 2; i++)
        {
            Frame(0.1f);
            p.GemBoostClick();
            Find<GemConfirmScript>().ClickYes();
        }
        Assert.Equal("1 Hour of Gem Boost added!", Ctl.Label());
        Assert.Equal("1h 59m 59s", Ctl.Text("GemBoostButton/Text"));
        Assert.Equal(5, PrimaryData._gems.toDouble());
        Frame(0.1f);
        p.GemBoostClick();
        Assert.Equal("All Boost Gems Active!", Ctl.Label());
        PrimaryData.gemBoostSecondsLeft = 0.05f;
        Frame(0.1f);
        Assert.Equal(1.25f, PrimaryData.SpeedMultiplier);
        Assert.Equal(.5f, Color("Gem1").r);
    }

    [Fact]
    public void MegaBoostJewelFromTheStoreBoostsTenMinutesOnce()
    {
        // These store presses run in town before the battle. The unpaid press adds nothing, the
        // paid one adds five jewels, and finally clears the paid flag.
        BattleWithHero("Forest", () =>
        {
            Find<TownScript>().ClickIAPStore();
            Frame(0.1f);
            Find<IAPScript>().MegaBoostClick();
            Assert.Empty(InventoryScript.inventory);
            Find<TownScript>().ClickIAPStore();
            Frame(0.1f);
            UnityPurchasing.SetPaidForTesting(true);
            try { Find<IAPScript>().MegaBoostClick(); }
            finally { UnityPurchasing.SetPaidForTesting(false); }
        });
        Assert.Equal(5, InventoryScript.inventory.Count(i => i._name == "Mega-Boost Jewel"));
        Ctl.HeroTurn();
        Find<ConsumableItemScript>().Click();
        Assert.Equal(6, PrimaryData.SpeedMultiplier);
        Frame(0.1f);
        Assert.Equal("Mega-Boost: 9m 59s", Ctl.Text("TextMegaBoost"));
        Ctl.HeroTurn();
        Find<ConsumableItemScript>().Click();
        Assert.Equal("A Mega-Boost is already active!", Ctl.Label());
        // The refused second use leaves four of the five jewels.
        Assert.Equal(4, InventoryScript.inventory.Count);
        PrimaryData.megaBoostSecondsLeft = 0.05f;
        Frame(0.1f);
        Assert.False(Ctl.Active("TextMegaBoost"));
        Assert.Equal(1.25f, PrimaryData.SpeedMultiplier);
    }

    [Fact]
    public void ChristmasAndPermanentBoostAddToTheBase()
    {
        PrimaryData p = BattleWithHero("Forest");
        float christmas = IdleTime.IsChristmas() ? 1 : 0;
        // The Christmas term appears on both sides, so the check holds on any date. With the
        // toggle and a 0.5 bonus, the total becomes 2.5 plus that term.
        Assert.Equal(1 + christmas, p.BaseBoost());
        Settings.PermBoostPurchased = true;
        AchievementsScript.BoostBonus = .5f;
        p.ClickSettings();
        Find<Settings>().TogglePermBoost();
        Assert.Equal(2.5f + christmas, PrimaryData.SpeedMultiplier);
    }
}

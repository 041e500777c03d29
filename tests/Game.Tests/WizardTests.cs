/*
 * Drives the Dimensional Wizard through simulated battle time and checks when it appears, what
 * each tap pays and how it leaves. Each test starts a fresh Forest battle with the wizard timer at
 * zero. Helpers set which rewards remain in the cycle through the private static taken array,
 * spawn a wizard from its prefab, and infer the reward from whichever pool grew during a tap.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static UnityEngine.EngineHost;
using Ctl = BattleControlTests;

// Issue 9: the Dimensional Wizard (DWPrefabScript) in battle. Reward types: 1 gold, 2 time mana, 3 free gem, 4 ad gems.
public class WizardTests : GameTest
{
    PrimaryData p;

    public WizardTests()
    {
        p = BattleWithHero("Forest");
        DWPrefabScript.SecondsSinceDW = 0;
    }

    static DWPrefabScript[] Wizards() { return Object.FindObjectsOfType<DWPrefabScript>(); }

    // Marks every reward but the given one taken in the cycle (0: all, so the next wizard starts a new cycle).
    static void Untaken(int type)
    {
        // Index t-1 holds reward t, so Untaken(2) writes {true,false,true,true}. Reflection is
        // needed because the field is private.
        typeof(DWPrefabScript).GetField("taken", BindingFlags.NonPublic | BindingFlags.Static)
            .SetValue(null, Enumerable.Range(1, 4).Select(t => t != type).ToArray());
    }

    static DWPrefabScript NewWizard()
    {
        GameObject w = (GameObject)Object.Instantiate(Resources.Load("DWPrefab"), PrimaryData.instance.transform);
        // Advances one 0.1 s frame so the spawned wizard has run a frame before it is returned.
        Frame(0.1f);
        return w.GetComponent<DWPrefabScript>();
    }

    static double[] Pools()
    {
        // The order matches Tap's labels, and the fourth entry counts open ad confirmations rather
        // than an amount.
        return new[] { PrimaryData._currentRunGold.toDouble(), PrimaryData._currentRunTimeMana.toDouble(), PrimaryData._currentRunGems.toDouble(),
            Object.FindObjectsOfType<AdConfirmScript>().Length };
    }

    // Taps the wizard; names what it paid into the run: "GP", "TM", "Gem" or "Ad" (the ad offer).
    static string Tap(DWPrefabScript w)
    {
        double[] a = Pools();
        w.Tap();
        double[] b = Pools();
        // The first pool that grew wins. It gives -1 when nothing changed, which maps to the empty
        // string for a tap that paid nothing.
        int i = Enumerable.Range(0, 4).FirstOrDefault(k => b[k] > a[k], -1);
        return i < 0 ? "" : new[] { "GP", "TM", "Gem", "Ad" }[i];
    }

    [Fact]
    public void WizardComesOnceBetween30And90SecondsAndWaitsOutTheRunEnd()
    {
        Run(28);
        Assert.Empty(Wizards());
        // Steps one second at a time, up to 91 s in total, and stops as soon as a wizard shows up.
        for (int i = 0; i < 63 && Wizards().Length == 0; i++) Run(1);
        Assert.Single(Wizards());
        Run(130);
        Assert.Empty(Wizards());
        p.ClickEscape(); p.ClickEscape();
        Frame(0.1f);
        // After the two escapes, the wizard timer must stay frozen.
        float t = DWPrefabScript.SecondsSinceDW;
        Run(5);
        Assert.Equal(t, DWPrefabScript.SecondsSinceDW);
    }

    static string Cycle()
    {
        Untaken(0);
        // Ordinal sorting makes the result independent of the order rewards were drawn. 'P' sorts
        // before 'e', so GP comes before Gem.
        return string.Join(" ", Enumerable.Range(0, 4).Select(i => Tap(NewWizard())).OrderBy(s => s, System.StringComparer.Ordinal));
    }

    [Fact]
    public void EachCycleOfFourGivesEveryRewardOnce()
    {
        PrimaryData.timesRebirthed = 1;
        Assert.Equal("Ad GP Gem TM", Cycle());
        PrimaryData.timesRebirthed = 0; // time mana turns into gold before the first rebirth
        Assert.Equal("Ad GP GP Gem", Cycle());
    }

    [Fact]
    public void TapPaysOnceAndTheWizardLeaves()
    {
        PrimaryData.StatueLevelGold = 2;
        Untaken(1);
        DWPrefabScript w = NewWizard();
        Assert.Equal("GP", Tap(w));
        // At statue level 2 the expected gold is DWGold scaled by 1.2.
        double gold = PrimaryData.DWGold * 1.2;
        Assert.Equal(gold, PrimaryData._currentRunGold.toDouble(), 6);
        Assert.Equal("Dimensional Wizard grants " + new IdleNumber(gold).StringVersionC() + " GP!", Texts("TempLabelBottom(Clone)").Last());
        Assert.Equal("", Tap(w));
        Assert.Equal("Click", w.GetComponent<Animator>().lastTrigger);
        Run(2);
        // Unity's overloaded == reports the destroyed wizard as null, which Assert.Null would not
        // detect.
        Assert.True(w == null);
        PrimaryData.timesRebirthed = 1;
        PrimaryData.timesDimensionWarped = 2;
        Untaken(2);
        Assert.Equal("TM", Tap(NewWizard()));
        // With one rebirth and two warps, the time-mana reward is 9.
        Assert.Equal(9, PrimaryData._currentRunTimeMana.toDouble(), 6);
        Untaken(4);
        Assert.Equal("Ad", Tap(NewWizard()));
        Find<AdConfirmScript>().ClickYes();
        Assert.Equal(2, PrimaryData._currentRunGems.toDouble());
        Assert.Equal("Dimensional Wizard grants 2 Gems!", Texts("TempLabelBottom(Clone)").Last());
    }

    [Fact]
    public void UntappedWizardExitsAfter5AndAHalfSeconds()
    {
        Untaken(3);
        DWPrefabScript w = NewWizard();
        Run(5.3f);
        Assert.Null(w.GetComponent<Animator>().lastTrigger);
        Run(0.2f);
        Assert.Equal("Exit", w.GetComponent<Animator>().lastTrigger);
        Run(1);
        Assert.True(w == null);
    }
}

using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The run-end window (CompleteRunPrefab): pays the run's pools out once, then returns to the
/// town or goes on to the next area.
/// </summary>
public class CompleteRunScript : MonoBehaviour
{
    private bool paid;
    private int nextArea;

    /// <summary>
    /// A completed main area before the Volcano offers the next one (1, 4, 7, 10, 13). With
    /// Settings.AutoNextArea the window goes there by itself after 3 s.
    /// </summary>
    public void SetNextAreaButton(int area, bool allDead)
    {
        nextArea = !allDead && area < 13 && area % 3 == 1 ? area + 3 : 0;
        transform.Find("NextAreaButton").gameObject.SetActive(nextArea > 0);
        if (nextArea > 0 && Settings.AutoNextArea)
            StartCoroutine(AutoNextArea());
    }

    private IEnumerator AutoNextArea()
    {
        yield return new WaitForSeconds(3f);
        ClickNextArea();
    }

    public void ClickNextArea()
    {
        if (nextArea == 0 || !PayOut())
            return;
        MapScript.target = MapScript.Targets[nextArea];
        Level.level = nextArea;
        MapScript.targetLevel = Level.Highest(nextArea);
        LoadScene(2);
    }

    public void ClickReturn()
    {
        if (PayOut())
            LoadScene(1);
    }

    // A window opened in battle leaves objectClicked set, and the battle's time is not away time.
    private void LoadScene(int scene)
    {
        TownScript.objectClicked = false;
        PrimaryData.dateTimeAtSceneLoad = PrimaryData.dateTimeAtSceneLoad.AddSeconds(Time.timeSinceLevelLoad);
        SceneManager.LoadScene(scene);
    }

    /// <summary>
    /// Moves the run pools to the player: gold (also counted in Stats), pending time mana, gems,
    /// seasonal currency, pending ascension tokens, loot to storage and each party hero's run XP
    /// with its level-ups. Returns false when already paid.
    /// </summary>
    private bool PayOut()
    {
        if (paid)
            return false;
        paid = true;
        PrimaryData._gold.AddNumber(PrimaryData._currentRunGold);
        Stats.totalGPEarned += PrimaryData._currentRunGold.toDouble();
        PrimaryData._timeManaWaiting.AddNumber(PrimaryData._currentRunTimeMana);
        PrimaryData._gems.AddNumber(PrimaryData._currentRunGems);
        if (PrimaryData._currentRunSeasonal != null)
            PrimaryData.seasonalCurrency.AddNumber(PrimaryData._currentRunSeasonal);
        PrimaryData._ascensionTokensPending += PrimaryData._currentRunAscensionTokens.toDouble();
        foreach (Item item in PrimaryData.currentRunCommon.Concat(PrimaryData.currentRunRare).Concat(PrimaryData.CurrentRunLegendary))
            StorageScript.AddItem(item);
        foreach (HeroData h in PrimaryData.HeroList())
        {
            h.AddXP(h.currentRunXP);
            h.currentRunXP = new IdleNumber(0);
        }
        PrimaryData._currentRunGold = new IdleNumber(0);
        PrimaryData._currentRunTimeMana = new IdleNumber(0);
        PrimaryData._currentRunGems = new IdleNumber(0);
        PrimaryData._currentRunSeasonal = new IdleNumber(0);
        PrimaryData._currentRunAscensionTokens = new IdleNumber(0);
        PrimaryData.currentRunCommon = new List<Item>();
        PrimaryData.currentRunRare = new List<Item>();
        PrimaryData.CurrentRunLegendary = new List<Item>();
        return true;
    }
}

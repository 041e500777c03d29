using System;
using UnityEngine;

/// <summary>
/// The settings window (SettingsPrefab) and the settings themselves, kept in static fields and saved.
/// The buttons of the window call the toggles below.
/// </summary>
public class Settings : MonoBehaviour
{
    public static bool AutoBattle;
    public static bool BossPause;
    public static bool HideDamage;
    public static bool AutoNextArea;       // bought for gems (IAPScript.ClickAutoNext)
    public static bool PermBoostPurchased; // "boost50" purchase
    public static bool PermBoostOn;
    public static bool GoldBoostPurchased; // "gold50" purchase
    // Idle loot under these bonus levels is sold at once, per rarity.
    public static bool AutoSell, AutoSellRare, AutoSellLegendary;
    public static int AutoSellNumber, AutoSellRareNumber, AutoSellLegendaryNumber;
    public static float Volume = 1;

    // Added to the speed while any boost is active (PrimaryData.BaseBoost): the achievements' bonus.
    public static float BoostBonus()
    {
        return AchievementsScript.BoostBonus;
    }

    public static void SetVolume()
    {
        AudioListener.volume = Volume;
    }

    /// <summary>
    /// Opened from battle: the town-only settings are hidden and the boost toggle shows only once bought.
    /// </summary>
    public void SetForBattle()
    {
        transform.Find("TownOnly").gameObject.SetActive(false);
        transform.Find("PermBoostToggle").gameObject.SetActive(PermBoostPurchased);
    }

    public void ToggleAutoBattle() { AutoBattle = !AutoBattle; }
    public void ToggleBossPause() { BossPause = !BossPause; }
    public void ToggleHideDamage() { HideDamage = !HideDamage; }
    public void ToggleAutoSell() { AutoSell = !AutoSell; }
    public void ToggleAutoSellRare() { AutoSellRare = !AutoSellRare; }
    public void ToggleAutoSellLegendary() { AutoSellLegendary = !AutoSellLegendary; }
    public void SetAutoSellNumber(int n) { AutoSellNumber = n; }
    public void SetAutoSellRareNumber(int n) { AutoSellRareNumber = n; }
    public void SetAutoSellLegendaryNumber(int n) { AutoSellLegendaryNumber = n; }
    public void ToggleSound() { Volume = Volume > 0 ? 0 : 1; SetVolume(); }

    public void TogglePermBoost()
    {
        if (!PermBoostPurchased)
            return;
        PermBoostOn = !PermBoostOn;
        if (PrimaryData.instance != null)
            PrimaryData.instance.SetBoost();
    }
}

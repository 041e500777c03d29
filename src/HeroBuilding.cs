using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The shared part of the five hero-recruiting buildings (Tavern, Forest, Graveyard, Factory,
/// Nest). Each building closes the generic over itself, so each keeps statics of its own
/// (TavernScript.Heroes and ForestScript.Heroes are different lists).
/// </summary>
public class HeroBuilding<T> : MonoBehaviour where T : HeroBuilding<T>
{
    public static List<HeroData> Heroes;
    public static int BedQuantityLevel = 1;
    public static int DrinkLevel = 1;
    public static int FoodLevel = 1;
    public static int StoolLevel = 1;
    // Counted down by TownScript and PrimaryData; 0 after a rebirth. A new game starts a full wait away.
    public static float secondsToNewHeroes = 30 * 60;

    // Bed level 1 holds 4 heroes, each further level one more.
    public static int MaxBeds()
    {
        return 3 + BedQuantityLevel;
    }

    // Lists the building's heroes under the index that ClickHero takes.
    void Start()
    {
        string s = "Beds: " + Heroes.Count + "/" + MaxBeds();
        for (int i = 0; i < Heroes.Count; i++)
            s += "\n" + i + ": " + Heroes[i].characterName + ", Lv. " + (int)Heroes[i].Level + " " + Heroes[i].characterClass;
        transform.Find("TextHeroes").GetComponent<Text>().text = s;
    }

    /// <summary>
    /// Puts Heroes[index] into the first empty party slot (only slot 1 under timeline 12, where
    /// SetHero refuses the others).
    /// </summary>
    public void ClickHero(int index)
    {
        HeroData hero = Heroes[index];
        if (TownScript.HeroesInParty().Contains(hero))
        {
            TextScript.ShowTempLabel(hero.characterName + " is already in your party.", 1.5f);
            return;
        }
        HeroData[] party = { PrimaryData.hero1, PrimaryData.hero2, PrimaryData.hero3, PrimaryData.hero4 };
        int slots = AlternateTimeline.HasTimeline(12) ? 1 : 4;
        for (int slot = 1; slot <= slots; slot++)
        {
            if (party[slot - 1] == null)
            {
                TownScript.SetHero(hero, slot);
                TextScript.ShowTempLabel(hero.characterName + " joined your party in slot " + slot + ".", 1.5f);
                return;
            }
        }
        TextScript.ShowTempLabel("Your party is full!", 1.5f);
    }
}

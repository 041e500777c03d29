using UnityEngine;

// Figaro's Tavern: the human heroes' building, open from the start.
public class TavernScript : HeroBuilding<TavernScript>
{
    // When the new-heroes timer is due and a bed is free, a new hero is waiting as the Tavern
    // opens (after a rebirth at once, since the timer is 0); the next one comes 30 minutes later.
    void Awake()
    {
        if (secondsToNewHeroes > 0 || Heroes.Count >= MaxBeds())
            return;
        HeroData hero = new HeroData();
        hero.SetClass(0, false);
        Heroes.Add(hero);
        secondsToNewHeroes = 30 * 60;
    }
}

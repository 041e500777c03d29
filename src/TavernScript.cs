using UnityEngine;

// Figaro's Tavern: the human heroes' building, open from the start.
public class TavernScript : HeroBuilding<TavernScript>
{
}

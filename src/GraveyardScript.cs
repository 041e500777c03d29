using UnityEngine;

// The undead heroes' building; it stays shut while unlocked is false.
public class GraveyardScript : HeroBuilding<GraveyardScript>
{
    public static bool unlocked;
}

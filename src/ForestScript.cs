using UnityEngine;

// The forest heroes' building; it stays shut while unlocked is false.
public class ForestScript : HeroBuilding<ForestScript>
{
    public static bool unlocked;
}

using UnityEngine;

// The dragons' building; it stays shut while unlocked is false.
public class NestScript : HeroBuilding<NestScript>
{
    public static bool unlocked;
}

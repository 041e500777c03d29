using UnityEngine;

// The machine heroes' building; its town button is hidden while Unlocked is false.
public class FactoryScript : HeroBuilding<FactoryScript>
{
    public static bool Unlocked;
}

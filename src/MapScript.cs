using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The map window (MapItems/MapPrefab, opened by TownScript.ClickLeaveTown): pressing an area
/// starts its battle at the highest level reached there.
/// </summary>
public class MapScript : MonoBehaviour
{
    // Battle targets by area code (Level.level), as PrimaryData.Start's switch reads them.
    public static readonly string[] Targets = { "", "Forest", "ForestSubboss", "ForestSubboss2", "Graveyard", "GraveyardSubboss",
        "GraveyardSubboss2", "Factory", "FactorySubboss", "FactorySubboss2", "Mushroom", "MushroomSubboss", "MushroomSubboss2",
        "Volcano", "VolcanoSubboss", "VolcanoSubboss2", "Dragon", "Endless", "Lake" };

    public static string target;
    public static int targetLevel;

    public void ClickArea(string target)
    {
        if (TownScript.HeroesInParty().Count == 0)
        {
            TextScript.ShowTempLabel("You need at least one Hero in your party!", 2f);
            return;
        }
        MapScript.target = target;
        // PrimaryData.Start reads the area before it sets it.
        Level.level = System.Array.IndexOf(Targets, target);
        targetLevel = Level.Highest(Level.level);
        // Cleared here because the scene change destroys the map without closing it.
        TownScript.mapClicked = false;
        PrimaryData.dateTimeAtSceneLoad = PrimaryData.dateTimeAtSceneLoad.AddSeconds(Time.timeSinceLevelLoad);
        SceneManager.LoadScene(2);
    }

    // The map's close button: closes like any window and lets ClickLeaveTown open the map again.
    public void ClickClose()
    {
        TownScript.mapClicked = false;
        GetComponent<CloseButtonScript>().ClickClose();
    }
}

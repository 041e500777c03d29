using UnityEngine;
using UnityEngine.UI;

// The town's building levels; a level above 0 means the building exists.
public class BuilderScript
{
    public static int WeaponShopLevel;
    public static int ArmorShopLevel;
    public static int PotionShopLevel;
    public static int AccessoryShopLevel;
    public static int StableLevel;
    public static int BlacksmithLevel;
    public static int EnchanterLevel;
    public static int JewelerLevel;
    public static int ManasmithLevel;
    public static int AlchemistLevel;
    public static int TrainingLevel;

    /// <summary>
    /// Refreshes what the town map shows beyond the building buttons that PostStart sets: the
    /// inventory button's "items/max" label, which changes when inventory space is bought.
    /// </summary>
    public static void setTownMap()
    {
        GameObject.Find("Canvas").transform.Find("InventoryButton").Find("Text").GetComponent<Text>().text = InventoryScript.inventory.Count + "/" + InventoryScript.maxInventorySize;
    }
}

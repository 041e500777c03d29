using System.Collections.Generic;

// The player's inventory (shown by InventoryPrefab).
public class InventoryScript
{
    public static List<Item> inventory = new List<Item>();
    // Raised to 25 or 50 with gems in the store (IAPScript).
    public static int maxInventorySize = 15;

    /// <summary>
    /// Adds the item; a full inventory sends it to storage instead, and with showLabel the player
    /// is told so.
    /// </summary>
    public static void AddItem(Item item, bool showLabel)
    {
        if (inventory.Count >= maxInventorySize)
        {
            StorageScript.AddItem(item);
            if (showLabel)
                TextScript.ShowTempLabel("Inventory full! " + item.Name() + " was sent to storage.", 2f);
            return;
        }
        item.location = 1; // INVENTORY
        inventory.Add(item);
    }
}

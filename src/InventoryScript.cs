using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// The player's inventory. The component is the item panel of InventoryPrefab and StoragePrefab
// (TownScript.ClickInventory), listing the inventory or the storage.
public class InventoryScript : PanelScript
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

    void Start()
    {
        bool storage = name.StartsWith("StoragePrefab");
        List<Item> items = storage ? StorageScript.inventory : inventory;
        transform.Find("TextItems").GetComponent<Text>().text = (storage ? "Storage: " + items.Count : "Inventory: " + items.Count + "/" + maxInventorySize)
            + string.Concat(items.Select(i => "\n" + i.Name()));
    }

    // Frees ClickInventory (invClicked), which nothing else clears.
    protected override void Closed()
    {
        TownScript.invClicked = false;
    }
}

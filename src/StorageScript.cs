using System.Collections.Generic;

// The storage building's items, without a size limit.
public class StorageScript
{
    public static List<Item> inventory = new List<Item>();

    public static void AddItem(Item item)
    {
        item.location = 2; // STORAGE
        inventory.Add(item);
    }
}

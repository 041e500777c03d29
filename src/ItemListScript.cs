using UnityEngine;

// Item lists: rows are instances of the list-row prefab.
public class ItemListScript
{
    // The list-row prefab, carrying ListItemScript; callers Instantiate it.
    public static GameObject ListItemObject()
    {
        return Resources.Load("ListItemPrefab") as GameObject;
    }
}

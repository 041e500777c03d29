// Takes equipment off heroes.
public class EquipPopupScript
{
    /// <summary>
    /// Slot 1 weapon, 2 armor, 3 helmet: the item goes back to the inventory (to storage when
    /// the inventory is full, told with showLabel) and the hero's stats are recomputed.
    /// </summary>
    public static void RemoveEquipment(HeroData hero, int slot, bool showLabel)
    {
        Item item = slot == 1 ? hero.weapon : slot == 2 ? hero.armor : hero.helmet;
        if (item == null)
            return;
        if (slot == 1)
            hero.weapon = null;
        else if (slot == 2)
            hero.armor = null;
        else
            hero.helmet = null;
        InventoryScript.AddItem(item, showLabel);
        hero.CalculateStats();
    }
}

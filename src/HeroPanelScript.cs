/*
 * Fills the hero panel's four text children from one hero and its party slot number, and on
 * closing clears TownScript.heroClicked so the town's hero slots respond again.
 */
using UnityEngine;
using UnityEngine.UI;

// The panel of a party hero, opened from the town's hero slots.
public class HeroPanelScript : PanelScript
{
    public void SetData(HeroData hero, int slot)
    {
        Show("TextName", "Hero " + slot + ": " + hero.characterName);
        Show("TextClass", "Lv. " + (int)hero.Level + " " + hero.characterClass);
        Show("TextStats", "Health: " + hero.maxHealth.StringVersionC() +
            "\nAttack: " + hero.TotalCurrentAttack().StringVersionC() + "\nDefense: " + hero.Defense().StringVersionC());
        Show("TextEquipment", "Weapon: " + ItemName(hero.weapon) + "\nArmor: " + ItemName(hero.armor) + "\nHelmet: " + ItemName(hero.helmet));
    }

    void Show(string child, string text)
    {
        // Each child name must be a child of this panel that carries a Text, or this line throws.
        transform.Find(child).GetComponent<Text>().text = text;
    }

    static string ItemName(Item item)
    {
        return item == null ? "None" : item.Name();
    }

    // Frees the hero slots (heroClicked).
    protected override void Closed()
    {
        TownScript.heroClicked = false;
    }
}

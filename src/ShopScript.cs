using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The four item shops share ShopPrefab: init type 1 weapon, 2 armor, 3 potion, 4 accessory.
/// Each shop keeps its stock until its timer is due, then restocks. The Weapon Shop sells
/// weapons, the Armor Shop armour and helmets.
/// </summary>
public class ShopScript : MonoBehaviour
{
    public static float secondsToWeaponShopUpdate;
    public static float secondsToArmorShopUpdate;
    public static float secondsToPotionShopUpdate;
    public static float secondsToAccessoryShopUpdate;

    // Stock by init type (index 0 unused).
    public static List<Item>[] stock = new List<Item>[5];
    static readonly string[] shopNames = { "", "Weapon Shop", "Armor Shop", "Apothecary", "Accessory Shop" };
    const int StockSize = 5;

    public void init(int shopType)
    {
        ref float timer = ref Timer(shopType);
        if (timer <= 0 || stock[shopType] == null)
        {
            double level = TownScript.HeroesInParty().Select(h => h.Level).DefaultIfEmpty(1).Average();
            stock[shopType] = new List<Item>();
            for (int i = 0; i < StockSize; i++)
                stock[shopType].Add(Item.RandomItem(level, 0, shopType == 2 ? 2 : 1, shopType == 1 ? 1 : 3));
            timer = 3600;
        }

        transform.Find("TextName").GetComponent<Text>().text = shopNames[shopType];
        foreach (Item item in stock[shopType])
        {
            GameObject row = Instantiate(ItemListScript.ListItemObject(), transform.Find("Grid"));
            row.GetComponent<ListItemScript>().SetItem(item, shopType);
        }
    }

    static ref float Timer(int shopType)
    {
        switch (shopType)
        {
            case 1:
                return ref secondsToWeaponShopUpdate;
            case 2:
                return ref secondsToArmorShopUpdate;
            case 3:
                return ref secondsToPotionShopUpdate;
            default:
                return ref secondsToAccessoryShopUpdate;
        }
    }
}

using UnityEngine;
using UnityEngine.UI;

// One row of an item list.
public class ListItemScript : MonoBehaviour
{
    /// <summary>
    /// Shows the item's name in its colour and its image. mode is the list the row is in: 1-4 a
    /// shop (ShopScript.init's types; the row also shows the price), 7 the imbue list.
    /// </summary>
    public void SetItem(Item item, int mode)
    {
        Text text = transform.Find("Text").GetComponent<Text>();
        text.text = item.Name();
        text.color = item.TextColor();
        Image image = transform.Find("Image").GetComponent<Image>();
        image.sprite = item.Image();
        image.color = item.SpriteColor();
        if (mode >= 1 && mode <= 4)
            transform.Find("TextPrice").GetComponent<Text>().text = item.Value().StringVersionC() + " GP";
    }
}

/*
 * Shows a consumable item's sprite in its slot. On click, it either uses the item at once or, if
 * the item needs a target, stores it on Battle and puts its image on the owning hero's item
 * button.
 */
using UnityEngine;
using UnityEngine.UI;
public class ConsumableItemScript : MonoBehaviour {

	Item item;
	HeroScript hero;

	public void SetItem(Item i, HeroScript h)
	{
		item = i;
		hero = h;
		
		transform.GetComponent<Image>().sprite = item.Image();
		transform.GetComponent<Image>().color = item.SpriteColor();
	}

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void Click()
	{
		TextScript.ShowTempLabel(item.Name(), 1.2f);
			
		// The owner is set before either path, so both the immediate use and the later targeted
		// use see the hero who clicked.
		item.itemOwner = hero;
        if (item.itemRequiresTarget)
        {
            Battle.consumableItem = item;
            Battle.CurrentState = 10;

            //image
            hero.gameObject.transform.Find("ItemButton").transform.Find("Image").transform.GetComponent<Image>().sprite = item.Image();
            hero.gameObject.transform.Find("ItemButton").transform.GetComponent<Image>().color = Color.white;
            hero.transform.Find("ItemFrame").gameObject.SetActive(false);
        }
        else
        {
            item.ProcessConsumable(); 
        }

    }
	
}

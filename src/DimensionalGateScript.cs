/*
 * Runs both the Dimensional Gate window and its confirmation dialog, which share this script.
 * Arrow clicks cycle a panel index through four sub-panels (character purchase, skill gems, item
 * imbuing, orb respec), and each is rebuilt when shown. ClickYes or ClickRevert closes the window
 * and opens the confirmation prefab with a target dimension. ClickYesYes on that prefab performs
 * the warp: it keeps eternal items, skill gems and, with a HeroKeeper statue level, the party,
 * then resets the town and progress, saves and loads scene 1. A static clicked flag, cleared in
 * each instance's Start, keeps Close from running twice.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class DimensionalGateScript : MonoBehaviour {

	/// <summary>
	/// Dimension to warp to: set on the newly created confirmation instance by ClickYes or
	/// ClickRevert, and read by ClickYesYes.
	/// </summary>
	public int targetDimension = 1;
	/// <summary>
	/// True only while the respec panel has found spent orbs; both respec buttons do nothing
	/// otherwise.
	/// </summary>
	bool respecEnabled = false;
	/// <summary>
	/// Active sub-panel, from 1 to 4; it starts at 2, the skill gem panel.
	/// </summary>
	int index = 2;

	/// <summary>
	/// Static, so it guards Close across instances; Start resets it, which lets the confirmation
	/// dialog close after the window it replaced.
	/// </summary>
	public static bool clicked = false;

	public void ClickRight()
	{
		++index;
		// Wraps past the last panel: 4 goes back to 1, just as ClickLeft turns 1 into 4.
		if (index > 4)
			index = 1;
		SetPanel();
	}
		
	public void ClickLeft()
	{
		--index;
		if (index < 1)
			index = 4;
		SetPanel();
	}

	void ResetOrbs()
	{
		// Each statue's loop runs once per level, lowering the level before asking OrbCost for
		// that statue. The statue ends at zero, with one refund added per level removed.
		for (int i = PrimaryData.StatueLevelSkip - 1; i >= 0; --i)
		{
			PrimaryData.StatueLevelSkip--;
			PrimaryData.DimensionOrbs += TempleTimeScript.OrbCost("Preemption");
		}
		for (int i = PrimaryData.StatueLevelTimelinePicker - 1; i >= 0; --i)
		{
			PrimaryData.StatueLevelTimelinePicker--;
			PrimaryData.DimensionOrbs += TempleTimeScript.OrbCost("Worlds");
		}
		for (int i = PrimaryData.StatueLevelTreasureFind - 1; i >= 0; --i)
		{
			PrimaryData.StatueLevelTreasureFind--;
			PrimaryData.DimensionOrbs += TempleTimeScript.OrbCost("Treasure");
		}
		for (int i = PrimaryData.StatueLevelHeroKeeper - 1; i >= 0; --i)
		{
			PrimaryData.StatueLevelHeroKeeper--;
			PrimaryData.DimensionOrbs += TempleTimeScript.OrbCost("Reincarnation");
		}


		// Counting the respec raises the next token price by 100.
		PrimaryData.TimesRespeced++;
		TownScript.SetResourceTextGlobal();
		TextScript.ShowTempLabel("Dimension Orbs have been returned!", 2f);
		respecEnabled = false;
		Close();
	}

	public void ClickRespecAT()
	{
		if (respecEnabled == false)
			return;

		// The token price grows with past respecs: after two respecs it is (1 + 2) * 100 = 300.
		if (PrimaryData._ascensionTokens < (1 + PrimaryData.TimesRespeced) * 100)
		{
			TextScript.ShowTempLabel("Not enough tokens!", 1f);
			return;
		}

		PrimaryData._ascensionTokens -= (1 + PrimaryData.TimesRespeced) * 100;
		ResetOrbs();

	}
	public void ClickRespecGems()
	{
		if (respecEnabled == false)
			return;

		// The gem price is a flat 500, though a gem respec still counts toward the rising token
		// price.
		if (PrimaryData._gems.IsGreaterThanOrEqualTo(500) == false)
		{
			TextScript.ShowTempLabel("Not enough gems!", 1f);
			return;
		}

		PrimaryData._gems.SubtractNumber(500.0);
		ResetOrbs();

	}

	void setRespectPanel()
	{
		// If no orbs are spent in any of the four statues, both buttons show a notice and stay
		// disabled.
		if (PrimaryData.StatueLevelSkip < 1 && PrimaryData.StatueLevelHeroKeeper < 1 && PrimaryData.StatueLevelTimelinePicker < 1 && PrimaryData.StatueLevelTreasureFind < 1)
		{
			respecEnabled = false;
			transform.Find("SubFrame").transform.Find("RespecPanel").transform.Find("RespecOrbs").transform.Find("Text").transform.GetComponent<Text>().text = "No Orbs Spent!";
			transform.Find("SubFrame").transform.Find("RespecPanel").transform.Find("RespecGems").transform.Find("Text").transform.GetComponent<Text>().text = "No Orbs Spent!";
			return;
		}

		respecEnabled = true;

		transform.Find("SubFrame").transform.Find("RespecPanel").transform.Find("RespecOrbs").transform.Find("Text").transform.GetComponent<Text>().text = "Reset Orbs\n" + ((1 + PrimaryData.TimesRespeced) * 100) + " AT";
		transform.Find("SubFrame").transform.Find("RespecPanel").transform.Find("RespecGems").transform.Find("Text").transform.GetComponent<Text>().text = "Reset Orbs\n500 Gems";
	}
		

	void SetPanel()
	{
		// Each branch shows one panel, hides the other three, then rebuilds the shown panel's
		// content; the character panel is only set up in Start.
		if (index == 1)	//char
		{
			transform.Find("SubFrame").transform.Find("CharacterPanel").gameObject.SetActive(true);
			transform.Find("SubFrame").transform.Find("SkillGemPanel").gameObject.SetActive(false);
			transform.Find("SubFrame").transform.Find("ItemImbuePanel").gameObject.SetActive(false);
			transform.Find("SubFrame").transform.Find("RespecPanel").gameObject.SetActive(false);
		}
		if (index == 2)	//Skill
		{
			transform.Find("SubFrame").transform.Find("CharacterPanel").gameObject.SetActive(false);
			transform.Find("SubFrame").transform.Find("SkillGemPanel").gameObject.SetActive(true);
			transform.Find("SubFrame").transform.Find("ItemImbuePanel").gameObject.SetActive(false);
			transform.Find("SubFrame").transform.Find("RespecPanel").gameObject.SetActive(false);
			SetSkillGemPanel();
		}
		if (index == 3) //Imbue
		{
			transform.Find("SubFrame").transform.Find("CharacterPanel").gameObject.SetActive(false);
			transform.Find("SubFrame").transform.Find("SkillGemPanel").gameObject.SetActive(false);
			transform.Find("SubFrame").transform.Find("ItemImbuePanel").gameObject.SetActive(true);
			transform.Find("SubFrame").transform.Find("RespecPanel").gameObject.SetActive(false);
			SetImbuePanel();
		}
		if (index == 4) //RESPEC
		{
			transform.Find("SubFrame").transform.Find("CharacterPanel").gameObject.SetActive(false);
			transform.Find("SubFrame").transform.Find("SkillGemPanel").gameObject.SetActive(false);
			transform.Find("SubFrame").transform.Find("ItemImbuePanel").gameObject.SetActive(false);
			transform.Find("SubFrame").transform.Find("RespecPanel").gameObject.SetActive(true);
			setRespectPanel();
		}
	}

	public void ClickBuyWizard()
	{
		// Class 18 is bought only once; all checks run before tokens are taken, so a refused
		// purchase costs nothing.
		if (PrimaryData.unlockedHeroClasses.Contains(18))
			return;
		if (PrimaryData._ascensionTokens < 10)
		{
			TextScript.ShowTempLabel("Not enough Ascension Tokens!", 1.25f);
			return;
		}
			
		// A free tavern bed is required because the new hero goes straight into the tavern list.
		if (TavernScript.Heroes.Count >= TavernScript.MaxBeds())
		{
			TextScript.ShowTempLabel("You should make sure the Wizard has a bed at the tavern, first!", 2f);
			return;
		}
			
		PrimaryData._ascensionTokens -= 10;

		// Class and stats are set before the hero joins the tavern list.
		HeroData hero = new HeroData();
		hero.SetClass(18, false);
        hero.CalculateStats();
		PrimaryData.unlockedHeroClasses.Add(18);
		PrimaryData.unlockedHeroLevels.Add(1);
		TavernScript.Heroes.Add(hero);

        TextScript.ShowText("Dimensional Wizard Unlocked!", "Congratulations!  You've unlocked the Wizard of Dimension!  Unlike most Heroes, this character's passive skill is in effect, even while not in the party!  Check his details for more information.");
		TownScript.SetResourceTextGlobal();
		Close();
	}


	public void Close()
	{
		// Only the first call plays the close animation and schedules destruction a second later;
		// later calls are ignored until the next Start.
		if (clicked == false)
		{
			clicked = true;
			gameObject.transform.GetComponent<Animator>().SetTrigger("Close");
			Destroy(gameObject, 1.0f);
			TownScript.objectClicked = false;
		}
	}

	public static void GlobalClose()
	{
		// Finds the open window by the clone name Unity gives an instantiated prefab.
		GameObject.Find("DimensionPrefab(Clone)").transform.GetComponent<DimensionalGateScript>().Close();
		TownScript.objectClicked = false;

	}

	public void ClickYes()
	{
		// The gate needs at least one pending token. The target is the next dimension, since the
		// current one is timesDimensionWarped + 1: after no warps, the target is 2.
		if (PrimaryData._ascensionTokensPending >= 1)
		{
			Close();
			GameObject go = (GameObject)Instantiate(Resources.Load("DimensionConfirmPrefab"));
			// Passing false keeps the prefab's local layout under the canvas instead of preserving
			// its world position.
			go.transform.SetParent(GameObject.Find("Canvas").transform, false);
			go.transform.GetComponent<DimensionalGateScript>().targetDimension = (int)PrimaryData.timesDimensionWarped + 2;
		}
		else
			TextScript.ShowTempLabel("You must have conquered this Dimension's villains to activate the Gate!", 3f);
	}

	public void ClickRevert()
	{
		// Dropdown option v stands for dimension v + 1, and ClickYesYes stores target - 1 as
		// timesDimensionWarped. So equal values mean the player picked the dimension they are
		// already in.
		if (PrimaryData.timesDimensionWarped == transform.Find("SubFrame").transform.Find("RevertButton").transform.Find("Dropdown").transform.GetComponent<Dropdown>().value)
		{
			TextScript.ShowTempLabel("What - are you crazy?!", 2f);
			return;
		}

		// Reverting needs a second dimension to have been reached; Start also hides the revert
		// button below that.
		if (PrimaryData.highestDimension >= 2)
		{
			Close();
			GameObject go = (GameObject)Instantiate(Resources.Load("DimensionConfirmPrefab"));
			go.transform.SetParent(GameObject.Find("Canvas").transform, false);
			go.transform.GetComponent<DimensionalGateScript>().targetDimension = 1 + transform.Find("SubFrame").transform.Find("RevertButton").transform.Find("Dropdown").transform.GetComponent<Dropdown>().value;

			string s = string.Empty;
			s += "You are returning to a previously visited dimension.  You will retain all that you would normally retain by executing a Time Warp.\n\nAre you ready to step into the Gate???";
			go.transform.Find("Frame").transform.Find("TextBody").transform.GetComponent<Text>().text = s;
			go.transform.Find("Frame").transform.Find("TextBody").transform.GetComponent<Text>().color = Color.yellow;


		}
		else
			TextScript.ShowTempLabel("You must be beyond the first dimension!", 3f);
	}
	public void SetImbuePanel()
	{
		Transform content = transform.Find("SubFrame").transform.Find("ItemImbuePanel").transform.Find("Scroll View").transform.Find("Grid").transform;

		// Old rows are destroyed before new ones are added. Unity defers Destroy to the end of the
		// frame, so removing rows inside this loop does not disturb the iteration.
		foreach (Transform child in content)
		{
			if (child.name.Contains("ListItemPrefab"))
				Destroy(child.gameObject);
		}

		foreach (Item i in InventoryScript.inventory)
		{
			// Lists only unimbued items. It leaves out type 1000, the type ClickYesYes gives
			// extracted skill gems, as well as types 600 and 601.
			if (i.Imbued == false && i.type != 1000 && i.type != 600 && i.type != 601)
			{
				GameObject newAccessory = (GameObject)Instantiate(ItemListScript.ListItemObject());
				newAccessory.transform.SetParent(content, false);
				newAccessory.transform.GetComponent<ListItemScript>().SetItem(i, 7);

				newAccessory.transform.Find("Text").transform.GetComponent<Text>().text = i.Name();
				newAccessory.transform.Find("Text").transform.GetComponent<Text>().color = i.TextColor();

				newAccessory.transform.Find("Image").transform.GetComponent<Image>().sprite = i.Image();
				newAccessory.transform.Find("Image").transform.GetComponent<Image>().color = i.SpriteColor();
			}

		}
	}

	public void SetSkillGemPanel()
	{
		Transform content = transform.Find("SubFrame").transform.Find("SkillGemPanel").transform.Find("Scroll View").transform.Find("Grid").transform;

		foreach (Transform child in content)
		{
			if (child.name.Contains("SkillGemCharacterPrefab"))
				Destroy(child.gameObject);
		}

		foreach (int cNum in PrimaryData.unlockedHeroClasses)
		{
			// Adds one row per unlocked hero class, each configured by its class number.
			GameObject newAccessory = (GameObject)Instantiate(Resources.Load("SkillGemCharacterPrefab"));
			newAccessory.transform.SetParent(content, false);
			newAccessory.transform.GetComponent<SkillGemCharacterPrefabScript>().SetCharacter(cNum);
		}
	}
		

	public void ClickYesYes()
	{
		StoryScript.Boss5StoryShown = false;
		StoryScript.Boss4StoryShown = false;
		StoryScript.Boss3StoryShown = false;
		StoryScript.Boss2StoryShown = false;
		StoryScript.Boss1StoryShown = false;


		// A warp to a dimension already reached counts as a rebirth; only a new highest dimension
		// raises the record and grants one Dimension Orb.
		bool isRebirth = true;

		if (targetDimension > PrimaryData.highestDimension)
		{
			isRebirth = false;
			PrimaryData.highestDimension = targetDimension;
			PrimaryData.DimensionOrbs += 1;
		}

		// Flags a move to a dimension lower than the current one for the town scene.
		if (targetDimension - 1 < PrimaryData.timesDimensionWarped)
			TownScript.wentDownDimension = true;

		// Dimension d is stored as d - 1 warps, which ClickYes and ClickRevert rely on.
		PrimaryData.timesDimensionWarped = targetDimension-1;

		// Starting gold is smaller on a rebirth: with a statue value of 1000, a rebirth starts at
		// 100 + 1000 / 5 = 300 gold and a new dimension at 500 + 1000 = 1500.
		if (isRebirth)
			PrimaryData._gold = new IdleNumber(100 + ((double)TempleTimeScript.StatueStartingGold(PrimaryData.StatueLevelStartingGold))/5.0);
		else
			PrimaryData._gold = new IdleNumber(500 + TempleTimeScript.StatueStartingGold(PrimaryData.StatueLevelStartingGold));

		// Pending tokens are banked and then cleared, so ClickYes refuses the next warp until new
		// tokens are pending.
		PrimaryData._ascensionTokens += PrimaryData._ascensionTokensPending;
		PrimaryData._ascensionTokensPending = 0;
		PrimaryData.dimensionBeaten = false;


        // Buildings restart at the Construction statue level. Manasmith needs a level above 1 and
        // Alchemist a level above 2, and each then starts at 1.
        BuilderScript.AccessoryShopLevel = PrimaryData.StatueLevelConstruction;
		BuilderScript.WeaponShopLevel = PrimaryData.StatueLevelConstruction;
		BuilderScript.ArmorShopLevel = PrimaryData.StatueLevelConstruction;
		BuilderScript.PotionShopLevel = PrimaryData.StatueLevelConstruction;
		BuilderScript.StableLevel = PrimaryData.StatueLevelConstruction;
		BuilderScript.BlacksmithLevel = PrimaryData.StatueLevelConstruction;
		BuilderScript.EnchanterLevel = PrimaryData.StatueLevelConstruction;
		BuilderScript.JewelerLevel = PrimaryData.StatueLevelConstruction;
        if (PrimaryData.StatueLevelConstruction > 1)
            BuilderScript.ManasmithLevel = 1;
        else
            BuilderScript.ManasmithLevel = 0;
        if (PrimaryData.StatueLevelConstruction > 2)
            BuilderScript.AlchemistLevel = 1;
        else
            BuilderScript.AlchemistLevel = 0;
        BuilderScript.TrainingLevel = PrimaryData.StatueLevelConstruction;
		ShopScript.secondsToAccessoryShopUpdate = 0;
		ShopScript.secondsToArmorShopUpdate = 0;
		ShopScript.secondsToPotionShopUpdate = 0;
		ShopScript.secondsToWeaponShopUpdate = 0;

		//GET ALL ETERNAL ITEMS
		List<Item> newList = new List<Item>();

		// Skill gems are detached from every inventory and storage item and turned into standalone
		// type 1000 items; this must happen before the inventories are replaced below.
		for (int i = 0; i < InventoryScript.inventory.Count; ++i)
		{
			if (InventoryScript.inventory[i].AttachedSkillGem != string.Empty)
			{
				Item it = new Item("Active Skill Gem", string.Empty, InventoryScript.inventory[i].AttachedSkillGem, Color.white, 1000, 0);
				newList.Add(it);
				InventoryScript.inventory[i].AttachedSkillGem = string.Empty;
			}
		}
		for (int i = 0; i < StorageScript.inventory.Count; ++i)
		{
			if (StorageScript.inventory[i].AttachedSkillGem != string.Empty)
			{
				Item it = new Item("Active Skill Gem", string.Empty, StorageScript.inventory[i].AttachedSkillGem, Color.white, 1000, 0);
				newList.Add(it);
				StorageScript.inventory[i].AttachedSkillGem = string.Empty;
			}
		}
			
		// Eternal items are carried over too, their gems already detached above.
		foreach (Item i in InventoryScript.inventory)
		{
			if (i.isEternal())
				newList.Add(i);
		}
		foreach (Item i in StorageScript.inventory)
		{
			if (i.isEternal())
				newList.Add(i);
		}
		List<HeroData> heroList = new List<HeroData>();
		// With a HeroKeeper statue level, the four party slots are kept; empty slots add null
		// entries, which the final placement loop skips.
		if(PrimaryData.StatueLevelHeroKeeper > 0)
		{
            Debug.Log("HERE 1");
			heroList.Add(PrimaryData.hero1);
			heroList.Add(PrimaryData.hero2);
			heroList.Add(PrimaryData.hero3);
			heroList.Add(PrimaryData.hero4);
		}

		// Heroes who are not kept give up their weapon's skill gem and their eternal equipment to
		// the carried list; kept heroes keep everything they wear.
		foreach (HeroData hd in PrimaryData.AllHeroesList())
		{
			if (heroList.Contains(hd) == false)
			{
				if (hd.weapon != null)
				{
					if (hd.weapon.AttachedSkillGem != string.Empty)
					{
						Item it = new Item("Active Skill Gem", string.Empty, hd.weapon.AttachedSkillGem, Color.white, 1000, 0);
						newList.Add(it);
						hd.weapon.AttachedSkillGem = string.Empty;
					}
				}
				foreach (Item i in hd.AllEquipment())
				{
					if (i.isEternal())
						newList.Add(i);
				}

			}
		}
		// Every carried item goes to storage. Only on a new dimension do items with the Eternal
		// prefix and Time suffix gain a bonus level and recompute their values.
		foreach (Item i in newList)
		{
			i.location = 2; //STORAGE
			if (isRebirth == false && i._prefix == "Eternal" && i._suffix == "Time") 
			{
				i.bonusLevel += 1;
				i.SetEquipmentValues();
			}
		}
			
		// The hero lists are cleared only after the kept heroes and their gear have been collected
		// above.
		TavernScript.Heroes = new List<HeroData>();
		ForestScript.Heroes = new List<HeroData>();
		GraveyardScript.Heroes = new List<HeroData>();
		FactoryScript.Heroes = new List<HeroData>();
		NestScript.Heroes = new List<HeroData>();
		TavernScript.secondsToNewHeroes = 0;
		ForestScript.secondsToNewHeroes = 0;
		GraveyardScript.secondsToNewHeroes = 0;
		FactoryScript.secondsToNewHeroes = 0;
		NestScript.secondsToNewHeroes = 0;

		StorageScript.inventory = newList;
		InventoryScript.inventory = new List<Item>();

		// Type 601 items move back to the inventory until it is full. The index steps back after
		// RemoveAt so the item that shifts into this slot is checked too.
		for (int i = 0; i < StorageScript.inventory.Count; ++i)
		{
			if (StorageScript.inventory[i].type == 601)
			{
				InventoryScript.AddItem(StorageScript.inventory[i], false);
				StorageScript.inventory.RemoveAt(i);
				--i; 
			}
			if (InventoryScript.inventory.Count >= InventoryScript.maxInventorySize)
				break;
		}
			
		TavernScript.BedQuantityLevel = 1;
		TavernScript.DrinkLevel = 1;
		TavernScript.FoodLevel = 1;
		TavernScript.StoolLevel = 1;
		ForestScript.BedQuantityLevel = 1;
		ForestScript.DrinkLevel = 1;
		ForestScript.FoodLevel = 1;
		ForestScript.StoolLevel = 1;
		GraveyardScript.BedQuantityLevel = 1;
		GraveyardScript.DrinkLevel = 1;
		GraveyardScript.FoodLevel = 1;
		GraveyardScript.StoolLevel = 1;
		FactoryScript.BedQuantityLevel = 1;
		FactoryScript.DrinkLevel = 1;
		FactoryScript.FoodLevel = 1;
		FactoryScript.StoolLevel = 1;
		NestScript.BedQuantityLevel = 1;
		NestScript.DrinkLevel = 1;
		NestScript.FoodLevel = 1;
		NestScript.StoolLevel = 1;

		// Area progress restarts: sub-bosses become unbeaten and every highest area level returns
		// to 1.
		PrimaryData.forestSubBossBeaten = false;
		PrimaryData.forestSubBossBeaten2 = false;
		PrimaryData.graveyardSubBossBeaten = false;
		PrimaryData.graveyardSubBossBeaten2 = false;
		PrimaryData.factorySubBossBeaten = false;
		PrimaryData.factorySubBossBeaten2 = false;
		PrimaryData.mushroomSubBossBeaten = false;
		PrimaryData.mushroomSubBossBeaten2 = false;
		PrimaryData.volcanoSubBossBeaten = false;
		PrimaryData.volcanoSubBossBeaten2 = false;
		PrimaryData.lakeBossBeaten = false;

		PrimaryData.highestForestLevel = 1;
		PrimaryData.highestGraveyardLevel = 1;
		PrimaryData.highestFactoryLevel = 1;
		PrimaryData.highestMushroomLevel = 1;
		PrimaryData.highestVolcanoLevel = 1;
		PrimaryData.highestDragonLevel = 1;

		// The party slots are cleared before the kept heroes are reassigned below.
		PrimaryData.hero1 = null;
		PrimaryData.hero2 = null;
		PrimaryData.hero3 = null;
		PrimaryData.hero4 = null;

		TownScript.justDimensionWarped = true;

		AlternateTimeline.currentTimelineA = -1;
		AlternateTimeline.currentTimelineB = -1;
		AlternateTimeline.timelineA = null;
		AlternateTimeline.timelineB = null;

		TrainingScript.hero1 = null;
		TrainingScript.hero2 = null;
		int newIndex = 0;
		// Each kept hero returns to the building for its class type, raising that building's bed
		// level by one when it is full. The party then refills in order from slot 1, counting only
		// non-null heroes.
		foreach (HeroData hd in heroList)
		{
			if (hd != null)
			{
				if (HeroData.ClassType(hd.classNum) == 1)
				{
					if (TavernScript.Heroes.Count + 1 > TavernScript.MaxBeds())
						++TavernScript.BedQuantityLevel;
					TavernScript.Heroes.Add(hd);
				}
				else if (HeroData.ClassType(hd.classNum) == 2)
				{
					if (ForestScript.Heroes.Count + 1 > ForestScript.MaxBeds())
						++ForestScript.BedQuantityLevel;
					ForestScript.Heroes.Add(hd);

				}
				else if (HeroData.ClassType(hd.classNum) == 3)
				{
					if (GraveyardScript.Heroes.Count + 1 > GraveyardScript.MaxBeds())
						++GraveyardScript.BedQuantityLevel;
					GraveyardScript.Heroes.Add(hd);

				}
				else if (HeroData.ClassType(hd.classNum) == 4)
				{
					if (FactoryScript.Heroes.Count + 1 > FactoryScript.MaxBeds())
						++FactoryScript.BedQuantityLevel;
					FactoryScript.Heroes.Add(hd);

				}
				else if (HeroData.ClassType(hd.classNum) == 5)
				{
					if (NestScript.Heroes.Count + 1 > NestScript.MaxBeds())
						++NestScript.BedQuantityLevel;
					NestScript.Heroes.Add(hd);

				}

				newIndex++;
				TownScript.SetHero(hd, newIndex);
			}

		}
			
		// State is saved before the reload, and the load timestamp is moved forward by the time
		// spent in this scene.
		SaveData save = new SaveData();
		save.Save();
		PrimaryData.dateTimeAtSceneLoad = PrimaryData.dateTimeAtSceneLoad.AddSeconds(Time.timeSinceLevelLoad);
		SceneManager.LoadScene(1);
	}

	public void ClickSkillGemHelp()
	{
		string s = "Creates an equippable item from the soul of a recruited character.\n\n";
		s += "Select either the Active or Passive skill of a previously recruited character.  ";
		s += "The resulting Skill Gem will be equippable by any future character, and will grant the ";
		s += "equipped character access to the chosen ability.";
		TextScript.ShowText("Character Status", s);
	}

	public void ClickItemImbueHelp()
	{
		string s = "Imbues a piece of equipment with extraordinary power.\n\n";
		s += "Select a piece of equipment to render it Eternal, to withstand the effects of Time.  ";
		s += "In addition, grant the item a bonus to all character statistics.";
		TextScript.ShowText("Character Status", s);
	}

	void Start () {
	
		// Each new instance reopens the shared Close guard.
		clicked = false;

		// Instances without a SubFrame child skip the window setup.
		if (transform.Find("SubFrame") != null)
		{

			if (PrimaryData._ascensionTokensPending <= 0)
				transform.Find("SubFrame").transform.Find("TimeWarpButton").transform.Find("Text").transform.GetComponent<Text>().text = "Gate Inactive";

			if (PrimaryData.highestDimension < 2)
				transform.Find("SubFrame").transform.Find("RevertButton").gameObject.SetActive(false);
			else
			{
				Dropdown d = transform.Find("SubFrame").transform.Find("RevertButton").transform.Find("Dropdown").transform.GetComponent<Dropdown>();

				List<string> s = new List<string>();
				// Options list dimensions 1 to highestDimension, so option index v is dimension v
				// + 1.
				for (int i = 1; i <= PrimaryData.highestDimension; ++i)
					s.Add(i.ToString());
				d.AddOptions(s);
			}

			if (PrimaryData.unlockedHeroClasses.Contains(18))
				transform.Find("SubFrame").transform.Find("CharacterPanel").transform.Find("Buy").transform.Find("Text").transform.GetComponent<Text>().text = "Already Unlocked!"; 

			// The window always opens on the skill gem panel.
			index = 2;
			SetPanel();
		}

	}
	

	void Update () {
	
	}
}

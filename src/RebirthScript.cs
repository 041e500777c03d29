/*
 * Resets a run when the player confirms a rebirth, through `ClickYes` working on static state held
 * by other scripts. It resets gold and building levels from the statue upgrades and pulls skill
 * gems and eternal items into a new storage list. If the hero keeper statue is upgraded, it
 * weakens the four party heroes and keeps them. It then clears location heroes and progress,
 * rehouses the kept heroes, saves and loads scene 1. The order of steps matters: gems and items
 * are collected before the inventory lists are replaced, and party heroes are copied before their
 * slots are nulled.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class RebirthScript : MonoBehaviour
{

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}

	public void ClickYes() {

		PrimaryData.dimensionBeaten = false;

		PrimaryData._gold = new IdleNumber(500 + TempleTimeScript.StatueStartingGold(PrimaryData.StatueLevelStartingGold));
		PrimaryData._timeMana.AddNumber(PrimaryData._timeManaWaiting);
		PrimaryData._timeManaWaiting = new IdleNumber(0);
		BuilderScript.AccessoryShopLevel = PrimaryData.StatueLevelConstruction;
		BuilderScript.WeaponShopLevel = PrimaryData.StatueLevelConstruction;
		BuilderScript.ArmorShopLevel = PrimaryData.StatueLevelConstruction;
		BuilderScript.PotionShopLevel = PrimaryData.StatueLevelConstruction;
		BuilderScript.StableLevel = PrimaryData.StatueLevelConstruction;
		BuilderScript.BlacksmithLevel = PrimaryData.StatueLevelConstruction;
		BuilderScript.EnchanterLevel = PrimaryData.StatueLevelConstruction;
		BuilderScript.JewelerLevel = PrimaryData.StatueLevelConstruction;
		// Manasmith gets level 1 only above construction level 1 and Alchemist only above 2. For
		// example, level 2 gives Manasmith 1 and Alchemist 0.
		if (PrimaryData.StatueLevelConstruction > 1) {
			BuilderScript.ManasmithLevel = 1;
		} else {
			BuilderScript.ManasmithLevel = 0;
		}
		if (PrimaryData.StatueLevelConstruction > 2) {
			BuilderScript.AlchemistLevel = 1;
		} else {
			BuilderScript.AlchemistLevel = 0;
		}
		BuilderScript.TrainingLevel = PrimaryData.StatueLevelConstruction;

		ShopScript.secondsToAccessoryShopUpdate = 0;
		ShopScript.secondsToArmorShopUpdate = 0;
		ShopScript.secondsToPotionShopUpdate = 0;
		ShopScript.secondsToWeaponShopUpdate = 0;

		// This list becomes the whole new storage later. Anything from the old inventory, storage
		// or unkept heroes that is not added here is dropped.
		List<Item> AlreadyInStorage = new List<Item>();

		// Gems are detached and turned into standalone "Active Skill Gem" items before the eternal
		// scan. Their host items can then be discarded, or kept without the gem, while the gem
		// itself survives.
		for (int i = 0; i < InventoryScript.inventory.Count; i++) {
			if (InventoryScript.inventory [i].AttachedSkillGem != string.Empty) {
				Item skillGem = new Item ("Active Skill Gem", string.Empty, InventoryScript.inventory[i].AttachedSkillGem, Color.white, 1000, 0);
				AlreadyInStorage.Add (skillGem);
				InventoryScript.inventory [i].AttachedSkillGem = string.Empty;
			}
		}
		for (int i = 0; i < StorageScript.inventory.Count; i++) {
			if (StorageScript.inventory [i].AttachedSkillGem != string.Empty) {
				Item skillGem = new Item ("Active Skill Gem", string.Empty, StorageScript.inventory[i].AttachedSkillGem, Color.white, 1000, 0);
				AlreadyInStorage.Add (skillGem);
				StorageScript.inventory [i].AttachedSkillGem = string.Empty;
			}
		}

		foreach (Item i in InventoryScript.inventory) {
			if (i.isEternal ()) {
				AlreadyInStorage.Add (i);
			}
		}
		foreach (Item i in StorageScript.inventory) {
			if (i.isEternal ()) {
				AlreadyInStorage.Add (i);
			}
		}

		List<HeroData> alreadyPreserved = new List<HeroData>();

		// All four slots are added even when null, so the loops below check for null. When the
		// statue level is 0 this list stays empty and every hero is treated as unkept.
		if (PrimaryData.StatueLevelHeroKeeper > 0) {
			alreadyPreserved.Add (PrimaryData.hero1);
			alreadyPreserved.Add (PrimaryData.hero2);
			alreadyPreserved.Add (PrimaryData.hero3);
			alreadyPreserved.Add (PrimaryData.hero4);

			foreach (HeroData hero in alreadyPreserved) {
				//for each hero
				if (hero != null) {
					// The AI string, weapon and armor are saved before `SetClass` and
					// `LevelToLevel`, then reapplied after them. The hero keeps them whatever
					// those calls do.
					string aiString = hero.ai.AIString ();

					//scale TP by the statue's preserve percent
					hero.TP *= TempleTimeScript.StatueHeroPreservePercent();
					//multiply level by the same
					hero.Level *= TempleTimeScript.StatueHeroPreservePercent();
					//round down
					hero.Level = (int)hero.Level;
					//if level is below 1, then make it 1
					if (hero.Level < 1) {
						hero.Level = 1;
					}

					hero.currentXP = new IdleNumber (0);

					Item weapon = hero.weapon;
					Item armor = hero.armor;

					hero.SetClass (hero.classNum, true);

					hero.ai.SetFromAIString (aiString);

					hero.LevelToLevel ((int)hero.Level);
					hero.weapon = weapon;
					hero.armor = armor;
				}
			}
		}

		// Heroes not in the kept list give up their weapon's gem and their eternal equipment here.
		// Their other gear is lost with them.
		foreach (HeroData hero in PrimaryData.AllHeroesList()) {
			//if the hero isn't one of the carried heroes, move its weapon's skill gem and its eternal equipment to the AlreadyInStorage list
			if (alreadyPreserved.Contains (hero) == false) {
				if (hero.weapon != null && hero.weapon.AttachedSkillGem != string.Empty) {
					Item skillGem = new Item ("Active Skill Gem", string.Empty, hero.weapon.AttachedSkillGem, Color.white, 1000, 0);
					AlreadyInStorage.Add (skillGem);
					hero.weapon.AttachedSkillGem = string.Empty;
				}
				foreach (Item i in hero.AllEquipment()) {
					if (i.isEternal ()) {
						AlreadyInStorage.Add (i);
					}
				}
			}
		}

		// Every carried item gets location 2. Items that are both "Eternal" and "Time" gain one
		// bonus level on each rebirth and recompute their stats.
		foreach (Item i in AlreadyInStorage) {
			i.location = 2;
			if (i._prefix == "Eternal" && i._suffix == "Time") {
				i.bonusLevel++;
				i.SetEquipmentValues ();
			}
		}

		TavernScript.Heroes = new List<HeroData>();
		ForestScript.Heroes = new List<HeroData>();
		GraveyardScript.Heroes = new List<HeroData> ();
		FactoryScript.Heroes = new List<HeroData> ();
		NestScript.Heroes = new List<HeroData> ();

		TavernScript.secondsToNewHeroes = 0;
		ForestScript.secondsToNewHeroes = 0;
		GraveyardScript.secondsToNewHeroes = 0;
		FactoryScript.secondsToNewHeroes = 0;
		NestScript.secondsToNewHeroes = 0;

		StorageScript.inventory = AlreadyInStorage;

		InventoryScript.inventory = new List<Item>();
		// Items of type 601 move from storage to inventory until it reaches `maxInventorySize`.
		// The `i--` after `RemoveAt` keeps the index on the item that shifted into the removed
		// position.
		for (int i = 0; i < StorageScript.inventory.Count; i++) {
			if (StorageScript.inventory [i].type == 601) {
				InventoryScript.AddItem (StorageScript.inventory [i], false);
				StorageScript.inventory.RemoveAt (i);
				i--;
			}
			if (InventoryScript.inventory.Count >= InventoryScript.maxInventorySize) {
				break;
			}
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
		// The dragon level resets only when `dragonsBeaten` is below `timesDimensionWarped + 1`.
		// For example, 2 warps with 3 dragons beaten keeps it.
		if (PrimaryData.dragonsBeaten < (PrimaryData.timesDimensionWarped + 1)) {
			PrimaryData.highestDragonLevel = 1;
		}

		// The party slots can be cleared safely because the kept heroes are already referenced
		// from `alreadyPreserved`.
		PrimaryData.hero1 = null;
		PrimaryData.hero2 = null;
		PrimaryData.hero3 = null;
		PrimaryData.hero4 = null;

		PrimaryData.timesRebirthed++;

		TownScript.justRebirthed = true;

		AlternateTimeline.timelineA = null;
		AlternateTimeline.timelineB = null;
		AlternateTimeline.currentTimelineA = -1;
		AlternateTimeline.currentTimelineB = -1;

		TrainingScript.hero1 = null;
		TrainingScript.hero2 = null;

		// This runs after the bed levels were reset to 1. Each kept hero goes to the location for
		// its class type 1 to 5, and one bed level is added first if the hero would exceed
		// `MaxBeds`. `carryOverCount` gives `SetHero` a 1-based position that counts only non-null
		// heroes.
		int carryOverCount = 0;
		foreach (HeroData hero in alreadyPreserved) {
			if (hero != null) {
				if (HeroData.ClassType (hero.classNum) == 1) {
					if (TavernScript.Heroes.Count + 1 > TavernScript.MaxBeds ()) {
						TavernScript.BedQuantityLevel++;
					}
					TavernScript.Heroes.Add (hero);
				} else if (HeroData.ClassType(hero.classNum) == 2) {
					if (ForestScript.Heroes.Count + 1 > ForestScript.MaxBeds ()) {
						ForestScript.BedQuantityLevel++;
					}
					ForestScript.Heroes.Add(hero);
				} else if (HeroData.ClassType(hero.classNum) == 3) {
					if (GraveyardScript.Heroes.Count + 1 > GraveyardScript.MaxBeds ()) {
						GraveyardScript.BedQuantityLevel++;
					}
					GraveyardScript.Heroes.Add(hero);
				} else if (HeroData.ClassType(hero.classNum) == 4) {
					if (FactoryScript.Heroes.Count + 1 > FactoryScript.MaxBeds ()) {
						FactoryScript.BedQuantityLevel++;
					}
					FactoryScript.Heroes.Add(hero);
				} else if (HeroData.ClassType(hero.classNum) == 5) {
					if (NestScript.Heroes.Count + 1 > NestScript.MaxBeds ()) {
						NestScript.BedQuantityLevel++;
					}
					NestScript.Heroes.Add(hero);
				}
				carryOverCount++;
				TownScript.SetHero (hero, carryOverCount);
			}
		}

		// The Temple window set objectClicked; the reloaded town must not stay blocked by it.
		TownScript.objectClicked = false;
		// The save runs only after all reset state is in place, so the reloaded scene reads the
		// post-rebirth data.
		new SaveData().Save ();

		// The load timestamp is advanced by the seconds spent in this scene before scene 1 is
		// loaded.
		PrimaryData.dateTimeAtSceneLoad = PrimaryData.dateTimeAtSceneLoad.AddSeconds(Time.timeSinceLevelLoad);

		SceneManager.LoadScene (1);
	}
}

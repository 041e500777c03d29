/*
 * Models one enemy in a turn-based battle: its health, attack range, elemental trait, status
 * effects and kill rewards, plus its health bar, floating text and animations. Battle calls
 * TakeTurn, which first runs StatusEffectCheck, then picks a hero target, schedules damage through
 * DamagePlayerAfterDelay, and finally schedules the next turn. All damage taken goes through
 * DamageEnemy, which applies element modifiers and resistances and, on the killing blow, grants
 * rewards and calls setLoot to choose between a gold payout and an item chest. Turn state, living
 * lists and run totals live in static state on Battle and PrimaryData, which the methods read and
 * change directly. Setup has an order: SetElement prints currentHealth, so SetMaxHealth has to run
 * before it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class EnemyScript : MonoBehaviour,IPointerDownHandler
{
    /// <summary>
    /// Cached once in Awake, then used by ShowExclamText and cleared again by Update.
    /// </summary>
    Text ExclamText;
	Animator ExclamTextAnimator;
	/// <summary>
	/// ShowExclamText sets this to zero. Update clears the text once it passes 2 seconds and then
	/// sets it to -1, so with no new text the next clear comes three seconds later.
	/// </summary>
	float secondsSinceExclamText;
    /// <summary>
    /// When true, a kill raises time mana, gems, pumpkins and gold by 20% in DamageEnemy.
    /// </summary>
    public bool PumpkinSmashed;


	/// <summary>
	/// Found lazily by the first SetElement or SetHealthBar call. SetElement looks for HealthText
	/// directly under the enemy, while SetHealthBar looks under ImageEnemyHealth, so whichever runs
	/// first decides which object is cached.
	/// </summary>
	GameObject healthBar, healthText;
	/// <summary>
	/// Health bar width in pixels at full health. At 40% health the bar is 134 × 0.4 = 53.6 pixels
	/// wide.
	/// </summary>
	const int hbarMaxPixels = 134;
    /// <summary>
    /// Every enemy-kind check in this class (== and Contains) reads this field.
    /// </summary>
    public string name;
	/// <summary>
	/// Shared by all enemies. They are loaded on the first kill that needs them and reused after
	/// that.
	/// </summary>
	private static GameObject lootPrefab, lootChestPrefab;
	private static Sprite rareChestSprite, legendaryChestSprite;
	/// <summary>
	/// enemyLevel feeds bleed damage, the status-resistance bonus and the item level in setLoot.
	/// </summary>
	public double enemyLevel, pumpkins;
	/// <summary>
	/// minAttack and maxAttack set the range used by Attack. Agility drives initiative and both
	/// dodge checks.
	/// </summary>
	public IdleNumber maxHealth, currentHealth, gold, timeMana, gems, ascensionTokens, minAttack, maxAttack, Agility;
	float timeSinceEntered;
	public Item lootItem;

	private float dpsDamage = 0f;

	/// <summary>
	/// StatusEffectCheck clears this at the start of every turn, and a stun sets it to "skipped".
	/// TakeTurn reads it to end the turn early.
	/// </summary>
	private string turnMod = String.Empty; 
	/// <summary>
	/// Set in DamageEnemy on the killing blow. It blocks clicks and further damage, and Battle
	/// checks it to see whether any enemy is still alive.
	/// </summary>
	public bool done = false;
	public float ticksSinceDead = 0;
    public int Affinity;
    public ElementalTrait element;
    public bool isMiniBoss, isMajorBoss;
    double MainLevel = 1, SubLevel = 1;
    public double initiative;
    public bool stolen;
    /// <summary>
    /// Several entries may share one effect number. Poison and effect 7 get stronger the more
    /// entries they have.
    /// </summary>
    public List<StatusEffect> statusEffects = new List<StatusEffect>();

    /// <summary>
    /// Split evenly among the living heroes in DamageEnemy.
    /// </summary>
    public double xpReward = 2;

    /// <summary>
    /// Damage whose element trait is in this list is cut to 10% in DamageEnemy.
    /// </summary>
    public List<int> resistedElements = new List<int>();

    /// <summary>
    /// Initiative is Agility/4 plus a uniform roll in [0, Agility). For example, Agility 40 gives a
    /// value between 10 and 50.
    /// </summary>
    public void SetRandomInitiative() {
        initiative = Agility.toDouble() / 4 + (PrimaryData.Rand.NextDouble() * Agility.toDouble());
    }

    /// <summary>
    /// True if at least one entry has the given effect number.
    /// </summary>
    public bool HasStatusEffect(int effectnumber)
    {
        return (statusEffects.Where(x=>x.effectNumber == effectnumber).Count() > 0);
    }

    public void SetToTimeManaMiniBoss()
    {
        transform.Find("TMGlowImage").gameObject.SetActive(true);
    }

    /// <summary>
    /// The roll is r1 + r2 × (enemyLevel/100), and the effect lands only when that sum is below
    /// inflictChance. A higher level raises the sum and lowers the chance. At level 0 the chance is
    /// exactly inflictChance; at level 100 with inflictChance 0.925 it needs r1 + r2 &lt; 0.925,
    /// which happens only about 43% of the time. A Sea Viper always resists.
    /// </summary>
    public bool StatusEffectResisted(int senumber, float inflictChance)
    {
        if (name == "Sea Viper")
            return true;

        float bonus = (float)enemyLevel / 100;
        if ((PrimaryData.Rand.NextDouble() + (PrimaryData.Rand.NextDouble()*bonus)) < inflictChance)
            return false;
        return true;
    }
	
    /// <summary>
    /// Health starts full: currentHealth is built from the new maxHealth.
    /// </summary>
    public void SetMaxHealth(int level, int subLevel, IdleNumber mHealth)
    {
        MainLevel = level;
        SubLevel = subLevel;

        maxHealth = new IdleNumber(mHealth);
        currentHealth = new IdleNumber(maxHealth);
    }

    /// <summary>
    /// Sets the element icon, and tints the health bar with the element color at 0.8 alpha. On the
    /// first call it also caches HealthText, showing it when any hero has "He Knows" or analysis
    /// mode is on. It then writes "current/max HP", which fails unless SetMaxHealth ran first.
    /// </summary>
    public void SetElement(int e)
    {
        element = new ElementalTrait(e);
        gameObject.transform.Find("ElementImage").transform.GetComponent<Image>().sprite = element.Image();
        gameObject.transform.Find("ElementImage").transform.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.8f);

        Color c = element.color();
        gameObject.transform.Find("ImageEnemyHealth").transform.Find("HealthBar").transform.GetComponent<Image>().color = new Color(c.r, c.g, c.b, 0.8f);

        // Just show the health because it's brutal otherwise
        if (healthText == null)
        {
            foreach (HeroData hd in PrimaryData.HeroList())
            {
                if (hd.HasPassive("He Knows") || PrimaryData.ANALYSIS_MODE)
                {
                    gameObject.transform.Find("HealthText").gameObject.SetActive(true);
                }
            }

            healthText = gameObject.transform.Find("HealthText").gameObject;
        }

        healthText.transform.GetComponent<Text>().text = this.currentHealth.StringVersionC() + "/" + this.maxHealth.StringVersionC() + " HP";
    }

    /// <summary>
    /// A press on the enemy goes through the same targeting logic as mouseEntered.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        mouseEntered();
    }

    /// <summary>
    /// Does nothing in data mode or when damage display is hidden. Otherwise it restarts the
    /// animation from the start and resets the clear timer used by Update.
    /// </summary>
    public void ShowExclamText(string text, Color c)
    {
		if (!PrimaryData.dataMode && !Settings.HideDamage) 
		{
			ExclamText.text = text;
			ExclamText.color = c;
			secondsSinceExclamText = 0.0f;
			ExclamTextAnimator.Play ("ExclamText", -1, 0);
		}
    }

	public void SetESize(Vector2 eSize){
		GetComponent<RectTransform> ().sizeDelta = eSize;
	}

    /// <summary>
    /// A new entry is always appended, with no duplicate check. The element icon turns into the
    /// effect's icon at full white until SetHealthBar or RemoveStatusEffect puts the element icon
    /// back.
    /// </summary>
    public void AddStatusEffect(int effect)
    {
        StatusEffect se = new StatusEffect(effect);
		gameObject.transform.Find("ElementImage").transform.GetComponent<Image>().color = Color.white;
		gameObject.transform.Find("ElementImage").transform.GetComponent<Image>().sprite = se.Image();
		TextScript.ShowExclamText(se.EffectName() + "!", se.color(), gameObject.transform, null, this);
        statusEffects.Add(se);
    }

    /// <summary>
    /// Each effect first ages one turn and then rolls for removal. Effects that stay act in list
    /// order: stuns end the turn, each poison adds to one combined tick, and bleeding deals damage
    /// right away.
    /// </summary>
    public void StatusEffectCheck()
    {
        turnMod = String.Empty;
        double sumPoisonDamage = 0;
		// When an entry is removed, i is decremented so the entry that moves into slot i is not
		// skipped.
		for (int i = 0; i < statusEffects.Count; i++) {
			float addChance = 0;
			//If a major boss, stuns and charms wear off sooner
			if (isMajorBoss) {
				// The 0.3 is added on top of the effect's own RemovalChance for stun (1) and charm
				// (6) only.
				if (statusEffects [i].effectNumber == 1 || statusEffects[i].effectNumber == 6) {
					addChance += 0.3f;
				}
			}
			statusEffects [i].AddTurn ();
			if (PrimaryData.Rand.NextDouble () < (addChance + statusEffects [i].RemovalChance ())) {
				// SetHealthBar restores the element icon only once the list is empty.
				statusEffects.RemoveAt (i);
				SetHealthBar ();
				TextScript.ShowExclamText ("RECOVERED!", Color.white, gameObject.transform, null, this);
				i--;
			} else if (statusEffects [i].effectNumber == 1) {//Stun
				// A stun schedules the next turn itself, after 1.25 seconds divided by the speed
				// multiplier. The "skipped" flag then makes TakeTurn return early.
				StartCoroutine (Battle.NextTurnAfterTime (1.25f / PrimaryData.SpeedMultiplier));
				TextScript.ShowExclamText ("STUNNED!", Color.yellow, gameObject.transform, null, this);
				turnMod = "skipped";
			} else if (statusEffects [i].effectNumber == 2) {//Poison
				// Each poison entry adds 9% of max health. For example, three entries give 27%,
				// and six would give 54%, which is capped to MaxPoisonPercent.
				sumPoisonDamage += 0.09f;
			} else if (statusEffects [i].effectNumber == 5) {//Blood loss
				// Bleeding deals damage equal to enemyLevel, at least 1, as element 1, with no
				// hero credited as the source.
				IdleNumber dmgNum = new IdleNumber(enemyLevel);
				if (!dmgNum.IsGreaterThanOrEqualTo(1))
					dmgNum = new IdleNumber(1);
				DamageEnemy (dmgNum, new ElementalTrait (1), null);
				TextScript.ShowExclamText ("BLEEDING!", Color.red, gameObject.transform, null, this);
			}
		}
		//Poison tick damage
		if (sumPoisonDamage > 0) {
			if(sumPoisonDamage > MaxPoisonPercent)
				sumPoisonDamage = MaxPoisonPercent;
			// For example, maxHealth 1000 with two poison entries gives 0.18 × 1000 = 180 damage,
			// dealt as element 7. Results below 1 are raised to 1.
			IdleNumber dmgNum = new IdleNumber (this.maxHealth.toDouble() * sumPoisonDamage);
			if (!dmgNum.IsGreaterThanOrEqualTo (1)) {
				dmgNum = new IdleNumber (1);
			}
			DamageEnemy (dmgNum, new ElementalTrait (7), null);
			TextScript.ShowExclamText ("POISONED!", Color.green, gameObject.transform, null, this);
		}

    }
	/// <summary>
	/// Upper limit on the fraction of max health that poison can remove in one turn.
	/// </summary>
	public float MaxPoisonPercent = 0.5f;
    /// <summary>
    /// Puts the element icon back and keeps the image's current RGB. Its alpha becomes the fraction
    /// of health left, so 250/1000 HP gives alpha 0.25.
    /// </summary>
    public void RemoveStatusEffect()
    {
		gameObject.transform.Find("ElementImage").transform.GetComponent<Image>().sprite = element.Image();
		Color c = gameObject.transform.Find("ElementImage").transform.GetComponent<Image>().color;
		gameObject.transform.Find("ElementImage").transform.GetComponent<Image>().color = new Color(c.r, c.g, c.b, (float)(this.currentHealth.toDouble() / this.maxHealth.toDouble()));
	}

	/// <summary>
	/// Ignored once the enemy is dead. Three cases depend on Battle.CurrentState. In state 0 the
	/// current hero's skill is used on the enemy, or a normal attack is made if no skill is active.
	/// In state 10 a consumable is used, if it can target enemies. In state 2 with the buttons
	/// showing, a plain attack is made. Each case changes CurrentState before acting.
	/// </summary>
	public void mouseEntered(){
		if (!done) {
			if (Battle.CurrentState == 0) {
				// If a skill is active that cannot target enemies, the click does nothing and the
				// state stays 0.
				if (!Battle.usingSkill || Battle.CurrentHero.heroData.Skill.CanTargetEnemy ()) {
					Battle.CurrentState = 5;

					if (Battle.usingSkill) {
						Battle.skillBeingUsed.Process (this);
					} else {
						// Number of attacks: 1, plus 1 for a Quick Strike weapon, plus 2 for
						// Cerberus' Collar, plus hydraHeads − 1. For example, both items with
						// hydraHeads 3 gives 1 + 1 + 2 + 2 = 6 attacks.
						int extraAttacks = 1;
                        if(Battle.CurrentHero.heroData.weapon != null && Battle.CurrentHero.heroData.weapon.Name().Contains("Quick Strike"))
                        {
                            extraAttacks++;
                        }

                        if (Battle.CurrentHero.heroData.helmet != null && Battle.CurrentHero.heroData.helmet.Name().Contains("Cerberus' Collar"))
                        {
                            extraAttacks += 2;
                        }

                        // With hydraHeads 1 this adds nothing. A value of 0 would remove the base
                        // attack.
                        extraAttacks += Battle.CurrentHero.hydraHeads - 1;

						for (int i = 0; i < extraAttacks; i++) {
							Battle.CurrentHero.Attack (this);
						}
					}
					// Cleared after either branch so the next click starts as a plain attack.
					Battle.usingSkill = false;
					Battle.CurrentHero.HideButtons ();
				}
			} else if (Battle.CurrentState == 10 && Battle.consumableItem.itemCanTargetEnemy) {
				Battle.CurrentState = 4;
				Battle.consumableItem.ProcessConsumable (this);
				Battle.CurrentHero.HideButtons ();
				Battle.usingItem = false;
			} else if (Battle.CurrentHero.buttonsOn && Battle.CurrentState == 2) {
				Battle.CurrentHero.HideButtons ();
				Battle.CurrentState = 5;

				int extraAttacks = 1;
				if (Battle.CurrentHero.heroData.weapon != null && Battle.CurrentHero.heroData.weapon.Name().Contains("Quick Strike"))
				{
					extraAttacks++;
				}

				if (Battle.CurrentHero.heroData.helmet != null && Battle.CurrentHero.heroData.helmet.Name().Contains("Cerberus' Collar"))
				{
					extraAttacks += 2;
				}

				extraAttacks += Battle.CurrentHero.hydraHeads - 1;

				for (int i = 0; i < extraAttacks; i++) {
					if (Battle.CurrentHero.heroData.weapon != null && Battle.CurrentHero.heroData.weapon._prefix.StartsWith("Massive")) {
						foreach (EnemyScript e in Battle.livingEnemies()) {
							Battle.CurrentHero.Attack (e);
						}
					} else {
						Battle.CurrentHero.Attack (this);
					}
				}
				Battle.usingSkill = false;
			}
		}
	}

	/// <summary>
	/// The living-hero list is taken before the wait and indexed after it, so the index refers to
	/// the list as it was when the attack was scheduled. After the damage, spikes hit back, and the
	/// enemy's name decides which on-hit status effects it tries to apply.
	/// </summary>
	private IEnumerator DamagePlayerAfterDelay(int livingHeroIndex, float time){
		List<HeroScript> list = Battle.livingHeroes();

		yield return new WaitForSeconds(time);
		
		HeroScript hero = list [livingHeroIndex];
		hero.DamageHero (Attack (), element, true);
		// Spike damage is the flat Spikes value plus SpikePercentage of a new Attack roll,
		// separate from the roll that hit the hero. For example, Spikes 10 and 20% of a 50 roll
		// gives 20. It is at least 1 and is credited to the hero.
		if (hero.heroData.Spikes().IsGreaterThanOrEqualTo(1) || hero.heroData.SpikePercentage() > 0) {
			IdleNumber spikeAmt = new IdleNumber(hero.heroData.Spikes ());
			spikeAmt.AddNumber ((int)(Attack().toDouble () * (hero.heroData.SpikePercentage () / 100.0)));

			if (!spikeAmt.IsGreaterThanOrEqualTo (1)) {
				spikeAmt = new IdleNumber (1);
			}
			DamageEnemy (spikeAmt, new ElementalTrait (1), hero);
		}
		// Sea Drake makes two independent rolls: poison (2) and stun (1). Each lands below 0.5
		// unless the hero is immune to it.
		if ((name.Contains ("Sea Drake"))) {
			if (hero.heroData.StatusEffectResistRoll () < 0.5 && !hero.heroData.ImmuneTo(2)) {
				hero.AddStatusEffect (new StatusEffect (2));
			}
			if ((hero.heroData.StatusEffectResistRoll () < 0.5) && !hero.heroData.ImmuneTo(1)) {
				hero.AddStatusEffect (new StatusEffect (1));
			}

		}
        // Any name containing "Sea Viper" applies effects 2, 1 and 7 with no roll and no immunity
        // check. The later "Viper" check also matches these names.
        if (name.Contains("Sea Viper"))
        {
            hero.AddStatusEffect(new StatusEffect(2));
            hero.AddStatusEffect(new StatusEffect(1));
            hero.AddStatusEffect(new StatusEffect(7));

        } else if (name.Contains("Frost Hawk")) {
			if (hero.heroData.StatusEffectResistRoll () < 0.5 && !hero.heroData.ImmuneTo(1))
			{
                hero.AddStatusEffect(new StatusEffect(1));
            }
		}
		// Heroes with a "Machine" skill or gem skill, or with poison immunity, show IMMUNE instead
		// of being poisoned.
		if ((name.Contains ("Serpent") || name.Contains ("Elf") || name.Contains ("Firehawk"))) {
			if ((hero.heroData.StatusEffectResistRoll () < 0.25)) {
                if (!hero.heroData.SkillB.skillname.Contains("Machine") && !hero.heroData.GemSkillName().Contains("Machine") && !hero.heroData.ImmuneTo(2))
                {
                    hero.AddStatusEffect(new StatusEffect(2));
                } else
                    TextScript.ShowExclamText("IMMUNE!", Color.green, hero.transform, hero);
			}
		}
        // The resist roll is part of the condition. If Mushroom Troll, Lich or Fire Crab fails its
        // 0.3 roll, a Malus check can still follow, with a new 0.4 roll.
        if ((name.Contains("Mushroom Troll") || name.Contains("Lich") || name.Contains("Fire Crab")) && hero.heroData.StatusEffectResistRoll() < 0.3)
        {
            if (hero.heroData.ImmuneTo(12))
                TextScript.ShowExclamText("IMMUNE!", Color.green, hero.transform, hero);
            else
                hero.AddStatusEffect(new StatusEffect(12));
        }
        else if(name.Contains("Malus") && hero.heroData.StatusEffectResistRoll() < 0.4)
        {
            if (hero.heroData.ImmuneTo(12))
                TextScript.ShowExclamText("IMMUNE!", Color.green, hero.transform, hero);
            else
                hero.AddStatusEffect(new StatusEffect(12));
        }

        // Stun needs a roll below 0.25 and a target that is not already stunned. Any living hero
        // with Courage blocks it, as does the target's own stun immunity.
        if ((name.Contains ("Viper") || name.Contains("Goblin") || name.Contains("Firax Ram")) ) {
			if ((hero.heroData.StatusEffectResistRoll () < 0.25)  && !hero.hasStatusEffect(1)) {
                bool courage = false;
                foreach (HeroScript h in Battle.livingHeroes())
                {
                    if ((h.heroData.HasPassive("Courage")) || hero.heroData.ImmuneTo(1))
                        courage = true;
                }

                if (!courage)
                    hero.AddStatusEffect(new StatusEffect(1));				
			} 
		}
			

    }

	/// <summary>
	/// The this != null test is Unity's destroyed-object check. It stops the trigger from running
	/// on an enemy whose GameObject is already gone.
	/// </summary>
	private void showHitAnimation(){
		if (!PrimaryData.dataMode) 
		{
			if (this != null)
				gameObject.transform.GetComponent<Animator> ().SetTrigger ("Hit");
		}
	}

	/// <summary>
	/// Runs before any ShowExclamText call, so the cached references are set before first use.
	/// </summary>
	private void Awake() {
		ExclamText = gameObject.transform.Find("ExclamText").transform.GetComponent<Text>();
		ExclamTextAnimator = gameObject.transform.Find("ExclamText").transform.GetComponent<Animator>();
	}

	/// <summary>
	/// Data mode runs without animation, so the animator is turned off.
	/// </summary>
	private void Start() {
        if (PrimaryData.dataMode)
            gameObject.transform.GetComponent<Animator>().enabled = false;
	}

    /// <summary>
    /// The spread (max − min) is divided by twice the number of effect-7 entries, then added to
    /// minAttack as r × (spread + 1). For example, min 10 and max 30 give a result in [10, 31).
    /// With one effect-7 entry the spread is 10, so the result falls in [10, 21).
    /// </summary>
    IdleNumber Attack()
    {
        double variety = (maxAttack.toDouble() - minAttack.toDouble());

        if (statusEffects.Where(x => x.effectNumber == 7).Count() > 0)
        {
            variety /= (statusEffects.Where(x => x.effectNumber == 7).Count() * 2);
        }

		return new IdleNumber (minAttack.toDouble () + PrimaryData.Rand.NextDouble() * (variety + 1));
    }

	/// <summary>
	/// The order matters. Status effects are resolved first, because they can kill the enemy, stun
	/// it or charm it. Only then does the enemy choose and hit a target, apply hero-granted debuffs
	/// to itself, and schedule the next turn.
	/// </summary>
	public void TakeTurn()
	{
        // With no heroes alive, it returns without scheduling a next turn.
        if (Battle.livingHeroes().Count < 1)
            return;

		StatusEffectCheck ();

        // If status damage just killed the enemy, the turn passes quickly.
        if (!currentHealth.IsGreaterThanOrEqualTo(1))
        {
			StartCoroutine (Battle.NextTurnAfterTime(0.25f / PrimaryData.SpeedMultiplier));
            return;

        }

		if (turnMod == "skipped") {
			StartCoroutine (Battle.NextTurnAfterTime(0.25f / PrimaryData.SpeedMultiplier));
			return;
		}

		// Charm is a different story
		if (statusEffects.Where(x => x.effectNumber == 6).Count() > 0) {
			// A charmed enemy wastes a third of its turns. Otherwise it hits another random living
			// enemy. The earlier count check makes sure the retry loop has at least one other
			// choice.
			TextScript.ShowExclamText ("CHARMED!", Color.red, gameObject.transform, null, this);
			if (PrimaryData.Rand.NextDouble () < 0.33) {
				StartCoroutine (Battle.NextTurnAfterTime(1.0f / PrimaryData.SpeedMultiplier));
				return;
			}
			if (Battle.livingEnemies ().Count () < 2) {
				StartCoroutine (Battle.NextTurnAfterTime(1.0f / PrimaryData.SpeedMultiplier));
				return;
			}
			int affectedEnemy = PrimaryData.Rand.Next (Battle.livingEnemies ().Count ());
			while (Battle.livingEnemies () [affectedEnemy] == this) {
				affectedEnemy = PrimaryData.Rand.Next (Battle.livingEnemies ().Count ());
			}
			Battle.livingEnemies () [affectedEnemy].DamageEnemy (Attack (), element, null);
			if (!PrimaryData.dataMode) {
				gameObject.transform.GetComponent<Animator> ().SetTrigger ("Attack3");
			}
			StartCoroutine (Battle.NextTurnAfterTime (1.0f / PrimaryData.SpeedMultiplier));
			return;
		}

		// Heroes are scanned in order, and the first match wins. A match is a hero with effect 14,
		// or an equipped aggro-prefix item that passes a 50% roll (one roll per item), or
		// "Machine, Iron Will" passing a 50% roll. If no hero matches, the target is uniform at
		// random.
		List<HeroScript> list = Battle.livingHeroes ();
		int livingHeroIndex = 0;

        bool aggroHeroFound = false;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].hasStatusEffect(14))
            {
                livingHeroIndex = i;
                aggroHeroFound = true;
                break;
            }
            // The break inside this loop only leaves the item loop. The aggroHeroFound test below
            // leaves the hero loop.
            foreach(Item item in list[i].heroData.AllEquipment())
            {
                if (item.PrefixAggroBonus() > 0 && PrimaryData.Rand.NextDouble() < 0.5)
                {
                    aggroHeroFound = true;
                    livingHeroIndex = i;
                    break;
                }
            }
            if (list[i].heroData.HasPassive("Machine, Iron Will") && PrimaryData.Rand.NextDouble()<0.5)
            {
                aggroHeroFound = true;
                livingHeroIndex = i;
                break;
            }
            if (aggroHeroFound)
                break;
        }
        if (!aggroHeroFound)
            livingHeroIndex = PrimaryData.Rand.Next(list.Count);

        // Attraction re-rolls the target uniformly, which can land on the same hero again.
        if (list[livingHeroIndex].heroData.HasPassive("Attraction"))
            livingHeroIndex = PrimaryData.Rand.Next(list.Count);

		// A protecting hero takes the hit instead of an unprotected target. Only the first
		// protector in the list does this, and its protecting flag is used up.
		if (!(list [livingHeroIndex].protecting)) {
			for (int i = 0; i < list.Count; i++) {
				if (list [i].protecting) {
					TextScript.ShowExclamText ("PROTECTED!", Color.cyan, list [i].transform, list [i], null);
					livingHeroIndex = i;
					list [i].protecting = false;
					break;
				}
			}
		}

        // If the target does not dodge, a hero that reflects sends this enemy's own attack roll
        // back at it. Otherwise the damage lands after 0.5 seconds divided by the speed
        // multiplier.
        if (!Battle.livingHeroes()[livingHeroIndex].heroData.Dodged(Agility, 1))
        {
            if (Battle.livingHeroes()[livingHeroIndex].ReflectsDamage())
            {
                this.DamageEnemy(Attack(), element, Battle.livingHeroes()[livingHeroIndex]);
                TextScript.ShowExclamText("Reflected!", Color.cyan, Battle.livingHeroes()[livingHeroIndex].transform.Find("StatusImage").transform, Battle.livingHeroes()[livingHeroIndex]);
            }
            else
            {
                StartCoroutine(DamagePlayerAfterDelay(livingHeroIndex, 0.5f / PrimaryData.SpeedMultiplier));
            }
        }
        else
            TextScript.ShowExclamText("Dodged!", Color.cyan, Battle.livingHeroes()[livingHeroIndex].StatusImageTransform, Battle.livingHeroes()[livingHeroIndex]);

        // Attacks all heroes
        if (name.Contains("Dragon") || name.Contains("Sea Drake"))
        {
            // Each of the other living heroes gets its own dodge check.
            for (int i = 0; i < Battle.livingHeroes().Count(); i++)
            {
                if (i != livingHeroIndex)
                {
                    if (!Battle.livingHeroes()[i].heroData.Dodged(Agility, 1))
                    { 
                        StartCoroutine(DamagePlayerAfterDelay(i, 0.5f / PrimaryData.SpeedMultiplier));
                    }
                    else
                    {
                        TextScript.ShowExclamText("Dodged!", Color.cyan, Battle.livingHeroes()[i].transform.Find("StatusImage").transform, Battle.livingHeroes()[i]);
                        SoundEffectScript.PlayDodge();
                    }
                }
            }
        }
        // Attacks one other random hero
        else if (isMajorBoss && Battle.livingHeroes().Count() > 1)
        {
            // There are at least two heroes, so the re-roll loop always finds a hero other than
            // the main target.
            int randHero = PrimaryData.Rand.Next(list.Count);
            while (randHero == livingHeroIndex)
                randHero = PrimaryData.Rand.Next(list.Count);
            if (!Battle.livingHeroes()[randHero].heroData.Dodged(Agility, 1))
            {
                StartCoroutine(DamagePlayerAfterDelay(randHero, 0.5f / PrimaryData.SpeedMultiplier));
            }
            else
            {
                TextScript.ShowExclamText("Dodged!", Color.cyan, Battle.livingHeroes()[randHero].transform.Find("StatusImage").transform, Battle.livingHeroes()[randHero]);
                SoundEffectScript.PlayDodge();
            }
        }

		// The attack animation depends on which party slot the main target fills. Any hero that is
		// not hero1, hero2 or hero3 uses the fourth trigger.
		int indexOfHero = 0;
		if (Battle.livingHeroes () [livingHeroIndex].heroData == PrimaryData.hero1) {
			indexOfHero = 0;
		} else if (Battle.livingHeroes () [livingHeroIndex].heroData == PrimaryData.hero2) {
			indexOfHero = 1;
		} else if (Battle.livingHeroes () [livingHeroIndex].heroData == PrimaryData.hero3) {
			indexOfHero = 2;
		} else {
			indexOfHero = 3;
		}

		if (!PrimaryData.dataMode) {
			switch (indexOfHero) {
			case 0:
				gameObject.transform.GetComponent<Animator> ().SetTrigger ("Attack1");
				break;
			case 1:
				gameObject.transform.GetComponent<Animator> ().SetTrigger ("Attack2");
				break;
			case 2:
				gameObject.transform.GetComponent<Animator> ().SetTrigger ("Attack3");
				break;
			case 3:
				gameObject.transform.GetComponent<Animator> ().SetTrigger ("Attack4");
				break;
			}
		}
        
        // Deadly Stare
        if(Battle.livingHeroes()[livingHeroIndex].hasDeadlyStare)
        {
            // Base chance 0.925, halved for a mini boss and quartered for a major boss, or 0.925 ×
            // 0.125 ≈ 0.116 if both. The stare is used up after this one try, whether it landed or
            // not.
            float inflictChance = 0.925f;
            if(isMiniBoss)
            {
                inflictChance *= 0.5f;
            }
            if(isMajorBoss)
            {
                inflictChance *= 0.25f;
            }
            if (!StatusEffectResisted(1, inflictChance))
            {
                AddStatusEffect(1);
                TextScript.ShowTempLabel("Deadly Stare!", 1.25f);
            }
            Battle.livingHeroes()[livingHeroIndex].hasDeadlyStare = false;
        }

        // Spore cloud lives on.
        foreach (HeroScript hs in Battle.livingHeroes())
        {
            // Spores are not used up, so every living hero that has them rolls on every turn of
            // this enemy.
            if (hs.hasSpores)
            {
                float inflictChance = 0.43f;
                if (isMiniBoss)
                {
                    inflictChance *= 0.5f;
                }
                if (isMajorBoss)
                {
                    inflictChance *= 0.25f;
                }

                // The cube root of Spirit over 100 is added after the boss scaling. Spirit 1000
                // adds about 0.10, so a normal enemy faces roughly 0.53.
                inflictChance += (float)(Math.Pow(hs.heroData.Spirit().toDouble(),0.333) / 100.0);
                
                if (!StatusEffectResisted(2, inflictChance))
                {
                    AddStatusEffect(2);
                    TextScript.ShowTempLabel("Spores!", 1.25f);
                }
            }
        }

		// Every full turn ends by scheduling the next one after 1 second divided by the speed
		// multiplier.
		StartCoroutine(Battle.NextTurnAfterTime(1f / PrimaryData.SpeedMultiplier));
	}

    void SetHealthBar()
    {
        // weird bugs where the enemy is destroyed but this is still called
        if (this == null)
            return;

        // Negative health is clamped to zero so the bar width and text never go below zero.
        if (!currentHealth.IsGreaterThanOrEqualTo(0))
        {
            currentHealth = new IdleNumber(0);
        }
        float pctRemaining = (float)(currentHealth.toDouble() / maxHealth.toDouble());
		if (healthBar == null) {
			healthBar = gameObject.transform.Find ("ImageEnemyHealth").transform.Find ("HealthBar").gameObject;
		}
        // Just show the health because it's brutal otherwise
        if (healthText == null)
        {
            // Unlike SetElement, this only checks "He Knows", not analysis mode.
            foreach(HeroData hd in PrimaryData.HeroList())
            {
                if (hd.HasPassive("He Knows"))
                {
                    gameObject.transform.Find("ImageEnemyHealth").transform.Find("HealthText").gameObject.SetActive(true);
                }
            }

            healthText = gameObject.transform.Find("ImageEnemyHealth").transform.Find("HealthText").gameObject;
        }

		// The bar's width follows the fraction of health left, and its height stays 9 pixels.
		healthBar.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(hbarMaxPixels * pctRemaining, 9f);
		healthText.transform.GetComponent<Text>().text = this.currentHealth.StringVersionC() + "/" + this.maxHealth.StringVersionC() + " HP";

		// With no status effects the icon goes back to the element sprite, its alpha fades with
		// health, and the bar is re-tinted with the element color.
		if (statusEffects.Count == 0) {
			gameObject.transform.Find("ElementImage").transform.GetComponent<Image>().sprite = element.Image();
			Color c = element.color ();
			gameObject.transform.Find("ImageEnemyHealth").transform.Find("HealthBar").transform.GetComponent<Image>().color = new Color(c.r, c.g, c.b, 0.8f);
			gameObject.transform.Find("ElementImage").transform.GetComponent<Image>().color = new Color(c.r, c.g, c.b, (float)(this.currentHealth.toDouble() / this.maxHealth.toDouble()));
		}
    }

    /// <summary>
    /// Healing is capped at the missing health. For example, max 100, current 80 and heal 50
    /// restores 20 and shows "+20". The number's animation speed and its lifetime both scale with
    /// the speed multiplier: at multiplier 2 the speed is 0.33 and the number is removed after 1.5
    /// seconds.
    /// </summary>
    public void HealEnemy(IdleNumber amount)
    {
        IdleNumber remainingDamage = new IdleNumber(this.maxHealth);
        remainingDamage.SubtractNumber(this.currentHealth);
        if (amount.IsGreaterThanOrEqualTo(remainingDamage))
        {
            amount = new IdleNumber(remainingDamage);
        }
		GameObject healNum = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("DamagePrefab"));
		healNum.transform.Find("Text").GetComponent<Text>().color = new Color(0f, 255f, 0f, 1f);
		healNum.transform.Find("Text").transform.GetComponent<Text>().text = "+" + amount.StringVersionC();

		healNum.transform.SetParent(gameObject.transform, false);
		healNum.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
		healNum.GetComponent<Animator>().speed = 0.33f * PrimaryData.SpeedMultiplier/2;
		UnityEngine.Object.Destroy(healNum, 1.5f / (PrimaryData.SpeedMultiplier/2));
        currentHealth.AddNumber(amount);
        SetHealthBar();
    }

	public void setLoot (bool currentlyStealing){
        // On level 18 only a major boss drops anything. Its reward is chosen by
        // PrimaryData.timesDimensionWarped: specific counts give fixed items, and other counts
        // fall through to rules based on the last digit. Every other enemy on this level gets no
        // loot, and the method returns before the normal drop logic.
        if (Level.level == 18)
        {
            if (isMajorBoss)
            {

                if (PrimaryData.timesDimensionWarped == 59)
                {
                    lootItem = new Item("Passive Skill Gem", string.Empty, "Firey Breath II", Color.white, 1000, 0);
                }
                else if (PrimaryData.timesDimensionWarped == 19)
                {
                    lootItem = new Item("Passive Skill Gem", string.Empty, "Fortification II", Color.white, 1000, 0);
                }
                else if (PrimaryData.timesDimensionWarped == 49)
                {
                    lootItem = new Item("Passive Skill Gem", string.Empty, "Spiritual Resonance II", Color.white, 1000, 0);
                }
                else if (PrimaryData.timesDimensionWarped == 39)
                {
                    lootItem = new Item("Passive Skill Gem", string.Empty, "Eyes on the Prize II", Color.white, 1000, 0);
                }
                else if (PrimaryData.timesDimensionWarped == 29)
                {
                    lootItem = new Item("Passive Skill Gem", string.Empty, "Pump Up II", Color.white, 1000, 0);
                }
                else if (PrimaryData.timesDimensionWarped == 69)
                {
                    lootItem = new Item("Passive Skill Gem", string.Empty, "Galloping II", Color.white, 1000, 0);
                }
                else if (PrimaryData.timesDimensionWarped == 9)
                {
                    lootItem = new Item("Passive Skill Gem", string.Empty, "Willpower II", Color.white, 1000, 0);
                }
                else if (PrimaryData.timesDimensionWarped == 99)
                {
                    lootItem = new Item("Passive Skill Gem", string.Empty, "Dimensional Manipulation II", Color.white, 1000, 0);
                }
                else if (PrimaryData.timesDimensionWarped == 89)
                {
                    lootItem = new Item("Passive Skill Gem", string.Empty, "Firey Breath III", Color.white, 1000, 0);
                }
                else if (PrimaryData.timesDimensionWarped == 199)
                {
                    lootItem = new Item("Passive Skill Gem", string.Empty, "Dimensional Manipulation III", Color.white, 1000, 0);
                }
                else if (PrimaryData.timesDimensionWarped == 24)
                {
                    lootItem = new Item("Excalibur II", string.Empty, string.Empty, Color.white, 1, 0);
                }
				else if (PrimaryData.timesDimensionWarped == 44)
				{
					lootItem = new Item("Dragon Claw", string.Empty, string.Empty, Color.white, 1, 0);
				}
				else if (PrimaryData.timesDimensionWarped == 64)
				{
					lootItem = new Item("Merlin's Wand", string.Empty, string.Empty, Color.white, 1, 0);
				}
				else if (PrimaryData.timesDimensionWarped == 84)
				{
					lootItem = new Item("Thor's Breastplate", string.Empty, string.Empty, Color.white, 2, 0);
				}
                else
                {
                    // Last digits 1, 3, 4, 6, 8 and 9 all give an ingot chosen by the same
                    // brackets of the warp count. The special counts above take priority.
                    if(PrimaryData.timesDimensionWarped % 10 == 1 || PrimaryData.timesDimensionWarped % 10 == 6)
                    {
                        if(PrimaryData.timesDimensionWarped < 5)
                            lootItem = new Item("Iron Ingot", string.Empty, string.Empty, Color.white, 600, 0);
                        else if (PrimaryData.timesDimensionWarped < 15)
                            lootItem = new Item("Steel Ingot", string.Empty, string.Empty, Color.white, 600, 0);
                        else if (PrimaryData.timesDimensionWarped < 25)
                            lootItem = new Item("Orichalcum Ingot", string.Empty, string.Empty, Color.white, 600, 0);
                        else
                            lootItem = new Item("Mithril Ingot", string.Empty, string.Empty, Color.white, 600, 0);
                    }
                    else if (PrimaryData.timesDimensionWarped % 10 == 2 || PrimaryData.timesDimensionWarped % 10 == 7 )
                    {
                        // Tier is clamped to 1–6. Integer division truncates toward zero. For
                        // example, 100 warps gives 1 + 60/20 = 4, 30 warps gives 1 + 0 = 1, and
                        // 160 warps gives 7, which is clamped to 6.
                        int tier = Math.Max(1, Math.Min(6, 1 + ((int)(PrimaryData.timesDimensionWarped - 40) / 20)));
                        if (PrimaryData.timesDimensionWarped < 10)
                            lootItem = new Item("Tablet of Brawn", string.Empty, string.Empty, Color.white, 601, 0) { tier = tier };
                        else if (PrimaryData.timesDimensionWarped < 20)
                            lootItem = new Item("Tablet of Luster", string.Empty, string.Empty, Color.white, 601, 0) { tier = tier };
                        else if (PrimaryData.timesDimensionWarped < 30)
                            lootItem = new Item("Ancient Tablet", string.Empty, string.Empty, Color.white, 601, 0) { tier = tier };
                        else
                            lootItem = new Item("Tablet of Ascension", string.Empty, string.Empty, Color.white, 601, 0) { tier = tier };
                    }
                    else if (PrimaryData.timesDimensionWarped % 10 == 3 || PrimaryData.timesDimensionWarped % 10 == 8)
                    {
                        if (PrimaryData.timesDimensionWarped < 5)
                            lootItem = new Item("Iron Ingot", string.Empty, string.Empty, Color.white, 600, 0);
                        else if (PrimaryData.timesDimensionWarped < 15)
                            lootItem = new Item("Steel Ingot", string.Empty, string.Empty, Color.white, 600, 0);
                        else if (PrimaryData.timesDimensionWarped < 25)
                            lootItem = new Item("Orichalcum Ingot", string.Empty, string.Empty, Color.white, 600, 0);
                        else
                            lootItem = new Item("Mithril Ingot", string.Empty, string.Empty, Color.white, 600, 0);
                    } else if (PrimaryData.timesDimensionWarped % 10 == 4 || PrimaryData.timesDimensionWarped % 10 == 9)
                    {
                        if (PrimaryData.timesDimensionWarped < 5)
                            lootItem = new Item("Iron Ingot", string.Empty, string.Empty, Color.white, 600, 0);
                        else if (PrimaryData.timesDimensionWarped < 15)
                            lootItem = new Item("Steel Ingot", string.Empty, string.Empty, Color.white, 600, 0);
                        else if (PrimaryData.timesDimensionWarped < 25)
                            lootItem = new Item("Orichalcum Ingot", string.Empty, string.Empty, Color.white, 600, 0);
                        else
                            lootItem = new Item("Mithril Ingot", string.Empty, string.Empty, Color.white, 600, 0);
                    } else if (PrimaryData.timesDimensionWarped % 10 == 5 || PrimaryData.timesDimensionWarped % 10 == 0)
                    {
                        int tier = Math.Max(1, Math.Min(6, 1 + ((int)(PrimaryData.timesDimensionWarped - 40) / 20)));
                        if(PrimaryData.timesDimensionWarped < 10)
                            lootItem = new Item("Tablet of the Magi", string.Empty, string.Empty, Color.white, 601, 0) { tier = tier};
                        else if (PrimaryData.timesDimensionWarped < 20)
                            lootItem = new Item("Tablet of Luster", string.Empty, string.Empty, Color.white, 601, 0) { tier = tier };
                        else if (PrimaryData.timesDimensionWarped < 30)
                            lootItem = new Item("Ancient Tablet", string.Empty, string.Empty, Color.white, 601, 0) { tier = tier };
                        else
                            lootItem = new Item("Tablet of Ascension", string.Empty, string.Empty, Color.white, 601, 0) { tier = tier };
                    }
                    else
                    {
                        lootItem = null;
                    }
                }
            }
            else
            {
                lootItem = null;
            }
            return;
        }
        //Drops
        float zeroDropChance = 0.96f;
        // The no-drop chance starts at 0.96 and goes down by each living hero's loot modifier, but
        // never below 0.88. That means at most a 12% drop chance before diminishing returns.
        foreach(HeroData h in PrimaryData.HeroList())
        {
            if (h.IsAlive())
                zeroDropChance -= h.LootChanceModifier();
        }
        if (zeroDropChance < 0.88f )
            zeroDropChance = 0.88f;
        //Diminishing returns on loot chance per 15 items
        double itemsFoundThisRun = PrimaryData.currentRunCommon.Count() + PrimaryData.currentRunRare.Count() + PrimaryData.CurrentRunLegendary.Count();
        // Each full 15 items found this run beyond the first 15 cuts the drop chance by a quarter.
        // 20 items makes one pass, and 30 items also makes just one (30 > 15, then 15 is not >
        // 15). For example, a 12% drop chance becomes 9%, so the no-drop chance is 0.91.
        while(itemsFoundThisRun > 15)
        {
            itemsFoundThisRun -= 15;
            zeroDropChance = 1 - ((1 - zeroDropChance) * 0.75f);
        }

        if (currentlyStealing == true)
        {
            // When stealing, a drop is certain, as long as an item tier is reached below.
            zeroDropChance = 0f;
        }
        // Mini and major bosses skip the no-drop roll, so they always produce an item here.
        if (!isMiniBoss && !isMajorBoss && PrimaryData.Rand.NextDouble() < zeroDropChance)
        {
            lootItem = null;
            return;
        }
        double rewardTierRand = PrimaryData.Rand.NextDouble();
        double bonusLevel = 0;
        if(isMajorBoss)
        {
            //At least common-level gear, and difficulty grows by level
            rewardTierRand = PrimaryData.Rand.NextDouble() * 0.2f + 0.8f;
            bonusLevel = enemyLevel;

            // On a Malus, these timeline checks replace the random item with a fixed one and
            // return early.
            if (name.Contains("Malus") && AlternateTimeline.HasTimeline(6))
            {
                Item newItem = new Item("Gizzard Girdle", string.Empty, string.Empty, Color.white, 500, 0);
                lootItem = newItem;
                return;
            }
            else if (name.Contains("Malus") && AlternateTimeline.HasTimeline(7))
            {
                Item newItem = new Item("Ring of Destiny", string.Empty, string.Empty, Color.white, 500, 0);
                lootItem = newItem;
                return;
            }
            else if (name.Contains("Malus") && AlternateTimeline.HasTimeline(11) && AlternateTimeline.HasTimeline(13))
            {
                Item newItem = new Item("Mana Master's Ring", string.Empty, string.Empty, Color.white, 500, 0);
                lootItem = newItem;

                return;
            }

        }
        // Each living hero with Lucky Looter adds 0.033 and each with Spirit of the Season adds
        // 0.025, before the temple treasure multiplier is applied.
        foreach(HeroScript hs in Battle.livingHeroes())
        {
            if(hs.heroData.HasPassive("Lucky Looter"))
            {
                rewardTierRand += 0.033;
            }
            if(hs.heroData.HasPassive("Spirit of the Season"))
            {
                rewardTierRand += 0.025;
            }
        }

        rewardTierRand *= 1 + TempleTimeScript.TreasureFind();

        // Below 0.75 gives rarity 0 at enemyLevel + 1, without the boss bonus. Below 0.95 gives
        // rarity 1, and anything else gives rarity 2. For example, a level-10 major boss rolling
        // 0.9 gets a rarity-1 item at level 21.
        if(rewardTierRand < 0.75)
        {
            lootItem = Item.RandomItem(enemyLevel + 1, 0);
        } else if (rewardTierRand < 0.95)
        {
            lootItem = Item.RandomItem(enemyLevel + 1 + bonusLevel, 1);
        }
        else
        {
            lootItem = Item.RandomItem(enemyLevel + 1 + bonusLevel, 2);
        }
        return;
    }

	/// <summary>
	/// A Frost Hawk dodges 90% of attempts before any agility math.
	/// </summary>
	public bool Dodged(IdleNumber attackingAgility, float attackingModifier){
        if (name == "Frost Hawk" && PrimaryData.Rand.NextDouble() < 0.9)
            return true;

        // The ratio (own Agility / 3) / attacker Agility is capped at 5, divided by the modifier,
        // and a stun cuts it to a fifth. The dodge chance is the result over 10. For example, 30
        // vs 20 agility gives 10/20 = 0.5, a 5% dodge. The cap limits the chance to 50%.
        double returnProb = Math.Min(5, (Agility.toDouble() / 3d) / attackingAgility.toDouble());
        double pctProb = returnProb / (attackingModifier);

        if (HasStatusEffect(1))
            pctProb *= 0.2;

        if(PrimaryData.Rand.NextDouble() < (pctProb / 10)) {
			return true;
		} else {
			return false;
		}
	}

    public void DamageEnemy(IdleNumber dmg, ElementalTrait e, HeroScript source)
    {
        // The name-based adjustments come first. A Water Crab takes 1 damage from traits 8, 2 and
        // 6, a Frost Hawk takes 1 damage from every other trait, and a Sea Drake takes half
        // damage.
        if (name == "Water Crab")
        {
            if (e.trait == 8 || e.trait == 2 || e.trait == 6)
                dmg = new IdleNumber(1);
        }
        else if (name == "Frost Hawk")
        {
            if (e.trait != 8 && e.trait != 2 && e.trait != 6)
                dmg = new IdleNumber(1);
        }
        else if (name == "Sea Viper")
        {

        }
        else if (name == "Sea Drake")
        {
            dmg.MultiplyBy(0.5);
        }


        // Unity's destroyed-object check. Delayed hits can arrive after the enemy's GameObject has
        // been destroyed.
        if (this == null)
            return;

        if (!done)
        {
            // For traits 2 and 6, each living hero with Mummy's Curse (as skill or gem) adds 25%
            // damage.
            float bonusDamage = 1;

            if(e.trait == 2 || e.trait == 6)
            {
                foreach(HeroScript h in Battle.livingHeroes())
                {
                    if(h.heroData.SkillB.skillname.Contains("Mummy's Curse") || h.heroData.GemSkillName().Contains("Mummy's Curse"))
                    {
                        bonusDamage += 0.25f;
                    }
                }
            }
            // For example, 200 damage with an element modifier of 1.5 and one Mummy's Curse on
            // trait 2 gives 200 × 1.5 × 1.25 = 375. If this enemy resists that trait, it becomes
            // 37.5.
            IdleNumber dmgNew = new IdleNumber(dmg.toDouble() * e.AttackModifierAgainst(element) * bonusDamage);
			if (resistedElements.Contains (e.trait)) {
				UnityEngine.Debug.Log ("RESISTED");
				dmgNew = new IdleNumber(dmgNew.toDouble() * 0.1);
				TextScript.ShowTempLabel("Element Resisted!", 0.75f);
				TextScript.ShowExclamText("RESISTED!", Color.white, this.transform, null, this);
			} 
			if(!Settings.HideDamage && !PrimaryData.dataMode)
				TextScript.ShowDamage(dmgNew.StringVersionC(), e.color(), gameObject.transform);
            showHitAnimation();
            if (source != null)
            {
                Stats.CheckHighDamage(dmgNew.toDouble(), source.heroData.characterName + ", Lv. " + source.heroData.Level + " " + source.heroData.characterClass);
            }
            // The damage shown on screen is the value before clamping. Only the subtraction is
            // limited to the health that is left.
            bool kill = false;
            if (dmgNew.IsGreaterThanOrEqualTo(this.currentHealth))
            {
                dmgNew = new IdleNumber(this.currentHealth);
                kill = true;
            }
            currentHealth.SubtractNumber(new IdleNumber(dmgNew));
            // Health below 1 counts as dead, even if a fraction remains.
            if (!currentHealth.IsGreaterThanOrEqualTo(1) || kill)
            {
                currentHealth = new IdleNumber(0);
                Stats.TotalKills++;

                SetHealthBar();
                // Set after the final redraw. From here on, clicks and any further DamageEnemy
                // calls for this enemy are ignored.
                this.done = true;
                gameObject.transform.Find("Shadow").gameObject.SetActive(false);

                //Killing sound
                if (isMiniBoss || isMajorBoss)
                {
					// A boss stays on screen for 5.25 seconds divided by the speed multiplier, and
					// a major boss also hides the level panel's ButtonLeft. A normal enemy is
					// removed after a fixed 0.5 seconds.
					if(!PrimaryData.dataMode)
						gameObject.transform.GetComponent<Animator>().SetTrigger("KillBoss");
					UnityEngine.Object.Destroy(gameObject, 5.25f / PrimaryData.SpeedMultiplier);
                    SoundEffectScript.PlayBossKilled();
                    if (isMajorBoss) {
                        GameObject.Find("ImageLevelPanel").transform.Find("ButtonLeft").gameObject.SetActive(false);
                    }
                }
                else
                {
					if(!PrimaryData.dataMode)
						gameObject.transform.GetComponent<Animator>().SetTrigger("Kill");
					UnityEngine.Object.Destroy(gameObject, 0.5f);
                    SoundEffectScript.PlayEnemyKilled();
                }

                // Time mana is scaled by timeline, statue and resource multipliers, and by the
                // product of every hero's TMMultiplier, dead heroes included. For example, 100
                // base time mana with all factors at 1 becomes 120 with a smashed pumpkin and 240
                // at Christmas as well.
                PrimaryData._currentRunAscensionTokens.AddNumber(ascensionTokens);
                double hpMultiplier = 1;
                foreach(HeroScript h in Battle.heroes)
                {
                    hpMultiplier *= h.heroData.TMMultiplier();
                }
                timeMana = new IdleNumber(timeMana.toDouble() * AlternateTimeline.TMModifiers() * TempleTimeScript.TMMultiplier(PrimaryData.StatueLevelGPM) * hpMultiplier * PrimaryData.ResourceMultiplier);
                if(PumpkinSmashed)
                {
                    timeMana = new IdleNumber(timeMana.toDouble() * 1.2);
                    gems = new IdleNumber(gems.toDouble() * 1.2);
                    pumpkins *= 1.2;
                    gold = new IdleNumber(gold.toDouble() * 1.2);
                }
                if(IdleTime.IsChristmas())
                {
                    pumpkins *= 2;
                    // Gold is scaled here, but it is only paid out below when no item drops.
                    gold.MultiplyBy(2);
                    gems.MultiplyBy(2);
                    timeMana.MultiplyBy(2);
                }
                PrimaryData.RunTMGained += timeMana.toDouble();
                PrimaryData._currentRunTimeMana.AddNumber(timeMana);
                PrimaryData._currentRunGems.AddNumber(gems);
                // The seasonal total is created on first use.
                if (PrimaryData._currentRunSeasonal == null)
                    PrimaryData._currentRunSeasonal = new IdleNumber(0);
                PrimaryData._currentRunSeasonal.AddNumber(pumpkins);
                // The first kill that yields at least 1 time mana raises this flag, as long as the
                // rebirth story has not been shown yet.
                if (timeMana.IsGreaterThanOrEqualTo(1) && !StoryScript.RebirthStoryShown)
                    TownScript.firstRebirthPoints = true;



				// Loot VVV
				setLoot (false);
				// No item means a gold payout. Each living hero first adds its flat bonus and then
				// applies its multiplier, so the order of heroes matters. For example, with 100
				// gold, hero A (+10, ×1.5) followed by hero B (+0, ×2) gives 330, while the
				// reverse order gives 315.
				if (lootItem == null) {
					if (!PrimaryData.dataMode) 
					{
						// The first use instantiates a template from the resource and keeps it in
						// the static field. Each later kill clones that template.
						if (lootPrefab == null)
							lootPrefab = (UnityEngine.GameObject)Instantiate (Resources.Load ("LootAnimationPrefab"));
						GameObject lootScript = UnityEngine.Object.Instantiate (lootPrefab);
						lootScript.transform.SetParent (GameObject.Find ("Canvas").transform, false);
						lootScript.transform.position = gameObject.transform.position;
						lootScript.GetComponent<Animator> ().speed = PrimaryData.SpeedMultiplier * 0.8f;
						UnityEngine.Object.Destroy (lootScript, 2.5f/PrimaryData.SpeedMultiplier);
					}
					IdleNumber goldFound = new IdleNumber (gold);
					foreach (HeroScript h in Battle.livingHeroes()) {
						goldFound.AddNumber (h.heroData.FlatGoldBonus ());
						goldFound.MultiplyBy (h.heroData.GoldMultiplier ());
					}

					goldFound = new IdleNumber (goldFound.toDouble () * TempleTimeScript.StatueGoldMultiplier (PrimaryData.StatueLevelGold) * PrimaryData.ResourceMultiplier);
					PrimaryData.AddBattleGold (goldFound);
					PrimaryData.RunGPGained += goldFound.toDouble();
				} else {
					if (lootChestPrefab == null)
						lootChestPrefab = (UnityEngine.GameObject)Instantiate (Resources.Load ("ChestLootPrefab"));
					GameObject lootScript = UnityEngine.Object.Instantiate (lootChestPrefab);
					if (rareChestSprite == null) {
						rareChestSprite = Resources.Load<Sprite> ("Icons/Chest 2") as Sprite;
						legendaryChestSprite = Resources.Load<Sprite> ("Icons/Chest 3") as Sprite;
					}
					// Rarity 1 uses the rare chest, rarity 2 or 3 the legendary chest, and any
					// other rarity the default sprite. Each item also joins a run list, and those
					// lists feed the diminishing-returns count in setLoot.
					if (lootItem.rarity == 1) {
						lootScript.transform.Find ("Image").transform.GetComponent<Image> ().sprite = rareChestSprite;
						PrimaryData.currentRunRare.Add (lootItem);
					} else if (lootItem.rarity == 2 || lootItem.rarity == 3) {
						lootScript.transform.Find ("Image").transform.GetComponent<Image> ().sprite = legendaryChestSprite;
						PrimaryData.CurrentRunLegendary.Add (lootItem);
					} else {
						PrimaryData.currentRunCommon.Add (lootItem);
					}
					if (!PrimaryData.dataMode) {
						lootScript.transform.SetParent (GameObject.Find ("Canvas").transform, false);
						lootScript.transform.position = gameObject.transform.position;
						lootScript.GetComponent<Animator> ().speed = PrimaryData.SpeedMultiplier;
					}
					// The chest object is destroyed on the same timer whether or not it was placed
					// on the canvas.
					UnityEngine.Object.Destroy (lootScript, 1.5f/PrimaryData.SpeedMultiplier);
					PrimaryData.SetResourceText ();
				}

                PrimaryData.RunEnemiesKilled++;
                if (!AlternateTimeline.HasTimeline(11)) {
					foreach(HeroScript h in Battle.livingHeroes()){


						// Each living hero gets max(1, xpReward × XP multiplier × statue
						// multiplier ÷ living heroes). For example, 2 × 1.5 × 1 ÷ 3 = 1. The floor
						// applies before effect 10 adds 40% and timeline 13 doubles the result.
						// Timeline 11 gives no XP at all.
						IdleNumber xpFound = new IdleNumber(Math.Max(1, xpReward * h.heroData.XPMultiplier() * TempleTimeScript.StatueXPMultiplier(PrimaryData.StatueLevelXP) / Battle.livingHeroes().Count));
						if(h.hasStatusEffect(10)){
							xpFound.AddNumber(xpFound.toDouble()*0.4);
						}
						if (AlternateTimeline.HasTimeline(13)) {
							xpFound.MultiplyBy(2);
						}
						h.heroData.currentRunXP.AddNumber (xpFound);
						PrimaryData.RunXPGained += xpFound.toDouble();   
                    }
                }

                // Once every enemy is done, the battle moves to state 6 and every hero, living or
                // not, ends its turn.
                if (Battle.enemies.Where(x => !x.done).Count() == 0) {
                    Battle.CurrentState = 6;
                    foreach(HeroScript h in Battle.heroes)
                    {
                        h.EndTurn();
                    }
                }
            }
            else
            {
                // A hit that does not kill only redraws the bar and text.
                SetHealthBar();
            }
        }
    }

    // For weapons that take loot
    public void GetLoot()
    {
        // GetLoot calls setLoot with stealing true, so normal enemies always yield an item. On
        // level 18, though, non-boss enemies set lootItem to null, and then nothing is taken.
        setLoot(true);
        if (lootItem == null) return;
        // Unlike the kill path, this loads the prefab and chest sprites from Resources on every
        // call instead of using the static caches.
        GameObject lootScript = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("ChestLootPrefab") as GameObject);
        if (lootItem.rarity == 1)
        {
            lootScript.transform.Find("Image").transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("Icons/Chest 2") as Sprite;
			PrimaryData.currentRunRare.Add (lootItem);
        }
        else if (lootItem.rarity == 2)
        {
            lootScript.transform.Find("Image").transform.GetComponent<Image>().sprite = Resources.Load<Sprite>("Icons/Chest 3") as Sprite;
            PrimaryData.CurrentRunLegendary.Add(lootItem);
        }
        else
        {
			PrimaryData.currentRunCommon.Add(lootItem);
        }
        lootScript.transform.SetParent(GameObject.Find("Canvas").transform, false);
        lootScript.transform.position = gameObject.transform.position;
		lootScript.GetComponent<Animator>().speed = PrimaryData.SpeedMultiplier;
		UnityEngine.Object.Destroy(lootScript, 1.5f/PrimaryData.SpeedMultiplier);
        PrimaryData.SetResourceText();
    }

	void Update(){
		secondsSinceExclamText += Time.deltaTime;
		// Clears the text once two seconds have passed since it was shown.
		if (secondsSinceExclamText >= 0 && secondsSinceExclamText > 2) {
			ExclamText.text = String.Empty;
			secondsSinceExclamText = -1;
		}
		timeSinceEntered += Time.deltaTime;
	}
}

using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A hero in battle (prefab Characters/Hero1). Mana grows by one each turn; the class skill
/// needs a full bar.
/// </summary>
public class HeroScript : MonoBehaviour
{
    public const int MaxMana = 3;

    public HeroData heroData;
    public List<StatusEffect> statusEffects = new List<StatusEffect>();
    public Transform StatusImageTransform;
    public bool buttonsOn, hasDied, protecting, reflecting, hasDeadlyStare, hasSpores;
    public int hydraHeads = 1;
    public int mana;
    private Text healthText, manaText;

    public void init(HeroData hero)
    {
        heroData = hero;
        hydraHeads = 1;
        StatusImageTransform = transform.Find("StatusImage");
        healthText = transform.Find("HealthText").GetComponent<Text>();
        manaText = transform.Find("ManaText").GetComponent<Text>();
        // A fresh battle starts at full health; a battle loaded from a save keeps its health.
        if (!PrimaryData.loadedInBattle)
            heroData.Refresh();
        transform.Find("HeroImage").GetComponent<Image>().sprite = Resources.LoadAll<Sprite>("Characters/PrimarySheets/" + hero.spriteSheetName)[0];
        SetButtons(false);
        SetStatusImage();
        SetTexts();
    }

    private void SetTexts()
    {
        healthText.text = heroData.currentHealth.StringVersionC() + "/" + heroData.maxHealth.StringVersionC();
        manaText.text = mana + "/" + MaxMana;
    }

    private void SetButtons(bool on)
    {
        buttonsOn = on;
        transform.Find("SkillButton").gameObject.SetActive(on);
        transform.Find("ItemButton").gameObject.SetActive(on);
        transform.Find("ItemFrame").gameObject.SetActive(on);
    }

    /// <summary>
    /// Starts a manual turn: state 2, the buttons, and one ConsumableItemScript in the ItemFrame
    /// per consumable in the inventory. Pressing an enemy then attacks it (EnemyScript).
    /// </summary>
    public void ShowButtons()
    {
        Battle.CurrentState = 2;
        Battle.usingSkill = false;
        Battle.usingItem = false;
        SetButtons(true);
        Transform frame = transform.Find("ItemFrame");
        foreach (Transform old in frame)
            Destroy(old.gameObject);
        foreach (Item item in InventoryScript.inventory.Where(i => i.IsConsumable()))
        {
            GameObject button = new GameObject("ConsumableItem");
            button.transform.SetParent(frame, false);
            button.AddComponent<ConsumableItemScript>().SetItem(item, this);
        }
    }

    /// <summary>
    /// Hiding the buttons of a manual turn in progress ends that turn: every press path
    /// (attack, skill, targeted item) hides them exactly once per action.
    /// </summary>
    public void HideButtons()
    {
        bool acting = buttonsOn;
        SetButtons(false);
        if (acting)
            StartCoroutine(Battle.NextTurnAfterTime(1f / PrimaryData.SpeedMultiplier));
    }

    // Stops acting without ending a turn (escape, level change, all enemies done).
    public void EndTurn()
    {
        SetButtons(false);
    }

    public bool SkillReady()
    {
        return heroData.Skill != null && SkillScript.isActiveSkill(heroData.Skill.skillname) && mana >= MaxMana;
    }

    /// <summary>
    /// The skill button: a targeted skill waits for an enemy press (state 0), any other is used
    /// at once.
    /// </summary>
    public void ClickSkill()
    {
        if (!buttonsOn || Battle.CurrentHero != this || Battle.CurrentState != 2)
            return;
        if (!SkillReady())
        {
            TextScript.ShowTempLabel("Not enough mana!", 1f);
            return;
        }
        Battle.skillBeingUsed = heroData.Skill;
        if (heroData.Skill.CanTargetEnemy())
        {
            Battle.usingSkill = true;
            Battle.CurrentState = 0;
        }
        else
        {
            Battle.CurrentState = 5;
            heroData.Skill.Process(null);
            HideButtons();
        }
    }

    /// <summary>
    /// Uses the skill when the AI allows it and it is ready, else attacks the weakest living
    /// enemy with every attack the hero has, then ends the turn.
    /// </summary>
    public void AITurn()
    {
        Battle.usingSkill = false;
        List<EnemyScript> foes = Battle.livingEnemies();
        if (foes.Count > 0)
        {
            EnemyScript target = foes.OrderBy(e => e.currentHealth.toDouble()).First();
            if (heroData.ai.UseSkill && SkillReady())
                heroData.Skill.Process(target);
            else
            {
                // As EnemyScript.mouseEntered: Quick Strike +1, Cerberus' Collar +2, +1 per extra
                // hydra head; Massive weapons hit every living enemy.
                int attacks = hydraHeads + (heroData.weapon != null && heroData.weapon.Name().Contains("Quick Strike") ? 1 : 0)
                    + (heroData.helmet != null && heroData.helmet.Name().Contains("Cerberus' Collar") ? 2 : 0);
                bool massive = heroData.weapon != null && heroData.weapon._prefix.StartsWith("Massive");
                for (int i = 0; i < attacks; i++)
                    foreach (EnemyScript e in massive ? Battle.livingEnemies() : new List<EnemyScript> { target })
                        Attack(e);
            }
        }
        StartCoroutine(Battle.NextTurnAfterTime(1f / PrimaryData.SpeedMultiplier));
    }

    /// <summary>
    /// One hit: the hero's attack within 90-110% (each weaken stack halves the spread again),
    /// halved under a curse, unless the enemy dodges.
    /// </summary>
    public void Attack(EnemyScript target, double multiplier = 1)
    {
        if (target == null || target.done)
            return;
        if (!PrimaryData.dataMode)
            GetComponent<Animator>().SetTrigger("Attack");
        if (target.Dodged(heroData.Agility(), 1))
        {
            TextScript.ShowExclamText("Dodged!", Color.cyan, target.transform, null, target);
            SoundEffectScript.PlayDodge();
            return;
        }
        double attack = heroData.TotalCurrentAttack().toDouble() * multiplier;
        double spread = attack * 0.2;
        int weakened = statusEffects.Count(s => s.effectNumber == 7);
        if (weakened > 0)
            spread /= weakened * 2;
        double dmg = attack * 0.9 + PrimaryData.Rand.NextDouble() * spread;
        if (hasStatusEffect(12))
            dmg /= 2;
        target.DamageEnemy(new IdleNumber(Math.Max(1, dmg)), heroData.element, this);
    }

    /// <summary>
    /// An enemy's hit: the element matchup applies, defence D keeps 100 / (100 + D) of it, at
    /// least 1. showDamage shows the number.
    /// </summary>
    public void DamageHero(IdleNumber damage, ElementalTrait element, bool showDamage)
    {
        if (hasDied || PrimaryData.CHEAT_INVUL)
            return;
        double dmg = damage.toDouble() * element.AttackModifierAgainst(heroData.element) * 100 / (100 + heroData.Defense().toDouble());
        IdleNumber amount = new IdleNumber(Math.Max(1, dmg));
        if (showDamage && !Settings.HideDamage && !PrimaryData.dataMode)
            TextScript.ShowDamage(amount.StringVersionC(), Color.red, transform);
        if (!PrimaryData.dataMode)
            GetComponent<Animator>().SetTrigger("Hit");
        LoseHealth(amount);
    }

    private void LoseHealth(IdleNumber amount)
    {
        heroData.currentHealth.SubtractNumber(amount);
        if (!heroData.currentHealth.IsGreaterThanOrEqualTo(1))
        {
            heroData.currentHealth = new IdleNumber(0);
            hasDied = true;
            statusEffects.Clear();
            SetStatusImage();
            GetComponent<Animator>().SetTrigger("Death");
            HideButtons();
        }
        SetTexts();
    }

    public void Heal(IdleNumber amount)
    {
        if (hasDied)
            return;
        heroData.currentHealth.AddNumber(amount);
        if (heroData.currentHealth.IsGreaterThanOrEqualTo(heroData.maxHealth))
            heroData.currentHealth = new IdleNumber(heroData.maxHealth);
        SetTexts();
    }

    /// <summary>
    /// Start of the hero's turn: +1 mana, then each effect ages and may wear off; stun loses the
    /// turn, poison takes 9% of max health a stack (at most 50%). Returns whether the hero acts.
    /// </summary>
    public bool BeginTurn()
    {
        mana = Math.Min(MaxMana, mana + 1);
        bool stunned = false;
        double poison = 0;
        for (int i = 0; i < statusEffects.Count; i++)
        {
            statusEffects[i].AddTurn();
            if (PrimaryData.Rand.NextDouble() < statusEffects[i].RemovalChance())
            {
                statusEffects.RemoveAt(i--);
                TextScript.ShowExclamText("RECOVERED!", Color.white, StatusImageTransform, this);
            }
            else if (statusEffects[i].effectNumber == 1)
                stunned = true;
            else if (statusEffects[i].effectNumber == 2)
                poison += 0.09;
        }
        SetStatusImage();
        if (stunned)
            TextScript.ShowExclamText("STUNNED!", Color.yellow, StatusImageTransform, this);
        if (poison > 0)
        {
            TextScript.ShowExclamText("POISONED!", Color.green, StatusImageTransform, this);
            LoseHealth(new IdleNumber(Math.Max(1, heroData.maxHealth.toDouble() * Math.Min(0.5, poison))));
        }
        SetTexts();
        return !stunned && !hasDied;
    }

    public void AddStatusEffect(StatusEffect se)
    {
        if (hasDied)
            return;
        statusEffects.Add(se);
        TextScript.ShowExclamText(se.EffectName() + "!", se.color(), StatusImageTransform, this);
        SetStatusImage();
    }

    public bool hasStatusEffect(int effectNumber)
    {
        return statusEffects.Exists(s => s.effectNumber == effectNumber);
    }

    // The newest effect's icon; clear (not hidden, texts are shown on it) when there is none.
    private void SetStatusImage()
    {
        Image image = StatusImageTransform.GetComponent<Image>();
        image.sprite = statusEffects.Count > 0 ? statusEffects.Last().Image() : null;
        image.color = statusEffects.Count > 0 ? Color.white : Color.clear;
    }

    public bool ReflectsDamage()
    {
        return reflecting;
    }

    // The skills' flags last one stage.
    public void SetPerBattleItemsFalse()
    {
        protecting = false;
        reflecting = false;
        hasDeadlyStare = false;
        hasSpores = false;
    }
}

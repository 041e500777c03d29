using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// A hero's skill by name. Active skills (ActiveSkills) are used in battle through Process;
/// every other name is a passive that HeroData.HasPassive compares.
/// </summary>
public class SkillScript
{
    // Power Strike, Time Stop and Protect are the class skills of classes 0, 18 and 1000; the
    // others set the flags EnemyScript reads (deadly stare, spores, taunt, reflect).
    static readonly string[] ActiveSkills = { "Power Strike", "Time Stop", "Protect", "Deadly Stare", "Spore Cloud", "Taunt", "Reflect" };

    public string skillname;
    public bool WeaponSkill;
    private HeroData hero;

    public SkillScript(HeroData h, string skillName)
    {
        hero = h;
        skillname = skillName;
    }

    public static bool isActiveSkill(string skillName)
    {
        return Array.IndexOf(ActiveSkills, skillName) >= 0;
    }

    public bool CanTargetEnemy()
    {
        return skillname == "Power Strike" || skillname == "Time Stop";
    }

    /// <summary>
    /// Spends the user's mana and applies the effect: Power Strike hits for double damage, Time
    /// Stop stuns the target, the others mark the user. The caller ends the turn.
    /// </summary>
    public void Process(EnemyScript target)
    {
        HeroScript user = Battle.heroes.First(h => h.heroData == hero);
        user.mana = 0;
        TextScript.ShowExclamText(skillname + "!", Color.white, user.StatusImageTransform, user);
        switch (skillname)
        {
            case "Power Strike":
                user.Attack(target, 2);
                break;
            case "Time Stop":
                if (target != null && !target.done)
                    target.AddStatusEffect(1);
                break;
            case "Protect":
                user.protecting = true;
                break;
            case "Deadly Stare":
                user.hasDeadlyStare = true;
                break;
            case "Spore Cloud":
                user.hasSpores = true;
                break;
            case "Taunt":
                user.AddStatusEffect(new StatusEffect(14));
                break;
            case "Reflect":
                user.reflecting = true;
                break;
        }
    }
}

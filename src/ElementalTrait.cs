using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An element: 1 physical (also bleed and spikes), 2 magic, 3 dark, 4 lightning, 6 fire,
/// 7 nature (also poison), 8 water.
/// </summary>
public class ElementalTrait
{
    public int trait;

    static readonly Color[] Colors = {
        Color.white, new Color(0.85f, 0.85f, 0.85f), new Color(0.7f, 0.4f, 1f), new Color(0.45f, 0.25f, 0.55f),
        new Color(1f, 0.9f, 0.2f), Color.white, new Color(1f, 0.45f, 0.1f), new Color(0.3f, 0.8f, 0.3f), new Color(0.25f, 0.55f, 1f)
    };
    // (attacker, defender) pairs where the attacker deals 1.5x; the reverse pair deals 0.75x.
    static readonly HashSet<(int, int)> Strong = new HashSet<(int, int)> { (6, 7), (7, 8), (8, 6), (4, 8), (2, 3), (3, 2) };

    public ElementalTrait(int trait)
    {
        this.trait = trait;
    }

    public double AttackModifierAgainst(ElementalTrait defender)
    {
        if (Strong.Contains((trait, defender.trait)))
            return 1.5;
        return Strong.Contains((defender.trait, trait)) ? 0.75 : 1.0;
    }

    public Color color()
    {
        return Colors[trait];
    }

    public Sprite Image()
    {
        return Resources.Load<Sprite>("Icons/Element" + trait);
    }
}

using UnityEngine;

/// <summary>
/// A status effect on a hero or an enemy. Codes: 1 stun, 2 poison, 5 blood loss, 6 charm, 7
/// weaken, 10 wisdom (+40% XP), 12 curse (halves a hero's damage), 14 taunt.
/// </summary>
public class StatusEffect
{
    public int effectNumber;
    private int turns;

    public StatusEffect(int effect)
    {
        effectNumber = effect;
    }

    public void AddTurn()
    {
        turns++;
    }

    // A quarter more each turn: 25% after the first turn, certain after the fourth.
    public float RemovalChance()
    {
        return 0.25f * turns;
    }

    public string EffectName()
    {
        switch (effectNumber)
        {
            case 1: return "Stun";
            case 2: return "Poison";
            case 5: return "Blood Loss";
            case 6: return "Charm";
            case 7: return "Weaken";
            case 10: return "Wisdom";
            case 12: return "Curse";
            case 14: return "Taunt";
        }
        return "Effect " + effectNumber;
    }

    public Color color()
    {
        switch (effectNumber)
        {
            case 1: return Color.yellow;
            case 2: return Color.green;
            case 5: return Color.red;
            case 6: return new Color(1f, 0.4f, 0.7f);
            case 7: return Color.gray;
            case 10: return Color.cyan;
            case 12: return new Color(0.6f, 0.2f, 0.8f);
        }
        return Color.white;
    }

    public Sprite Image()
    {
        return Resources.Load<Sprite>("Icons/Status" + effectNumber);
    }
}

using UnityEngine;

/// <summary>
/// A hero's AI choices for Auto battles (read by HeroScript.AITurn). AIString keeps them as "11",
/// one digit per flag, so RebirthScript can carry them across SetClass.
/// </summary>
public class AISettings
{
    public bool UseSkill = true;
    public bool UsePotions = true;

    public string AIString()
    {
        return (UseSkill ? "1" : "0") + (UsePotions ? "1" : "0");
    }

    public void SetFromAIString(string s)
    {
        UseSkill = s.Length > 0 && s[0] == '1';
        UsePotions = s.Length > 1 && s[1] == '1';
    }
}

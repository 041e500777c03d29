using UnityEngine;

/// <summary>
/// A hero's AI choices for Auto battles (read by HeroScript.AITurn). AIString keeps them as
/// digits ("1" uses the skill), so RebirthScript can carry them across SetClass.
/// </summary>
public class AISettings
{
    public bool UseSkill = true;

    public string AIString()
    {
        return UseSkill ? "1" : "0";
    }

    public void SetFromAIString(string s)
    {
        UseSkill = s.StartsWith("1");
    }
}

using UnityEngine;
using UnityEngine.UI;

// A row of the Dimensional Gate's skill gem panel: one unlocked hero class.
public class SkillGemCharacterPrefabScript : MonoBehaviour
{
    /// <summary>
    /// Shows the class name and the two skills a gem can be made from (active and passive).
    /// </summary>
    public void SetCharacter(int classNum)
    {
        HeroData hero = new HeroData();
        hero.SetClass(classNum, false);
        transform.Find("TextName").GetComponent<Text>().text = hero.characterClass;
        transform.Find("TextSkills").GetComponent<Text>().text = "Active: " + hero.Skill.skillname + "\nPassive: " + hero.SkillB.skillname;
    }
}

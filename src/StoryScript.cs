/*
 * Shows story windows. InitText picks a title and text by index and sets that story's shown flag.
 * The static flags here are among the fields SaveData keeps, so they persist between sessions.
 */
using UnityEngine;
using UnityEngine.UI;

public class StoryScript : MonoBehaviour
{
    // [0] first tutorial (Tavern pointer), [4] first-run congratulations; the rest are spare slots.
    public static bool[] TutorialsShown;
    /// <summary>
    /// These are set by InitText, except the Rebirth flag, which nothing here sets.
    /// </summary>
    public static bool IntroStoryShown, RebirthStoryShown;
    public static bool Boss1StoryShown, Boss2StoryShown, Boss3StoryShown, Boss4StoryShown, Boss5StoryShown;

    /// <summary>
    /// The array is only created when null, so an array loaded from a save is kept. This must run
    /// before SetFirstTutorialsTrue, which indexes into it.
    /// </summary>
    public static void InitTutorials()
    {
        if (TutorialsShown == null)
            TutorialsShown = new bool[10];
    }

    public static void SetFirstTutorialsTrue()
    {
        // Only indices 0 to 3 are marked, so index 4, the first-run congratulations, keeps its
        // value.
        for (int i = 0; i < 4; i++)
            TutorialsShown[i] = true;
    }

    /// <summary>
    /// Indices as TownScript.PostStart uses them: 0 intro, 1/3/4/6/7 the five area bosses,
    /// 5 time warp, 8 dimension warp. Showing a story marks it shown.
    /// </summary>
    public void InitText(int storyIndex)
    {
        // An index with no case, such as 2 or 9, leaves both texts empty, so the window shows
        // blank title and text.
        string title = string.Empty, text = string.Empty;
        switch (storyIndex)
        {
            case 0:
                title = "The Time Wizard";
                text = "Monsters have overrun the realm. As its Time Wizard, gather Heroes in the village and send them out to drive the monsters back.";
                IntroStoryShown = true;
                break;
            case 1:
                title = "The Forest Is Clear";
                text = "Your Heroes have beaten the guardian of the Forest. Beyond the trees, the Graveyard stirs.";
                Boss1StoryShown = true;
                break;
            case 3:
                title = "The Graveyard Rests";
                text = "The dead lie quiet again. Deep in the Factory Caves, machines are waking.";
                Boss2StoryShown = true;
                break;
            case 4:
                title = "The Caves Fall Silent";
                text = "The master of the Factory Caves is broken. A strange light now glows over the Magic Realm.";
                Boss3StoryShown = true;
                break;
            // The time warp and dimension warp stories set no flag.
            case 5:
                title = "Time Warp";
                text = "Time bends back and the realm begins again, but your Time Mana stays with you. You are stronger than before.";
                break;
            case 6:
                title = "The Magic Realm Is Free";
                text = "The tyrant of the Magic Realm has fallen. Smoke rises from the Volcano, the monsters' last stronghold.";
                Boss4StoryShown = true;
                break;
            case 7:
                title = "The Volcano Is Conquered";
                text = "The realm is safe at last. Yet other dimensions still call for a Time Wizard's help.";
                Boss5StoryShown = true;
                break;
            case 8:
                title = "A New Dimension";
                text = "You step through the Dimensional Gate into a new realm. Its monsters are fiercer, and its rewards richer.";
                break;
        }
        transform.Find("Title").GetComponent<Text>().text = title;
        transform.Find("Text").GetComponent<Text>().text = text;
    }

    /// <summary>
    /// Plays the close sound and destroys the window at once, without the "Close" animation or the
    /// delay PanelScript uses.
    /// </summary>
    public void ClickClose()
    {
        SoundEffectScript.PlayClose();
        Destroy(gameObject);
    }
}

/*
 * Builds a confirm window for spending gems. ShowConfirm places it under the Canvas and records
 * the type and the calling object. Yes starts a gem boost on the caller's PrimaryData only when
 * the type is "GemBoost"; both Yes and No close the window through ClickNo.
 */
using UnityEngine;
using UnityEngine.UI;

public class GemConfirmScript : MonoBehaviour
{
    // Set by PrimaryData.GemBoostClick so only one confirm window opens; cleared when it closes.
    public static bool GemClicked;
    public string type;
    public GameObject caller;

    public static void ShowConfirm(string type, GameObject caller)
    {
        GameObject thePrefab = (GameObject)Instantiate(Resources.Load("GemConfirmPrefab"), GameObject.Find("Canvas").transform);
        GemConfirmScript confirm = thePrefab.GetComponent<GemConfirmScript>();
        confirm.type = type;
        confirm.caller = caller;
        thePrefab.transform.Find("Text").GetComponent<Text>().text = "Spend 5 gems for a Gem Boost?";
    }

    public void ClickYes()
    {
        if (type == "GemBoost")
            caller.GetComponent<PrimaryData>().StartGemBoost();
        ClickNo();
    }

    public void ClickNo()
    {
        // Clearing the flag lets the next confirm window open.
        GemClicked = false;
        Destroy(gameObject);
    }
}

/*
 * Builds a yes/no window offering Gems for watching an ad. AddPrefab places it under the given
 * parent and records the ad type. Yes asks the Canvas's AdScript to show that ad for PrimaryData's
 * object; both buttons destroy the window.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdConfirmScript : MonoBehaviour
{
    public string adType;

    public static void AddPrefab(string adType, Transform parent)
    {
        GameObject thePrefab = (GameObject)Instantiate(Resources.Load("AdConfirmPrefab"), parent);
        thePrefab.GetComponent<AdConfirmScript>().adType = adType;
        thePrefab.transform.Find("Text").GetComponent<Text>().text = "Watch an ad for " + AdScript.DWAdGems + " Gems?";
    }

    public void ClickYes()
    {
        GameObject.Find("Canvas").GetComponent<AdScript>().ShowAd(adType, PrimaryData.instance.gameObject);
        ClickNo();
    }

    public void ClickNo()
    {
        Destroy(gameObject);
    }
}

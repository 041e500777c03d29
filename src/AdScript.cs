using UnityEngine;
using UnityEngine.Advertisements;

public class AdScript : MonoBehaviour
{
    // Gems a watched "DWGems" ad puts into the run (the wizard's free reward is 1).
    public const int DWAdGems = 2;

    public static bool AdReady()
    {
        return Advertisement.IsReady();
    }

    /// <summary>
    /// Rewards only an ad watched to the end: "BattleBoost" gives the caller's PrimaryData
    /// 10 minutes of boost, "DWGems" puts gems into the run.
    /// </summary>
    public void ShowAd(string adType, GameObject caller)
    {
        Advertisement.Show(adType, new ShowOptions { resultCallback = result =>
        {
            if (result != ShowResult.Finished)
                return;
            if (adType == "BattleBoost")
                caller.GetComponent<PrimaryData>().StartBoost();
            else if (adType == "DWGems")
            {
                PrimaryData.AddBattleGems(new IdleNumber(DWAdGems));
                TextScript.ShowTempLabelOnBottom("Dimensional Wizard grants " + DWAdGems + " Gems!", 2.5f);
            }
        } });
    }
}

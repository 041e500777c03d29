using UnityEngine;

public class WhatsNew
{
    // The balance version whose notice was last shown; kept in the save.
    public static string lastVersionShown = string.Empty;

    public static void ShowMessage()
    {
        if (lastVersionShown == PrimaryData.BalanceVersion)
            return;
        lastVersionShown = PrimaryData.BalanceVersion;
        TextScript.ShowText("What's New", "Welcome back, Time Wizard! The game is now at balance version " + PrimaryData.BalanceVersion + ".");
    }
}

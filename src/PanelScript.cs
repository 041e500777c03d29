using UnityEngine;

/// <summary>
/// A town panel that closes like CloseButtonScript (sound, "Close", gone after 1 s, a repeat press
/// ignored) but frees its own open-once flag instead of TownScript.objectClicked.
/// </summary>
public abstract class PanelScript : MonoBehaviour
{
    bool closeClicked = false;

    protected abstract void Closed();

    public void ClickClose()
    {
        SoundEffectScript.PlayClose();
        if (closeClicked)
            return;
        closeClicked = true;
        GetComponent<Animator>().SetTrigger("Close");
        Destroy(gameObject, 1.0f);
        Closed();
    }
}

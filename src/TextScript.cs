using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TextScript : MonoBehaviour
{
    // The object a tutorial text points at (its "Highlight" child is lit while the tutorial shows).
    public GameObject target;

    public void SetTutorialText(string text, GameObject target)
    {
        this.target = target;
        SetText(gameObject, "Text", text);
        transform.position = target.transform.position;
        target.transform.Find("Highlight").gameObject.SetActive(true);
    }

    public static void RemoveTutorialTarget()
    {
        foreach (TextScript t in FindObjectsOfType<TextScript>())
        {
            if (t.target == null)
                continue;
            t.target.transform.Find("Highlight").gameObject.SetActive(false);
            Destroy(t.gameObject);
        }
    }

    public static void ShowTempLabel(string text, float seconds)
    {
        Label("TempLabel", text, seconds);
    }

    public static void ShowTempLabelOnBottom(string text, float seconds)
    {
        Label("TempLabelBottom", text, seconds);
    }

    public static void ShowText(string title, string body)
    {
        Window("TextPrefab", title, body);
    }

    public static void ShowScrollText(string title, string body)
    {
        Window("ScrollTextPrefab", title, body);
    }

    /// <summary>
    /// The idle-rewards window: the body lists every reward; gold and time mana are also shown on
    /// their own, and the note says where they went (the run pools in battle, the town otherwise).
    /// </summary>
    public static void ShowIdleText(string title, string body, double gold, double timeMana, bool inBattle)
    {
        GameObject w = Window("IdleTextPrefab", title, body);
        SetText(w, "Gold", new IdleNumber(gold).StringVersionC());
        SetText(w, "TimeMana", new IdleNumber(timeMana).StringVersionC());
        SetText(w, "Note", inBattle ? "Added to this run." : "Added to your town.");
    }

    /// <summary>
    /// Floating combat text: an enemy shows it itself; a hero shows it on its "ExclamText" child
    /// for two seconds, skipped like the enemy's in data mode or with damage hidden.
    /// </summary>
    public static void ShowExclamText(string text, Color color, Transform at, HeroScript hero, EnemyScript enemy = null)
    {
        if (enemy != null)
        {
            enemy.ShowExclamText(text, color);
            return;
        }
        if (hero == null || PrimaryData.dataMode || Settings.HideDamage)
            return;
        Text t = hero.transform.Find("ExclamText").GetComponent<Text>();
        t.text = text;
        t.color = color;
        hero.StartCoroutine(ClearExclam(t, text));
    }

    static IEnumerator ClearExclam(Text t, string text)
    {
        yield return new WaitForSeconds(2f);
        if (t != null && t.text == text)
            t.text = string.Empty;
    }

    public static void ShowDamage(string text, Color color, Transform at)
    {
        GameObject dmg = (GameObject)Instantiate(Resources.Load("DamagePrefab"), at);
        Text t = dmg.transform.Find("Text").GetComponent<Text>();
        t.text = text;
        t.color = color;
        Destroy(dmg, 1f);
    }

    // The clock could not be synced: the away time since then waits for a later sync.
    public static void ShowTimeSyncPrefab(DateTime time, bool inBattle, bool resumed, GameObject caller)
    {
        SetText(AddToCanvas("TimeSyncPrefab"), "Text", "The clock could not be synced, so time away since " + time.ToString("g") + " is not counted yet.");
    }

    static void Label(string prefab, string text, float seconds)
    {
        GameObject label = AddToCanvas(prefab);
        label.GetComponent<Text>().text = text;
        Destroy(label, seconds);
    }

    // A window with "Title" and "Body" texts; its prefab carries CloseButtonScript.
    static GameObject Window(string prefab, string title, string body)
    {
        GameObject w = AddToCanvas(prefab);
        SetText(w, "Title", title);
        SetText(w, "Body", body);
        return w;
    }

    static GameObject AddToCanvas(string prefab)
    {
        return (GameObject)Instantiate(Resources.Load(prefab), GameObject.Find("Canvas").transform);
    }

    static void SetText(GameObject obj, string child, string text)
    {
        obj.transform.Find(child).GetComponent<Text>().text = text;
    }
}

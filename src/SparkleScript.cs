using UnityEngine;
using UnityEngine.UI;

public class SparkleScript
{
    // Position in the two-second pulse, kept across frames.
    static float seconds;

    /// <summary>
    /// Called every frame: the background's "Sparkle" alpha falls from 1 to 0 and rises back over
    /// two seconds.
    /// </summary>
    public static void UpdateSparkle(Transform background)
    {
        seconds = (seconds + Time.deltaTime) % 2f;
        background.Find("Sparkle").GetComponent<Image>().color = new Color(1f, 1f, 1f, Mathf.Abs(1f - seconds));
    }
}

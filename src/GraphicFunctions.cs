using UnityEngine;

public class GraphicFunctions
{
    // Each scene starts behind its fade overlay; the trigger fades it in.
    public static void FadeIn()
    {
        GameObject.Find("Canvas").transform.Find("FadeImage").GetComponent<Animator>().SetTrigger("FadeIn");
    }
}

/*
 * Loads clips by name from Resources "Sounds/". Effects play one-shot on the scene's
 * "SoundEffects" source, while music replaces the clip on the "Music" source. Both sources are
 * looked up by name on every call.
 */
using UnityEngine;

public class SoundEffectScript
{
    public static void PlayAchievement() { Play("Achievement"); }
    public static void PlayBossKilled() { Play("BossKilled"); }
    public static void PlayClose() { Play("Close"); }
    public static void PlayDodge() { Play("Dodge"); }
    public static void PlayEnemyKilled() { Play("EnemyKilled"); }
    public static void PlayOpen() { Play("Open"); }

    // Music loops on the scene's "Music" source until another song replaces it.
    public static void PlayMusic(string song)
    {
        AudioSource music = GameObject.Find("Music").GetComponent<AudioSource>();
        music.clip = Resources.Load<AudioClip>("Sounds/" + song);
        music.loop = true;
        music.Play();
    }

    static void Play(string clip)
    {
        // PlayOneShot lets effects overlap without cutting each other off.
        GameObject.Find("SoundEffects").GetComponent<AudioSource>().PlayOneShot(Resources.Load<AudioClip>("Sounds/" + clip));
    }
}

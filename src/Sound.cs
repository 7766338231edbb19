/*
 * Plays sound effects and the background music through one instance, set in Awake. An effect loads
 * clip "sound/INDEX" from Resources and plays once, but only while isSounded is on. playSoundBc
 * starts the looping music or stops it.
 */
using UnityEngine;

public class Sound : MonoBehaviour
{
    public static Sound instance;

    public static bool isSounded = true;

    // Loops the background music. The effects play on this object's own AudioSource.
    public AudioSource music;

    void Awake()
    {
        instance = this;
    }

    public void soundAt(int index, float volume, int type = 0)
    {
        if (isSounded)
        {
            GetComponent<AudioSource>().PlayOneShot(Resources.Load("sound/" + index) as AudioClip, volume);
        }
    }

    public void playSoundBc(bool play)
    {
        if (play)
        {
            music.clip = Resources.Load("sound/bc") as AudioClip;
            music.loop = true;
            music.Play();
        }
        else
        {
            music.Stop();
        }
    }
}

using UnityEngine;

/// <summary>
/// Plays the clips under Resources/Sound; a missing clip plays nothing.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;

    public AudioSource soundSource;
    // One source a music channel, so a jingle can play over the background music.
    public AudioSource[] musicSources;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    public void PlaySoundName(string name, bool loop = false)
    {
        AudioClip clip = Resources.Load<AudioClip>("Sound/" + name);
        if (clip != null)
        {
            soundSource.loop = loop;
            soundSource.PlayOneShot(clip);
        }
    }

    public void PlayMusicName(string name, int channel, bool loop)
    {
        AudioClip clip = Resources.Load<AudioClip>("Sound/" + name);
        if (clip != null)
        {
            musicSources[channel].clip = clip;
            musicSources[channel].loop = loop;
            musicSources[channel].Play();
        }
    }
}

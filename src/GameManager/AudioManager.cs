/*
 * Plays named clips from Resources through static methods, so any class can call it without
 * holding a reference. Start has to run before the first PlaySound, and the GameObject must carry
 * at least two AudioSource components.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public enum SoundType
    {
        build,
        click,
        error,
    }

    private static AudioSource[] audioSources;
    [SerializeField] private static AudioClip[] audioClips;
    [SerializeField] private static AudioClip[] miningClips;

    private void Start()
    {
        audioSources = GetComponents<AudioSource>();
        audioClips = Resources.LoadAll<AudioClip>("Sounds/GlobalSounds");
        miningClips = Resources.LoadAll<AudioClip>("Sounds/mining");
    }

    /// <summary>
    /// Every sound plays on the second AudioSource, so a new sound cuts off any sound still playing
    /// there.
    /// </summary>
    public static void PlaySound(SoundType sound)
    {
        switch (sound)
        {
            case SoundType.build:
                audioSources[1].clip = FindClip("build");
                audioSources[1].Play();
                break;
            case SoundType.click:
                audioSources[1].clip = FindClip("click");
                audioSources[1].Play();
                break;
            case SoundType.error:
                audioSources[1].clip = FindClip("error");
                audioSources[1].Play();
                break;
        }
    }

    /// <summary>
    /// Searches the GlobalSounds clips by exact name, in order, and returns null if none matches.
    /// </summary>
    static AudioClip FindClip(string name)
    {
        foreach(var clip in audioClips)
        {
            if(clip.name == name)
            {
                return clip;
            }
        }

        return null;
    }
}

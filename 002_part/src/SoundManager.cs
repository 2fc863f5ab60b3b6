using System;
using UnityEngine;

/// <summary>
/// Plays the game's sounds on the sources the sound components own. A scene's sound components
/// (SoundsCommon, SoundsMap, ...) are reached through TryPlayOn.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Runs play on the loaded sound component of that type; nothing when there is none.
    /// </summary>
    public void TryPlayOn<T>(Action<T> play) where T : MonoBehaviour
    {
        T sounds = FindObjectOfType<T>();
        if (sounds != null)
        {
            play(sounds);
        }
    }

    /// <summary>
    /// One shot: sounds played on the same source overlap.
    /// </summary>
    public void PlaySound(AudioSource source, AudioClip clip)
    {
        source.PlayOneShot(clip);
    }

    /// <summary>
    /// A looped clip becomes the source's own clip and plays until StopPlaying.
    /// </summary>
    public void PlaySound(AudioSource source, AudioClip clip, bool loop)
    {
        if (!loop)
        {
            PlaySound(source, clip);
            return;
        }
        source.clip = clip;
        source.loop = true;
        source.Play();
    }

    public void StopPlaying(AudioSource source)
    {
        source.Stop();
    }
}

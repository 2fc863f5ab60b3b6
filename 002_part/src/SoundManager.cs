using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the game's sounds through the sound components of the loaded scene (SoundsCommon, ...).
/// </summary>
public class SoundManager
{
    private static readonly SoundManager instance = new SoundManager();

    private readonly Dictionary<AudioSource, Func<bool, bool>> battleAudioCheckers = new Dictionary<AudioSource, Func<bool, bool>>();

    public static SoundManager Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Calls play with the scene's T; nothing plays when the scene has none.
    /// </summary>
    public void TryPlayOn<T>(Action<T> play) where T : MonoBehaviour
    {
        var sounds = UnityEngine.Object.FindObjectOfType<T>();
        if (sounds != null)
        {
            play(sounds);
        }
    }

    /// <summary>
    /// One shot: sounds played on the same source overlap. Nothing plays while the player has
    /// turned sound off.
    /// </summary>
    public void PlaySound(AudioSource source, AudioClip clip)
    {
        if (Settings.Instance.LocalSave.IsSoundOn)
        {
            source.PlayOneShot(clip);
        }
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
        if (Settings.Instance.LocalSave.IsSoundOn)
        {
            source.Play();
        }
    }

    public void StopPlaying(AudioSource source)
    {
        source.Stop();
    }

    /// <summary>
    /// The check tells, given whether the game is paused, if the battle source may play.
    /// </summary>
    public void AddBattleAudioChecker(AudioSource source, Func<bool, bool> check)
    {
        battleAudioCheckers[source] = check;
    }

    /// <summary>
    /// Plays on the first source that isn't playing; nothing plays when all are busy.
    /// </summary>
    public void PlayOnFreeAudioSource(List<AudioSource> sources, AudioClip clip)
    {
        AudioSource source = sources.Find(s => !s.isPlaying);
        if (source != null)
        {
            PlaySound(source, clip);
        }
    }

    /// <summary>
    /// A random element other than the one picked last (last: its index, kept by the caller).
    /// </summary>
    public T GetRandomArrayElement<T>(List<T> list, ref int last)
    {
        int index = UnityEngine.Random.Range(0, list.Count);
        if (index == last && list.Count > 1)
        {
            index = (index + 1) % list.Count;
        }
        last = index;
        return list[index];
    }
}

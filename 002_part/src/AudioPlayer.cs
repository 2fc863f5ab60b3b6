using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Plays the game's music, one track at a time, unless the player turned music off.
/// </summary>
public class AudioPlayer : MonoBehaviour
{
    public enum MusicTrack
    {
        Menu
    }

    [SerializeField]
    private AudioSource musicSource;

    /// <summary>
    /// One clip a track, in MusicTrack's order.
    /// </summary>
    [SerializeField]
    private AudioClip[] musicClips;

    public static AudioPlayer Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// onFinished runs when the track has played to its end.
    /// </summary>
    public void PlayMusic(MusicTrack track, Action onFinished)
    {
        StopAllCoroutines();
        musicSource.mute = !Settings.Instance.LocalSave.IsMusicOn;
        musicSource.clip = musicClips[(int)track];
        musicSource.Play();
        if (onFinished != null)
        {
            StartCoroutine(CoWaitUntilFinished(onFinished));
        }
    }

    private IEnumerator CoWaitUntilFinished(Action onFinished)
    {
        while (musicSource.isPlaying)
        {
            yield return null;
        }
        onFinished();
    }
}

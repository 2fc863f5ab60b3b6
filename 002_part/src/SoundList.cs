using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A set of clips played on a set of sources: a given clip plays as it is, null plays a random
/// clip of the list; each on a free source of the list.
/// </summary>
[Serializable]
public class SoundList
{
    [SerializeField] private List<AudioClip> clips = new List<AudioClip>();
    [SerializeField] private List<AudioSource> sources = new List<AudioSource>();

    private Action<AudioSource, AudioClip> play;

    public void Init(Action<AudioSource, AudioClip> play)
    {
        this.play = play;
    }

    public void PlaySound(AudioClip clip)
    {
        if (clip == null)
        {
            clip = clips[UnityEngine.Random.Range(0, clips.Count)];
        }
        AudioSource source = sources.Find(s => !s.isPlaying) ?? sources[0];
        play(source, clip);
    }
}

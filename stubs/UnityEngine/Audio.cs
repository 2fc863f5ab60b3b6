// Stand-ins for UnityEngine.AudioClip and AudioSource: nothing is heard. A source records the clips
// it was asked to play and is playing for the clip's length in real (unscaled) time, or until Stop.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		AudioClip() { }

		public float length { get; private set; }

		/// <summary>A blank clip of lengthSamples / frequency seconds.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
		}
	}

	public sealed class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_Clip;
		[SerializeField] float m_Volume = 1f;
		[SerializeField] bool m_Loop;
		[SerializeField] bool m_Mute;

		bool playing;
		float startTime;
		float oneShotsEnd;

		/// <summary>Stand-in only: every clip this source was asked to play (Play and PlayOneShot), oldest first.</summary>
		public readonly List<AudioClip> PlayedClips = new List<AudioClip>();

		public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }

		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }

		public bool loop { get { return m_Loop; } set { m_Loop = value; } }

		public bool mute { get { return m_Mute; } set { m_Mute = value; } }

		public bool isPlaying
		{
			get
			{
				if (!isActiveAndEnabled) return false;
				if (Time.unscaledTime < oneShotsEnd) return true;
				return playing && m_Clip != null && (m_Loop || Time.unscaledTime - startTime < m_Clip.length);
			}
		}

		public void Play()
		{
			if (!isActiveAndEnabled)
			{
				Debug.LogWarning("Can not play a disabled audio source");
				return;
			}
			playing = true;
			startTime = Time.unscaledTime;
			if (m_Clip != null) PlayedClips.Add(m_Clip);
		}

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (!isActiveAndEnabled)
			{
				Debug.LogWarning("Can not play a disabled audio source");
				return;
			}
			if (clip == null) return;
			PlayedClips.Add(clip);
			oneShotsEnd = Mathf.Max(oneShotsEnd, Time.unscaledTime + clip.length);
		}

		public void Stop()
		{
			playing = false;
			oneShotsEnd = 0f;
		}
	}
}

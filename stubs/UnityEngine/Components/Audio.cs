// Stand-in for UnityEngine.AudioSource and AudioClip (Unity engine): settings and play state are kept and read
// back; no sound is made and time does not advance, so a source plays until it is stopped. A source with playOnAwake
// and a clip starts playing when it is switched on, as in Unity.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public AudioClip() { }

		/// <summary>Length in seconds (0: there is no audio data).</summary>
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		bool m_Playing;
		bool m_Paused;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float time { get; set; }
		public float spatialBlend { get; set; }

		public bool isPlaying { get { return m_Playing && !m_Paused; } }

		internal override void OnEngineEnabled()
		{
			if (playOnAwake) Play();
		}

		public void Play()
		{
			if (clip == null) return;
			m_Playing = true;
			m_Paused = false;
			time = 0f;
		}
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { Play(); }

		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
			time = 0f;
		}
		public void Pause() { if (m_Playing) m_Paused = true; }
		public void UnPause() { m_Paused = false; }

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
	}
}

// Stand-in for UnityEngine.Animation, AnimationState, AnimationClip and AnimationEvent (Unity engine,
// legacy animation): clips and their states are kept and what is played is reported as playing until
// stopped; time does not advance and no event fires.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationEvent
	{
		public string functionName { get; set; } = string.Empty;
		public float time { get; set; }
		public string stringParameter { get; set; } = string.Empty;
		public float floatParameter { get; set; }
		public int intParameter { get; set; }
		public Object objectReferenceParameter { get; set; }
	}

	public class AnimationClip : Object
	{
		readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

		public AnimationClip() { }

		/// <summary>Length in seconds (0 for a clip with no keys, as every clip is here: there is no art).</summary>
		public float length { get; set; }
		public float frameRate { get; set; } = 60f;
		public bool legacy { get; set; }

		public void AddEvent(AnimationEvent evt) { if (evt != null) m_Events.Add(evt); }
		public AnimationEvent[] events
		{
			get { return m_Events.ToArray(); }
			set
			{
				m_Events.Clear();
				if (value != null) m_Events.AddRange(value);
			}
		}
	}

	public sealed class AnimationState
	{
		float m_Time;
		float m_NormalizedTime;

		internal AnimationState(AnimationClip clip, string name)
		{
			this.clip = clip;
			this.name = name;
		}

		public AnimationClip clip { get; private set; }
		public string name { get; set; }
		public bool enabled { get; set; }
		public float weight { get; set; }
		public float speed { get; set; } = 1f;
		internal bool playing { get; set; }

		public float length { get { return clip != null ? clip.length : 0f; } }

		public float time
		{
			get { return m_Time; }
			set
			{
				m_Time = value;
				if (length > 0f) m_NormalizedTime = value / length;
				else if (value == 0f) m_NormalizedTime = 0f;
			}
		}

		public float normalizedTime
		{
			get { return m_NormalizedTime; }
			set
			{
				m_NormalizedTime = value;
				if (length > 0f || value == 0f) m_Time = value * length;
			}
		}

		public float normalizedSpeed
		{
			get { return length > 0f ? speed / length : 0f; }
			set { speed = value * length; }
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		readonly List<AnimationState> m_States = new List<AnimationState>();
		readonly Queue<string> m_Queued = new Queue<string>();

		/// <summary>The default clip played by Play().</summary>
		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;

		public AnimationState this[string name]
		{
			get
			{
				foreach (AnimationState s in m_States)
					if (s.name == name) return s;
				return null;
			}
		}

		public IEnumerator GetEnumerator() { return new List<AnimationState>(m_States).GetEnumerator(); }

		public int GetClipCount() { return m_States.Count; }

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			RemoveClip(newName);
			m_States.Add(new AnimationState(clip, newName));
		}
		public void RemoveClip(string clipName)
		{
			m_States.RemoveAll(s => s.name == clipName);
		}

		/// <summary>The clip of the state of that name, or null.</summary>
		public AnimationClip GetClip(string name)
		{
			AnimationState s = this[name];
			return s != null ? s.clip : null;
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in m_States)
					if (s.playing) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.playing;
		}

		public bool Play()
		{
			if (clip == null) return false;
			if (this[clip.name] == null) AddClip(clip, clip.name);
			return Play(clip.name);
		}

		/// <summary>Stops the other states and plays this one from its start; false when there is no such state.</summary>
		public bool Play(string animation)
		{
			AnimationState target = this[animation];
			if (target == null) return false;
			foreach (AnimationState s in m_States)
			{
				if (s == target) continue;
				s.playing = false;
				s.enabled = false;
				s.weight = 0f;
			}
			m_Queued.Clear();
			target.enabled = true;
			target.weight = 1f;
			target.time = 0f;
			target.playing = true;
			return true;
		}

		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		/// <summary>Plays at once when nothing plays; otherwise waits behind the playing state (which, with no
		/// time passing, ends only when stopped).</summary>
		public AnimationState PlayQueued(string animation)
		{
			AnimationState s = this[animation];
			if (s == null) return null;
			if (!isPlaying) Play(animation);
			else m_Queued.Enqueue(animation);
			return s;
		}

		public void Stop()
		{
			m_Queued.Clear();
			foreach (AnimationState s in m_States)
			{
				s.playing = false;
				s.enabled = false;
				s.time = 0f;
			}
		}
		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s == null) return;
			s.playing = false;
			s.enabled = false;
			s.time = 0f;
		}

		/// <summary>Applies the enabled states' poses now; there are no poses here.</summary>
		public void Sample() { }
	}
}

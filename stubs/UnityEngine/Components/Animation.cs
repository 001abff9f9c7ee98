// Stand-in for UnityEngine.Animation, AnimationState, AnimationClip and AnimationEvent (Unity engine,
// legacy animation): clips and their states are kept; an enabled state is playing, and EngineLoop advances
// it each frame (after Update, by the scaled frame time and the state's speed) until its clip's length, where
// it stops and rewinds (and a queued clip starts). A clip with no length set (blank art) lasts one second.
// An AnimationEvent of the clip fires when the time passes it: the scripts of the Animation's object that
// have a method of that name are called with the event's parameter of the method's type. No pose is applied.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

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
		internal const float BlankLength = 1f;

		readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();
		float? m_Length;

		public AnimationClip() { }

		/// <summary>Length in seconds; a clip whose length was never set (blank art) lasts BlankLength.</summary>
		public float length
		{
			get { return m_Length ?? BlankLength; }
			set { m_Length = value; }
		}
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
		Animation m_Animation; // not readonly: a clone's states point at the clone
		float m_Time;
		float m_NormalizedTime;
		bool m_Enabled;

		internal AnimationState(Animation animation, AnimationClip clip, string name)
		{
			m_Animation = animation;
			this.clip = clip;
			this.name = name;
		}

		public AnimationClip clip { get; private set; }
		public string name { get; set; }
		/// <summary>True while the state plays: it advances with the clock from its time.</summary>
		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				m_Enabled = value;
				if (value) Animation.Track(m_Animation);
			}
		}
		public float weight { get; set; }
		public float speed { get; set; } = 1f;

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
		static readonly List<Animation> s_Playing = new List<Animation>();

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
			m_States.Add(new AnimationState(this, clip, newName));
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
					if (s.enabled) return true;
				return false;
			}
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.enabled;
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
				s.enabled = false;
				s.weight = 0f;
			}
			m_Queued.Clear();
			target.weight = 1f;
			target.time = 0f;
			target.enabled = true;
			return true;
		}

		public void CrossFade(string animation) { Play(animation); }
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		/// <summary>Plays at once when nothing plays; otherwise starts when the playing states have ended.</summary>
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
				s.enabled = false;
				s.time = 0f;
			}
		}
		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s == null) return;
			s.enabled = false;
			s.time = 0f;
		}

		/// <summary>Applies the enabled states' poses now; there are no poses here.</summary>
		public void Sample() { }

		// ---------------------------------------------------------------- the clock (EngineLoop)
		internal static void Track(Animation animation)
		{
			if ((object)animation != null && !s_Playing.Contains(animation)) s_Playing.Add(animation);
		}

		/// <summary>Advances the playing states of every active, enabled Animation by dt seconds.</summary>
		internal static void Advance(float dt)
		{
			foreach (Animation a in s_Playing.ToArray())
			{
				if (a.m_Destroyed) { s_Playing.Remove(a); continue; }
				if (!a.isActiveAndEnabled) continue;
				foreach (AnimationState s in a.m_States.ToArray())
					if (s.enabled) a.Advance(s, dt);
				if (!a.isPlaying && a.m_Queued.Count > 0) a.Play(a.m_Queued.Dequeue());
				if (!a.isPlaying) s_Playing.Remove(a);
			}
		}

		// the state's events from its time up to the new time (up to and at the end when it ends there)
		void Advance(AnimationState state, float dt)
		{
			float from = state.time, to = from + dt * state.speed, length = state.length;
			bool ends = to >= length;
			foreach (AnimationEvent e in state.clip.events)
			{
				if (m_Destroyed || !state.enabled) return;
				if (e.time >= from && (e.time < to || (ends && e.time <= length))) Fire(this, e);
			}
			if (!state.enabled) return;
			if (ends)
			{
				state.enabled = false;
				state.time = 0f;
			}
			else state.time = to;
		}

		// SendMessage to the object's scripts, each method given the event's parameter of its own type (an Animator's too)
		internal static void Fire(Component source, AnimationEvent e)
		{
			bool received = false;
			foreach (MonoBehaviour mb in source.gameObject.GetComponents<MonoBehaviour>())
			{
				if (!mb) continue;
				MethodInfo m = Receiver(mb.GetType(), e.functionName);
				if (m == null) continue;
				received = true;
				ParameterInfo[] ps = m.GetParameters();
				Messages.Call(mb, m, ps.Length == 0 ? null : Argument(ps[0].ParameterType, e));
			}
			if (!received)
				Debug.LogError("AnimationEvent '" + e.functionName + "' on animation '" + source.name + "' has no receiver! Are you missing a component?");
		}

		static MethodInfo Receiver(Type type, string name)
		{
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1) return m;
			return null;
		}

		static object Argument(Type type, AnimationEvent e)
		{
			if (type == typeof(AnimationEvent)) return e;
			if (type == typeof(string)) return e.stringParameter;
			if (type == typeof(float)) return e.floatParameter;
			if (type == typeof(int)) return e.intParameter;
			if (type.IsEnum) return Enum.ToObject(type, e.intParameter);
			return e.objectReferenceParameter;
		}
	}
}

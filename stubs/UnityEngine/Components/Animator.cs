// Stand-in for UnityEngine.Animator, AnimatorStateInfo, RuntimeAnimatorController and
// StateMachineBehaviour (Unity engine): parameters set are read back and the state last played is
// reported. A controller that holds a graph (what its asset would hold: states with their clip's length,
// the first being the entry state, and transitions on a parameter's condition or at a state's end) is
// run on the stepped clock: the current state's time advances and a transition whose condition holds
// moves to its state, consuming the trigger it tested. Without a graph time does not advance. The events of
// the clip of the state being played (the controller's clip of the state's name) fire as its time passes them,
// as an Animation's do.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string m_Name;
		internal float m_NormalizedTime;
		internal float m_Length;
		internal float m_Speed;
		internal float m_SpeedMultiplier;
		internal bool m_Loop;

		/// <summary>True for the state's name, with or without its layer ("Base Layer.Name").</summary>
		public bool IsName(string name)
		{
			if (name == null || m_Name == null) return false;
			if (name == m_Name) return true;
			int dot = name.LastIndexOf('.');
			return dot >= 0 && name.Substring(dot + 1) == m_Name;
		}
		public bool IsTag(string tag) { return false; }

		public int shortNameHash { get { return Animator.StringToHash(m_Name ?? string.Empty); } }
		public int fullPathHash { get { return Animator.StringToHash("Base Layer." + (m_Name ?? string.Empty)); } }
		public int nameHash { get { return fullPathHash; } }
		public int tagHash { get { return 0; } }
		public float normalizedTime { get { return m_NormalizedTime; } }
		public float length { get { return m_Length; } }
		public float speed { get { return m_Speed; } }
		public float speedMultiplier { get { return m_SpeedMultiplier; } }
		public bool loop { get { return m_Loop; } }
	}

	public class RuntimeAnimatorController : Object
	{
		public RuntimeAnimatorController() { }

		/// <summary>The clips the controller uses (none unless given: there is no art).</summary>
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];

		/// <summary>The graph (stand-in data, what the controller asset holds): its states, the first the entry
		/// state; empty when the controller has none.</summary>
		public List<State> states = new List<State>();

		/// <summary>The graph's transitions, tried in order.</summary>
		public List<Transition> transitions = new List<Transition>();

		public class State
		{
			public string name;
			/// <summary>Seconds of the state's clip.</summary>
			public float length;
			public bool loop;
		}

		public class Transition
		{
			/// <summary>The state it leaves; null from any state (not to the state it is in).</summary>
			public string from;
			public string to;
			/// <summary>The parameter tested (none: only the exit time counts): a trigger or bool when threshold is
			/// null, else an int or float compared equal to the threshold.</summary>
			public string parameter;
			public float? threshold;
			/// <summary>Taken only once the state has played to its end.</summary>
			public bool atEnd;
		}
	}

	public abstract class StateMachineBehaviour : ScriptableObject
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
		public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
		readonly Dictionary<int, int> m_Ints = new Dictionary<int, int>();
		readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
		readonly HashSet<int> m_Triggers = new HashSet<int>();
		readonly Dictionary<int, AnimatorStateInfo> m_States = new Dictionary<int, AnimatorStateInfo>();
		readonly Dictionary<AvatarIKGoal, Vector3> m_IKPositions = new Dictionary<AvatarIKGoal, Vector3>();
		readonly Dictionary<AvatarIKGoal, float> m_IKPositionWeights = new Dictionary<AvatarIKGoal, float>();

		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public bool isInitialized { get { return isActiveAndEnabled; } }
		public Vector3 lookAtPosition { get; private set; }

		#region parameters
		/// <summary>Unity's hash of a name (CRC-32 of its UTF-8 bytes).</summary>
		public static int StringToHash(string name)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(name ?? string.Empty);
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in bytes)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1u) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
			}
			return (int)~crc;
		}

		public void SetFloat(string name, float value) { SetFloat(StringToHash(name), value); }
		public void SetFloat(int id, float value) { m_Floats[id] = value; }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { float v; return m_Floats.TryGetValue(id, out v) ? v : 0f; }

		public void SetInteger(string name, int value) { SetInteger(StringToHash(name), value); }
		public void SetInteger(int id, int value) { m_Ints[id] = value; }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public int GetInteger(int id) { int v; return m_Ints.TryGetValue(id, out v) ? v : 0; }

		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value) { m_Bools[id] = value; }
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { bool v; return m_Bools.TryGetValue(id, out v) && v; }

		/// <summary>Sets the trigger; it stays set until a transition of the graph consumes it or it is reset.</summary>
		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id) { m_Bools[id] = true; m_Triggers.Add(id); }
		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { m_Bools[id] = false; }
		#endregion

		#region states
		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
		/// <summary>Makes the state current on the layer (0 when -1), at normalizedTime (0 when not given).</summary>
		public void Play(string stateName, int layer, float normalizedTime)
		{
			int l = layer < 0 ? 0 : layer;
			AnimatorStateInfo info = new AnimatorStateInfo();
			info.m_Name = stateName;
			info.m_NormalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
			info.m_Length = ClipLength(stateName);
			info.m_Speed = 1f;
			info.m_SpeedMultiplier = 1f;
			m_States[l] = info;
		}

		public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(stateName, -1, float.NegativeInfinity); }
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) { Play(stateName, layer, float.NegativeInfinity); }
		public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTime) { Play(stateName, layer, normalizedTime); }

		float ClipLength(string stateName)
		{
			if (runtimeAnimatorController == null) return 0f;
			RuntimeAnimatorController.State state = GraphState(stateName);
			if (state != null) return state.length;
			foreach (AnimationClip clip in runtimeAnimatorController.animationClips)
				if (clip != null && clip.name == stateName) return clip.length;
			return 0f;
		}

		/// <summary>The state last played on the layer (an empty state when none was).</summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			Enter();
			AnimatorStateInfo info;
			if (m_States.TryGetValue(layerIndex, out info)) return info;
			info = new AnimatorStateInfo();
			info.m_Speed = 1f;
			info.m_SpeedMultiplier = 1f;
			return info;
		}

		/// <summary>Clears parameters and states back to their defaults.</summary>
		public void Rebind()
		{
			m_Floats.Clear();
			m_Ints.Clear();
			m_Bools.Clear();
			m_Triggers.Clear();
			m_States.Clear();
		}
		public void StopPlayback() { }
		#endregion

		#region graph
		RuntimeAnimatorController.State GraphState(string name)
		{
			RuntimeAnimatorController graph = runtimeAnimatorController;
			return graph == null ? null : graph.states.Find(s => s.name == name);
		}

		// the entry state, when the graph has one and no state is current
		void Enter()
		{
			if (runtimeAnimatorController != null && runtimeAnimatorController.states.Count > 0 && !m_States.ContainsKey(0))
				ToState(runtimeAnimatorController.states[0]);
		}

		void ToState(RuntimeAnimatorController.State state)
		{
			AnimatorStateInfo info = new AnimatorStateInfo();
			info.m_Name = state.name;
			info.m_Length = state.length;
			info.m_Loop = state.loop;
			info.m_Speed = 1f;
			info.m_SpeedMultiplier = 1f;
			m_States[0] = info;
		}

		bool Holds(RuntimeAnimatorController.Transition t)
		{
			if (string.IsNullOrEmpty(t.parameter)) return true;
			int id = StringToHash(t.parameter);
			if (t.threshold == null) return GetBool(id);
			float value = m_Ints.ContainsKey(id) ? GetInteger(id) : GetFloat(id);
			return Mathf.Approximately(value, t.threshold.Value);
		}

		// one frame of the graph: the current state's time, then the first transition that holds
		void Step(float dt)
		{
			Enter();
			AnimatorStateInfo info = m_States[0];
			float from = info.m_NormalizedTime;
			info.m_NormalizedTime += info.m_Length > 0f ? dt * speed / info.m_Length : 1f;
			m_States[0] = info;
			AnimationClip clip = Array.Find(runtimeAnimatorController.animationClips, c => c != null && c.name == info.m_Name);
			if (clip != null && from < 1f)
				foreach (AnimationEvent e in clip.events)
				{
					float at = info.m_Length > 0f ? e.time / info.m_Length : 0f;
					if (at >= from && (at < info.m_NormalizedTime || (info.m_NormalizedTime >= 1f && at <= 1f))) Animation.Fire(this, e);
					if (m_States[0].m_Name != info.m_Name || !isActiveAndEnabled) return;
				}
			foreach (RuntimeAnimatorController.Transition t in runtimeAnimatorController.transitions)
			{
				bool fromHere = t.from == null ? t.to != info.m_Name : t.from == info.m_Name;
				if (!fromHere || (t.atEnd && info.m_NormalizedTime < 1f) || !Holds(t)) continue;
				RuntimeAnimatorController.State to = GraphState(t.to);
				if (to == null) continue;
				if (!string.IsNullOrEmpty(t.parameter) && m_Triggers.Remove(StringToHash(t.parameter)))
					m_Bools[StringToHash(t.parameter)] = false;
				ToState(to);
				return;
			}
		}

		/// <summary>Runs the graph of every active, enabled Animator for dt seconds (EngineLoop).</summary>
		internal static void Advance(float dt)
		{
			foreach (Animator a in FindObjectsOfType<Animator>())
				if (a.isActiveAndEnabled && a.runtimeAnimatorController != null && a.runtimeAnimatorController.states.Count > 0)
					a.Step(dt);
		}
		#endregion

		#region IK
		public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { m_IKPositions[goal] = goalPosition; }
		public Vector3 GetIKPosition(AvatarIKGoal goal) { Vector3 v; return m_IKPositions.TryGetValue(goal, out v) ? v : Vector3.zero; }
		public void SetIKPositionWeight(AvatarIKGoal goal, float value) { m_IKPositionWeights[goal] = value; }
		public float GetIKPositionWeight(AvatarIKGoal goal) { float v; return m_IKPositionWeights.TryGetValue(goal, out v) ? v : 0f; }
		public void SetLookAtPosition(Vector3 lookAtPosition) { this.lookAtPosition = lookAtPosition; }
		public void SetLookAtWeight(float weight) { }
		#endregion
	}
}

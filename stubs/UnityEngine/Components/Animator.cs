// Stand-in for UnityEngine.Animator, AnimatorStateInfo, RuntimeAnimatorController and
// StateMachineBehaviour (Unity engine): parameters set are read back and the state last played is
// reported; no controller graph is run and time does not advance.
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

		/// <summary>Sets the trigger; with no controller graph nothing consumes it, so it stays set until reset.</summary>
		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id) { m_Bools[id] = true; }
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
			foreach (AnimationClip clip in runtimeAnimatorController.animationClips)
				if (clip != null && clip.name == stateName) return clip.length;
			return 0f;
		}

		/// <summary>The state last played on the layer (an empty state when none was).</summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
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
			m_States.Clear();
		}
		public void StopPlayback() { }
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

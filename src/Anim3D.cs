/*
 * Drives a list of named AnimBase entries on one GameObject, advancing at most one of them, the
 * current entry, from Update each frame. Play, SilentPlay and PlayReverse first run Init so every
 * entry is bound to this transform, then pick the first entry whose name matches and make it
 * current. When that entry ends it calls back OnAnimationDone, which raises the object-level
 * event, may destroy the GameObject and clears the current entry. PlayReverse swaps an entry to a
 * reverse one-shot and keeps its old mode, which the next forward play puts back.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SelneRa;

public class Anim3D : BaseBehaviour
{
	#region PUBLIC VARIABLES
	public bool _PlayOnAwake = false; //=> Play default animation in OnEnable ?
	public string _DefaultAnim = string.Empty; //=> Default Animation that is played

	public List<AnimBase> _Anims = null;

	/// <summary>
	/// Raised from OnAnimationDone before the entry's own done event, and even when the play was
	/// silent.
	/// </summary>
	public CGAnim3DEvent _OnAnimationDone; //=> An event that is called when any of the animations on this object have been played.
	#endregion

	#region PRIVATE VARIABLES
	AnimBase mCurrentAnim = null; //=> reference of the currently playing animation.

	bool mInitialized = false; //=> whether or not this script has been initialized.

	Dictionary<AnimBase, Mode> mModesBeforeReverse = new Dictionary<AnimBase, Mode>(); //=> the modes PlayReverse replaced, put back when the anim is played forward again.
	#endregion

	#region ENUMS
	#endregion

	#region PUBLIC FUNCTIONS
	public string ClickAnim
	{
		get
		{
			return "OnClick";
		}
	}
	public string InAnim
	{
		get
		{
			return "In";
		}
	}
	public string OutAnim
	{
		get
		{
			return "Out";
		}
	}

	public void PlayAnim()
	{
		Play(_DefaultAnim);
	}

	public void PlayAnimReverse()
	{
		PlayReverse(_DefaultAnim);
	}

	[ContextMenu("Play Default Anim")]
	public void PlayDefaultAnim()
	{
		Play(_DefaultAnim);
	}
	#endregion
	#region PRIVATE FUNCTIONS
	#region UNITY CALLBACKS
	void Awake()
	{
		Init();
	}
	void OnEnable()
	{
		if (_PlayOnAwake)
		{
			Play(_DefaultAnim);
		}
	}
	/// <summary>
	/// Only the current entry advances; an entry replaced by a later Play keeps its pose and is
	/// neither stopped nor reported done.
	/// </summary>
	void Update()
	{
		if (mCurrentAnim != null)
		{
			mCurrentAnim.Update();
		}
	}
	void OnDestroy()
	{
	}
	#endregion

	public bool IsPlaying(string animName)
	{
		if (mCurrentAnim != null)
		{
			if (Utilities.Equals(mCurrentAnim._Name, animName))
			{
				if (!mCurrentAnim.pDone)
				{
					return true;
				}
			}
		}
		return false;
	}

	public void Play(string animName)
	{
		Init();

		if (_Anims != null)
		{
			for (int a = 0; a < _Anims.Count; ++a)
			{
				if (_Anims[a] != null)
				{
					if (!string.IsNullOrEmpty(_Anims[a]._Name) && Utilities.Equals(_Anims[a]._Name, animName))
					{
						// On an inactive object the matching entry is found but not started, and
						// the search still ends there.
						if (gameObject.activeInHierarchy)
						{
							RestoreMode(_Anims[a]);
							mCurrentAnim = _Anims[a];
							_Anims[a].Play(true);						
						}
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Unlike Play, this starts the entry even on an inactive object and reports whether a name
	/// matched. Passing false suppresses the entry's done event unless _TriggerEventOverride is
	/// set; its start event is still sent.
	/// </summary>
	public bool SilentPlay(string animName)
	{
		Init();

		if (_Anims != null)
		{
			for (int a = 0; a < _Anims.Count; ++a)
			{
				if (_Anims[a] != null)
				{
					if (!string.IsNullOrEmpty(_Anims[a]._Name) && Utilities.Equals(_Anims[a]._Name, animName))
					{
						RestoreMode(_Anims[a]);
						mCurrentAnim = _Anims[a];
						_Anims[a].Play(false);
						return true;
					}
				}
			}
		}
		return false;
	}

	public void PlayReverse(string animName)
	{
		Init();

		if (_Anims != null)
		{
			for (int a = 0; a < _Anims.Count; ++a)
			{
				if (_Anims[a] != null)
				{
					if (!string.IsNullOrEmpty(_Anims[a]._Name) && Utilities.Equals(_Anims[a]._Name, animName))
					{
						mCurrentAnim = _Anims[a];
						// The anim's own mode is kept, so a later Play of the same name runs as
						// it did before.
						if (!mModesBeforeReverse.ContainsKey(_Anims[a]))
						{
							// Only the first save counts, so reversing twice in a row keeps the
							// mode from before the first reverse, not REVERSE_ONESHOT.
							mModesBeforeReverse[_Anims[a]] = _Anims[a].pMode;
						}
						_Anims[a].pMode = Mode.REVERSE_ONESHOT;
						_Anims[a].Play(true);
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Called from AnimBase.Stop. The destroy check reads the mode at stop time, so an entry
	/// reversed by PlayReverse counts as a one-shot here even if it normally loops.
	/// </summary>
	public void OnAnimationDone(string animName)
	{
		if (_OnAnimationDone != null)
		{
			_OnAnimationDone.Invoke(this, animName);
		}

		if (mCurrentAnim != null)
		{
			if (mCurrentAnim._DestroyOnComplete)
			{
				if (mCurrentAnim._Mode == Mode.FORWARD_ONESHOT || mCurrentAnim._Mode == Mode.REVERSE_ONESHOT)
				{
					Destroy(gameObject);
				}
			}
		}

		mCurrentAnim = null;
	}

	void RestoreMode(AnimBase anim)
	{
		Mode mode;
		if (mModesBeforeReverse.TryGetValue(anim, out mode))
		{
			anim.pMode = mode;
			mModesBeforeReverse.Remove(anim);
		}
	}

	/// <summary>
	/// Awake and each entry point call this, and the flag makes every call after the first return
	/// at once.
	/// </summary>
	void Init()
	{
		if (!mInitialized)
		{
			mInitialized = true;

			for (int a = 0; a < _Anims.Count; ++a)
			{
				_Anims[a].Init(transform, this);
			}
		}
	}

	/// <summary>
	/// Stopping takes the same path as a natural finish: the entry raises its done events through
	/// OnAnimationDone, which may destroy the GameObject for a one-shot with _DestroyOnComplete.
	/// </summary>
	public void Stop()
	{
		if (mCurrentAnim != null)
		{
			mCurrentAnim.Stop();
		}
		mCurrentAnim = null;
	}

	/// <summary>
	/// Writes the start or end pose and then stops the entry, so done events fire.
	/// </summary>
	void StopAndReset(string animName, bool toBeginning)
	{
		if (_Anims != null)
		{
			for (int a = 0; a < _Anims.Count; ++a)
			{
				if (_Anims[a] != null)
				{
					if (!string.IsNullOrEmpty(_Anims[a]._Name) && Utilities.Equals(_Anims[a]._Name, animName))
					{
						_Anims[a].Reset(toBeginning);
						_Anims[a].Stop();
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Only writes the start or end pose; the entry is not stopped, the current entry is unchanged
	/// and no events fire.
	/// </summary>
	public void SilentReset(string animName, bool toBeginning)
	{
		if(!mInitialized)
		{
			Init();
		}

		if (_Anims != null)
		{
			for (int a = 0; a < _Anims.Count; ++a)
			{
				if (_Anims[a] != null)
				{
					if (!string.IsNullOrEmpty(_Anims[a]._Name) && Utilities.Equals(_Anims[a]._Name, animName))
					{
						_Anims[a].Reset(toBeginning);
						break;
					}
				}
			}
		}
	}

	public void StopAndResetToBeginning(string animName)
	{
		StopAndReset(animName, true);
	}

	public void StopAndResetToBeginningSilent(string animName)
	{
		SilentReset(animName, true);
	}

	public void StopAndResetToEnd(string animName)
	{
		StopAndReset(animName, false);
	}

	/// <summary>
	/// Captures the entry's present local position as the base that position offsets are added to.
	/// </summary>
	public void ReInitDefaultPosition(string inAnimName, bool usePositionAsOffset)
	{
		if(!mInitialized)
		{
			Init();
		}

		if (_Anims != null)
		{
			for (int a = 0; a < _Anims.Count; ++a)
			{
				if (_Anims[a] != null)
				{
					if (Utilities.Equals(_Anims[a]._Name, inAnimName))
					{
						_Anims[a].ReInitDefaultPosition(usePositionAsOffset);
						break;
					}
				}
			}
		}
	}
	#endregion
}
[Serializable] public class CGAnim3DEvent : UnityEngine.Events.UnityEvent<Anim3D, string>
{
	/// <summary>
	/// Only persistent listeners, the ones saved with the event, are searched; listeners added at
	/// runtime with AddListener are not seen.
	/// </summary>
	public bool HasEventName(string eventName)
	{
		for (int a = 0; a < GetPersistentEventCount(); ++a)
		{
			if (eventName == GetPersistentMethodName(a))
			{
				return true;
			}
		}
		return false;
	}
}//Anim3D Event

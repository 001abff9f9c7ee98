/*
 * Describes one named tween of a transform's local position, rotation, local scale, alpha and
 * widget color, where each track is active only when its curve has more than one key. Init binds
 * the entry to a transform and its owning Anim3D, caches the targets that alpha and color need,
 * and takes the length as the longest active duration. Play sets the clock from the mode and runs
 * Update at once. After that Anim3D calls Update each frame: it waits out the delay, sends the
 * start event once, advances time in UpdateTime and writes each track from its curve. A one-shot
 * ends in Stop, which reports back to Anim3D and then sends the done event.
 */
using UnityEngine;
using System.Collections.Generic;
using SelneRa;
using System;

[Serializable]
public class AnimBase
{
	#region PUBLIC VARIABLES
	public enum Category
	{
		General,
		In,
		Out,
		OnClick
	}

	public string _Name = string.Empty;
	public Mode _Mode = Mode.FORWARD_ONESHOT;

	public bool _IgnoreTimeScale;
	public bool _SnapToStart;

	public Category _Category;

	public bool _Reference;
	public bool _UsePositionAsOffset = true;

	public float _Delay;
	public float _TimeMultiplier = 1f;

	public float _PositionDuration;
	public AnimationCurve _Position;
	public Vector3 _FromPosition = Vector3.zero;
	public Vector3 _ToPosition = Vector3.zero;

	public float _RotationDuration;
	public AnimationCurve _Rotation;
	public Vector3 _FromRotation = Vector3.zero;
	public Vector3 _ToRotation = Vector3.zero;

	public float _ScaleDuration;
	public AnimationCurve _Scale;
	public Vector3 _FromScale = Vector3.zero;
	public Vector3 _ToScale = Vector3.zero;

	public float _AlphaDuration;
	public AnimationCurve _Alpha;
	public float _FromAlpha = 0f;
	public float _ToAlpha = 1f;

	public float _ColorDuration;
	public AnimationCurve _Color;
	public Color _FromColor = Color.white;
	public Color _ToColor = Color.white;

	public bool _DestroyOnComplete;

	public bool _TriggerEventOverride;

	public string _AudioClip;
	[Range(0f, 1f)] public float _Volume = 1f;
	public float _AudioDelay = 0f;

	public CGAnim3DEvent _OnAnimationStart;
	public CGAnim3DEvent _OnAnimationDone;
	#endregion

	#region PROTECTED VARIABLES
	protected Transform mTransform;

	protected float mLength = 0f;
	protected float mTime = 0f;

	protected bool mLengthCalculated = false;
	protected bool mDone = false;
	/// <summary>
	/// Cleared by Play and set once the delay has run out, so the start event is sent once per
	/// play.
	/// </summary>
	protected bool mPlayInvoked = false;

	/// <summary>
	/// Lower turning point for PINGPONG; it starts at 0.
	/// </summary>
	protected float mFirstKeyTime = 0f;
	protected float mDelay = 0f;
	#endregion
	#region PRIVATE VARIABLES
	Anim3D mAnimObj;
	/// <summary>
	/// Local position captured in Cache or ReInitDefaultPosition; it is added to the interpolated
	/// position when _UsePositionAsOffset is set.
	/// </summary>
	Vector3 mDefaultPosition = Vector3.zero;

	protected UIWidget mWidget = null;
	protected TextMesh mTextMesh = null;
	protected List<Material> mMaterials = null;

	/// <summary>
	/// Set from Play's argument; when it is false, Stop skips the done event unless
	/// _TriggerEventOverride is set.
	/// </summary>
	protected bool mTriggerEvent = true;
	#endregion

	#region PUBLIC FUNCTIONS
	public static bool pDebugAll = false;
	public bool _Debug;

	public bool pDone
	{
		get
		{
			return mDone;
		}
	}
	public Mode pMode
	{
		get
		{
			return _Mode;
		}
		// Only a real change clears mLengthCalculated, so UpdateTime runs CalculateLength again
		// before its next step.
		set
		{
			if (_Mode != value)
			{
				mLengthCalculated = false;
				_Mode = value;
			}
		}
	}

	/// <summary>
	/// Must run before Play or Update, because it sets the transform and owner that Cache,
	/// CalculateLength and every pose write use.
	/// </summary>
	public void Init(Transform inTransform, Anim3D animObj)
	{
		mTransform = inTransform;
		mAnimObj = animObj;
		Cache();
		CalculateLength();
	}

	/// <summary>
	/// Marks the entry done, then lets the owner raise its event and possibly destroy the
	/// GameObject, and only after that sends this entry's own done event.
	/// </summary>
	public void Stop()
	{
		mDone = true;

		if (mAnimObj != null)
		{
			mAnimObj.OnAnimationDone(_Name);
		}

		if (mTriggerEvent || _TriggerEventOverride)
		{
			SendEvent(false);
		}
	}

	/// <summary>
	/// Jumps straight to the start or end pose without touching the clock or the done flag. Alpha
	/// gets a time of 0 or _AlphaDuration, which GetAlpha normalizes to curve time 0 or 1.
	/// </summary>
	public void Reset(bool toBeginning)
	{
		if (_Scale.length > 1)
		{
			mTransform.localScale = toBeginning ? _FromScale : _ToScale;
		}

		if (_Position.length > 1)
		{
			mTransform.localPosition = (toBeginning ? _FromPosition : _ToPosition) + (_UsePositionAsOffset ? mDefaultPosition : Vector3.zero);
		}

		if (_Rotation.length > 1)
		{
			mTransform.rotation = Quaternion.Euler(toBeginning ? _FromRotation : _ToRotation);
		}

		if (_Alpha.length > 1)
		{
			SetAlpha(toBeginning ? 0f : _AlphaDuration);
		}

		if(_Color.length > 1)
		{
			mWidget.color = toBeginning ? _FromColor : _ToColor;
		}
	}

	/// <summary>
	/// Restarts from the mode's start point: time 0 for forward modes and mLength for reverse ones.
	/// </summary>
	public virtual void Play(bool triggerEvent)
	{
		if (pDebugAll || _Debug)
		{
			Debug.LogError("Playing : " + _Name + " anim on " + mAnimObj.GetObjectPath());
			CGDebug.Assert((pDebugAll || _Debug) && mAnimObj.gameObject.activeInHierarchy, "Play called for in-active object : " + mAnimObj.GetObjectPath());
		}

		mTriggerEvent = triggerEvent;

		if (pMode == Mode.REVERSE_INFINITE || pMode == Mode.REVERSE_ONESHOT)
		{
			mTime = mLength;
		}
		else
		{
			mTime = 0f;
		}

		mDone = false;
		mDelay = _Delay;
		mPlayInvoked = false;
		// Running Update now applies the first pose this frame. With a delay set, it spends one
		// frame of delay instead: _Delay 0.5 and a 0.02 s frame leave 0.48.
		Update();

		// The sound effect is requested on every play with this entry's clip, volume and audio
		// delay, as long as an owner is bound.
		if (mAnimObj != null)
		{
			//audio stuff
			AudioController.PlaySFX(_AudioClip, false, "SFX", _Volume, 1f, _AudioDelay);
		}
	}

	/// <summary>
	/// Each active track's duration is merged in with Mathf.Max against the value already held, so
	/// recalculating never shortens the length. Returns before doing any work while no owner is
	/// bound.
	/// </summary>
	public virtual void CalculateLength()
	{
		if (mAnimObj == null)
		{
			return;
		}

		if (_Scale != null && _Scale.length > 1)
		{
			mLength = Mathf.Max(mLength, _ScaleDuration);
			if (_SnapToStart)
			{
				mTransform.localScale = _FromScale;
			}
		}
		if (_Position != null && _Position.length > 1)
		{
			mLength = Mathf.Max(mLength, _PositionDuration);
			if (_SnapToStart)
			{
				mTransform.localPosition = _FromPosition;
			}
		}
		if (_Rotation != null && _Rotation.length > 1)
		{
			mLength = Mathf.Max(mLength, _RotationDuration);
			if (_SnapToStart)
			{
				mTransform.rotation = Quaternion.Euler(_FromRotation);
			}
		}
		if (_Alpha != null && _Alpha.length > 1)
		{
			mLength = Mathf.Max(mLength, _AlphaDuration);
			if (_SnapToStart)
			{
				SetAlpha(mTime);
			}
		}

		if(_Color != null && _Color.length > 1)
		{
			mLength = Mathf.Max(mLength, _ColorDuration);
			if(_SnapToStart)
			{
				mWidget.color = _FromColor;
			}
		}

		if (_Mode == Mode.REVERSE_ONESHOT || _Mode == Mode.REVERSE_INFINITE)
		{
			mTime = mLength;
		}
		else
		{
			mTime = 0f;
		}

		mLengthCalculated = true;

		if (_Mode == Mode.REVERSE_ONESHOT || _Mode == Mode.REVERSE_INFINITE)
		{
			mTime = mLength;
		}
		else
		{
			mTime = 0f;
		}
	}
	#endregion
	#region PRIVATE FUNCTIONS
	/// <summary>
	/// Looks up the targets once, at Init. Alpha goes to a UIWidget, or to a TextMesh when there is
	/// none, and also to every renderer material; color needs the UIWidget.
	/// </summary>
	protected virtual void Cache()
	{
		if(_Position != null && _Position.length > 1)
		{
			if(_UsePositionAsOffset)
			{
				mDefaultPosition = mTransform.localPosition;
			}
		}

		if(_Alpha != null && _Alpha.length > 1)
		{
			mWidget = mTransform.GetComponent<UIWidget>();
			if(mWidget == null)
			{
				mTextMesh = mTransform.GetComponent<TextMesh>();
			}

			if(mMaterials == null)
			{
				var renderers = mTransform.GetComponents<Renderer>(); //-> Cache renderers when used.
				if(renderers != null)
				{
					for(int a = 0; a < renderers.Length; ++a)
					{
						var mats = renderers[a].materials;
						if(mats != null && mats.Length > 0)
						{
							if(mMaterials == null)
							{
								mMaterials = new List<Material>();
							}
							mMaterials.AddRange(mats);
						}
					}
				}
			}
		}

		if(_Color != null && _Color.length > 1)
		{
			mWidget = mTransform.GetComponent<UIWidget>();
		}
	}
	public virtual void Update()
	{
		// A finished entry stays frozen until Play clears mDone.
		if (mDone)
		{
			return;
		}

		var dt = _IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;

		// The frame that brings the delay to zero or below still returns, so movement starts the
		// frame after; the overshoot is not carried into the clock.
		if (mDelay > 0f)
		{
			mDelay -= dt;
			return;
		}

		if (!mPlayInvoked)
		{
			SendEvent(true);
			mPlayInvoked = true;
		}

		// UpdateTime may call Stop; the pose below is still written for that frame's final time
		// value.
		UpdateTime(dt);

		if (mTransform == null)
		{
			return;
		}

		if (_Position.length > 1)
		{
			mTransform.localPosition = GetPos(mTime);
		}
		if (_Rotation.length > 1)
		{
			mTransform.rotation = GetRotation(mTime);
		}
		if (_Scale.length > 1)
		{
			mTransform.localScale = GetScale(mTime);
		}
		if (_Alpha.length > 1)
		{
			SetAlpha(mTime);
		}
		if(_Color.length > 1)
		{
			SetColor(mTime);
		}
	}
	public void SetColor(float time)
	{
		if(mWidget != null)
		{
			mWidget.color = GetColor(time);
		}
	}
	public void SetAlpha(float time)
	{
		var alpha = GetAlpha(time);
		if(mWidget != null)
		{
			mWidget.alpha = alpha;
		}

		if(mTextMesh != null)
		{
			mTextMesh.color = new Color(mTextMesh.color.r, mTextMesh.color.g, mTextMesh.color.b, alpha);
		}

		if(mMaterials != null && mMaterials.Count > 0)
		{
			for(int a = 0; a < mMaterials.Count; ++a)
			{
				// Only materials whose shader has a _TintColor property are faded, and their RGB
				// is kept.
				if(mMaterials[a].HasProperty("_TintColor"))
				{
					var color = mMaterials[a].GetColor("_TintColor");
					mMaterials[a].SetColor("_TintColor", new Color(color.r, color.g, color.b, alpha));
				}
			}
		}
	}

	public void ReInitDefaultPosition(bool usePosAsOffset)
	{
		if(_Position != null && _Position.length > 1)
		{
			_UsePositionAsOffset = usePosAsOffset;
			mDefaultPosition = mTransform.localPosition;
		}
	}

	/// <summary>
	/// Advances mTime by dt times _TimeMultiplier according to the mode. For FORWARD_INFINITE with
	/// length 2, mTime 1.99 plus 0.02 gives 2.01, so it wraps to 0 and the extra 0.01 is dropped.
	/// </summary>
	void UpdateTime(float dt)
	{
		if (!mLengthCalculated)
		{
			CalculateLength();
		}

		switch (_Mode)
		{
			case Mode.FORWARD_INFINITE:
				{
					mTime += dt * _TimeMultiplier;
					if (mTime >= mLength)
					{
						mTime = 0f;
					}
				}
				break;
			case Mode.FORWARD_ONESHOT:
				{
					mTime += dt * _TimeMultiplier;
					if (mTime >= mLength)
					{
						Stop();
						return;
					}
				}
				break;
			case Mode.REVERSE_INFINITE:
				{
					mTime -= dt * _TimeMultiplier;
					if (mTime <= 0f)
					{
						mTime = mLength;
					}
				}
				break;
			case Mode.REVERSE_ONESHOT:
				{
					mTime -= dt * _TimeMultiplier;
					if (mTime <= 0f)
					{
						// The time is clamped to zero so the last pose written is the start pose.
						// Play restores the full length if it is played again.
						mTime = 0f;
						Stop();
						return;
					}
				}
				break;
			case Mode.PINGPONG:
				{
					mTime += dt * _TimeMultiplier;
					// Flips direction at the ends by overwriting _TimeMultiplier with -1 or 1, so
					// after the first turn it runs at unit speed whatever it was set to.
					if (_TimeMultiplier > 0f && mTime >= mLength)
					{
						_TimeMultiplier = -1f;
					}
					else if (_TimeMultiplier < 0f && mTime <= mFirstKeyTime)
					{
						_TimeMultiplier = 1f;
					}
				}
				break;
		}
	}

	/// <summary>
	/// Divides time by the track's own duration so the curve is read on its own clock: with
	/// duration 2, time 1 reads the curve at 0.5. The result lerps unclamped between From and To,
	/// so curve values above 1 overshoot.
	/// </summary>
	public Vector3 GetPos(float time)
	{
		time /= _PositionDuration;
		var localPosition = Vector3.LerpUnclamped(_FromPosition, _ToPosition, _Position.Evaluate(time));
		if (_UsePositionAsOffset)
		{
			localPosition += mDefaultPosition;
		}
		return localPosition;
	}

	public Quaternion GetRotation(float time)
	{
		time /= _RotationDuration;
		return Quaternion.Euler(Vector3.LerpUnclamped(_FromRotation, _ToRotation, _Rotation.Evaluate(time)));
	}

	public Vector3 GetScale(float time)
	{
		time /= _ScaleDuration;
		return Vector3.LerpUnclamped(_FromScale, _ToScale, _Scale.Evaluate(time));
	}

	public float GetAlpha(float time)
	{
		time /= _AlphaDuration;
		return Mathf.LerpUnclamped(_FromAlpha, _ToAlpha, _Alpha.Evaluate(time));
	}

	Color GetColor(float time)
	{
		time /= _ColorDuration;
		return Color.LerpUnclamped(_FromColor, _ToColor, _Color.Evaluate(time));
	}
	/// <summary>
	/// Start events go to _OnAnimationStart and done events to _OnAnimationDone, both with the
	/// owner and this name; with debugging on, each persistent listener's target and method is
	/// logged first.
	/// </summary>
	void SendEvent(bool start)
	{
		if (start)
		{
			if (_OnAnimationStart != null)
			{
				if (pDebugAll || _Debug)
				{
					var eventCount = _OnAnimationStart.GetPersistentEventCount();
					string eventMsg = mAnimObj.GetObjectPath() + ", Anim Name : " + _Name + " Started";
					if (eventCount > 0)
					{
						for (int a = 0; a < eventCount; ++a)
						{
							eventMsg += "\n" + _OnAnimationStart.GetPersistentTarget(a) + ":" + _OnAnimationStart.GetPersistentMethodName(a);
						}
					}
					else
					{
						eventMsg += " No Listeners";
					}

					Debug.LogError(eventMsg);
				}
				_OnAnimationStart.Invoke(mAnimObj, _Name);
			}
		}
		else
		{
			if (_OnAnimationDone != null)
			{
				if (pDebugAll || _Debug)
				{
					var eventCount = _OnAnimationDone.GetPersistentEventCount();
					string eventMsg = mAnimObj.GetObjectPath() + "Anim Name : " + _Name + " Completed";
					if (eventCount > 0)
					{
						for (int a = 0; a < eventCount; ++a)
						{
							eventMsg += "\n" + _OnAnimationDone.GetPersistentTarget(a) + ":" + _OnAnimationDone.GetPersistentMethodName(a);
						}
					}
					else
					{
						eventMsg += " No Listeners";
					}
					Debug.LogError(eventMsg);
				}
				_OnAnimationDone.Invoke(mAnimObj, _Name);
			}
		}//Done
	}
	#endregion

	/// <summary>
	/// MemberwiseClone copies every field, so references such as the events, widget and material
	/// list stay shared. The five curves are rebuilt from their keys so the copy's curves can be
	/// edited on their own.
	/// </summary>
	public AnimBase Clone()
	{
		var cAnimBase = (AnimBase)this.MemberwiseClone();

		//now clone the animation curves...
		cAnimBase._Position = new AnimationCurve();
		cAnimBase._Position.keys = this._Position.keys;

		cAnimBase._Rotation = new AnimationCurve();
		cAnimBase._Rotation.keys = this._Rotation.keys;

		cAnimBase._Scale = new AnimationCurve();
		cAnimBase._Scale.keys = this._Scale.keys;

		cAnimBase._Alpha = new AnimationCurve();
		cAnimBase._Alpha.keys = this._Alpha.keys;

		cAnimBase._Color = new AnimationCurve();
		cAnimBase._Color.keys = this._Color.keys;

		return cAnimBase;
	}

	/// <summary>
	/// Gives all five curves an empty instance, since Update and Reset read each curve's length
	/// directly.
	/// </summary>
	public static AnimBase Create()
	{
		return new AnimBase() { _Position = new AnimationCurve(), _Rotation = new AnimationCurve(), _Scale = new AnimationCurve(), _Alpha = new AnimationCurve(), _Color = new AnimationCurve() };
	}
}

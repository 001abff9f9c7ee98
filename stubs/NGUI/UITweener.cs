// Stand-in for NGUI (Tasharen) UITweener and its tweens TweenAlpha, TweenColor, TweenPosition, TweenScale and
// TweenVolume. An enabled tween advances in Update on the stand-in clock (Time.deltaTime, or
// Time.unscaledDeltaTime when ignoreTimeScale), after its delay, from 'from' (factor 0) to 'to' (factor 1) in
// 'duration' seconds, forward or in reverse; style Loop and PingPong go on for ever. When a Once tween ends it
// disables itself, calls onFinished (UITweener.current set; one-shot entries once) and sends callWhenFinished
// to eventReceiver.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	/// <summary>The tween whose onFinished list is being called.</summary>
	public static UITweener current;

	public Method method = Method.Linear;
	public Style style = Style.Once;
	/// <summary>Shapes the progress when set (time 0..1 to value 0..1).</summary>
	public AnimationCurve animationCurve;
	/// <summary>Runs on the unscaled clock.</summary>
	public bool ignoreTimeScale = true;
	/// <summary>Seconds to wait before starting.</summary>
	public float delay = 0f;
	/// <summary>Seconds from start to end.</summary>
	public float duration = 1f;

	public List<EventDelegate> onFinished = new List<EventDelegate>();

	/// <summary>Object that gets the message callWhenFinished when the tween ends.</summary>
	public GameObject eventReceiver;
	public string callWhenFinished;

	bool mStarted;
	float mDelayLeft;
	float mAmountPerDelta = 1000f;
	float mFactor;

	/// <summary>Change of the factor per second (negative when playing in reverse).</summary>
	public float amountPerDelta
	{
		get
		{
			if (duration == 0f) return 1000f * Mathf.Sign(mAmountPerDelta);
			float apd = Mathf.Abs(1f / duration) * Mathf.Sign(mAmountPerDelta);
			mAmountPerDelta = apd;
			return apd;
		}
	}

	/// <summary>Progress 0..1.</summary>
	public float tweenFactor
	{
		get { return mFactor; }
		set { mFactor = Mathf.Clamp01(value); }
	}

	/// <summary>+1 playing forward, -1 in reverse.</summary>
	public int direction { get { return mAmountPerDelta < 0f ? -1 : 1; } }

	void Start()
	{
		DoUpdate();
	}

	void Update()
	{
		DoUpdate();
	}

	void DoUpdate()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!mStarted)
		{
			mStarted = true;
			mDelayLeft = delay;
			delta = 0f;
		}

		if (mDelayLeft > 0f)
		{
			mDelayLeft -= delta;
			if (mDelayLeft > 0f) return;
			delta = -mDelayLeft;
			mDelayLeft = 0f;
		}

		float apd = amountPerDelta;
		mFactor += (duration == 0f) ? apd : apd * delta;

		if (style == Style.Loop)
		{
			if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
			else if (mFactor < 0f) mFactor -= Mathf.Floor(mFactor);
		}
		else if (style == Style.PingPong)
		{
			if (mFactor > 1f)
			{
				mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
				mAmountPerDelta = -mAmountPerDelta;
			}
			else if (mFactor < 0f)
			{
				mFactor = -mFactor;
				mFactor -= Mathf.Floor(mFactor);
				mAmountPerDelta = -mAmountPerDelta;
			}
		}

		if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			enabled = false;
			Finish();
		}
		else
		{
			Sample(mFactor, false);
		}
	}

	void Finish()
	{
		UITweener prev = current;
		current = this;
		try
		{
			EventDelegate.Execute(onFinished);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		}
		finally
		{
			current = prev;
		}
	}

	public void AddOnFinished(Action del) { EventDelegate.Add(onFinished, del); }

	/// <summary>Shows the tween at that factor (0 = from, 1 = to), shaped by method and curve.</summary>
	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		if (method == Method.EaseIn)
		{
			val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
		}
		else if (method == Method.EaseOut)
		{
			val = Mathf.Sin(0.5f * Mathf.PI * val);
		}
		else if (method == Method.EaseInOut)
		{
			const float pi2 = Mathf.PI * 2f;
			val = val - Mathf.Sin(val * pi2) / pi2;
		}
		OnUpdate(animationCurve != null ? animationCurve.Evaluate(val) : val, isFinished);
	}

	/// <summary>Plays forward from where it is.</summary>
	public void Play()
	{
		Play(true);
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	/// <summary>Plays in the direction asked, from where it is, and enables the tween.</summary>
	public void Play(bool forward)
	{
		mAmountPerDelta = Mathf.Abs(amountPerDelta);
		if (!forward) mAmountPerDelta = -mAmountPerDelta;
		enabled = true;
	}

	/// <summary>Goes back to the start of the current direction (factor 0 forward, 1 reverse) and shows it; the delay starts again.</summary>
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mAmountPerDelta < 0f ? 1f : 0f;
		Sample(mFactor, false);
	}

	/// <summary>Back to factor 0 playing forward, the delay to come again; nothing shown until it runs.</summary>
	public void ResetTween()
	{
		mStarted = false;
		mFactor = 0f;
		mAmountPerDelta = Mathf.Abs(mAmountPerDelta);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>The tween T on the object (added when missing), reset to play forward over duration from now.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.mStarted = false;
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mAmountPerDelta = Mathf.Abs(comp.amountPerDelta);
		comp.style = Style.Once;
		comp.animationCurve = null;
		comp.eventReceiver = null;
		comp.callWhenFinished = null;
		comp.onFinished.Clear();
		comp.enabled = true;
		return comp;
	}
}

/// <summary>Tweens the alpha of the widget or panel on the object.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	UIRect mRect;
	float mValue = 1f;

	UIRect rect
	{
		get
		{
			if (mRect == null) mRect = GetComponent<UIRect>();
			return mRect;
		}
	}

	public float value
	{
		get { return rect != null ? rect.alpha : mValue; }
		set
		{
			mValue = value;
			if (rect != null) rect.alpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Mathf.Lerp(from, to, factor);
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = UITweener.Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

/// <summary>Tweens the colour of the widget on the object (or only its own value when there is none).</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	Color mColor = Color.white;

	public Color value
	{
		get
		{
			UIWidget w = GetComponent<UIWidget>();
			return w != null ? w.color : mColor;
		}
		set
		{
			mColor = value;
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) w.color = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = Color.Lerp(from, to, factor);
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = UITweener.Begin<TweenColor>(go, duration);
		comp.from = comp.value;
		comp.to = color;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

/// <summary>Tweens the object's position (local, or world when worldSpace).</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;
	public bool worldSpace = false;

	public Vector3 value
	{
		get { return worldSpace ? transform.position : transform.localPosition; }
		set
		{
			if (worldSpace) transform.position = value;
			else transform.localPosition = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from * (1f - factor) + to * factor;
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		return Begin(go, duration, pos, false);
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos, bool worldSpace)
	{
		TweenPosition comp = UITweener.Begin<TweenPosition>(go, duration);
		comp.worldSpace = worldSpace;
		comp.from = comp.value;
		comp.to = pos;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

/// <summary>Tweens the object's local scale.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value
	{
		get { return transform.localScale; }
		set { transform.localScale = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from * (1f - factor) + to * factor;
	}

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = UITweener.Begin<TweenScale>(go, duration);
		comp.from = comp.value;
		comp.to = scale;
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

/// <summary>Tweens the volume of the AudioSource on the object.</summary>
public class TweenVolume : UITweener
{
	public float from = 1f;
	public float to = 1f;

	AudioSource mSource;

	public AudioSource audioSource
	{
		get
		{
			if (mSource == null) mSource = GetComponent<AudioSource>();
			return mSource;
		}
	}

	public float value
	{
		get { return audioSource != null ? audioSource.volume : 0f; }
		set { if (audioSource != null) audioSource.volume = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		value = from * (1f - factor) + to * factor;
	}

	public static TweenVolume Begin(GameObject go, float duration, float targetVolume)
	{
		TweenVolume comp = UITweener.Begin<TweenVolume>(go, duration);
		comp.from = comp.value;
		comp.to = targetVolume;
		return comp;
	}
}

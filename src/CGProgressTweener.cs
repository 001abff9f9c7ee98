using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fills a progress bar from one value to another over _Duration seconds and then calls the
/// listeners added with AddOnFinished.
/// </summary>
public class CGProgressTweener : MonoBehaviour
{
	/// <summary>
	/// The bar that is filled; the one on this object when none is assigned.
	/// </summary>
	public UIProgressBar _ProgressBar;

	/// <summary>
	/// Length of a tween in seconds.
	/// </summary>
	public float _Duration = 1f;

	private List<Action> mOnFinished = new List<Action>();
	private float mValue = 0f;
	private float mFrom = 0f;
	private float mTo = 0f;
	private float mElapsed = 0f;
	private bool mPlaying = false;

	/// <summary>
	/// A copy of the listeners, so that a caller can remove them while walking it.
	/// </summary>
	public List<Action> onFinished
	{
		get { return new List<Action>(mOnFinished); }
	}

	/// <summary>
	/// The bar's fill, 0 to 1.
	/// </summary>
	public float Value
	{
		get
		{
			UIProgressBar lBar = GetBar();
			return lBar != null ? lBar.value : mValue;
		}
		set
		{
			mValue = value;
			UIProgressBar lBar = GetBar();
			if (lBar != null)
			{
				lBar.value = value;
			}
		}
	}

	public void AddOnFinished(Action inListener)
	{
		if (inListener != null)
		{
			mOnFinished.Add(inListener);
		}
	}

	public void RemoveOnFinished(Action inListener)
	{
		mOnFinished.Remove(inListener);
	}

	/// <summary>
	/// Fills the bar from inFrom to inTo over _Duration seconds.
	/// </summary>
	public void PlayTween(float inFrom, float inTo)
	{
		mFrom = inFrom;
		mTo = inTo;
		mElapsed = 0f;
		mPlaying = true;
		Value = inFrom;
	}

	void Update()
	{
		if (!mPlaying)
		{
			return;
		}

		mElapsed += Time.deltaTime;
		float lProgress = _Duration > 0f ? Mathf.Clamp01(mElapsed / _Duration) : 1f;
		Value = Mathf.Lerp(mFrom, mTo, lProgress);

		if (lProgress >= 1f)
		{
			mPlaying = false;
			foreach (Action lListener in onFinished)
			{
				lListener();
			}
		}
	}

	UIProgressBar GetBar()
	{
		if (_ProgressBar == null)
		{
			_ProgressBar = GetComponent<UIProgressBar>();
		}
		return _ProgressBar;
	}
}

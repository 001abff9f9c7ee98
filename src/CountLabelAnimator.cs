using System;
using UnityEngine;

/// <summary>
/// Counts a number on a label from one value to another over a given time, e.g. a match score
/// counting up from 0 or the medals moving to their new total.
/// </summary>
public class CountLabelAnimator : MonoBehaviour
{
	/// <summary>
	/// What to count: the value to end on, the value to start from, and the number format of the
	/// label (e.g. "0000"; none writes the plain number).
	/// </summary>
	public class CountLabelData
	{
		public int _EndValue;
		public int _StartValue;
		public string _Format;

		public CountLabelData(int inEndValue, int inStartValue, string inFormat = null)
		{
			_EndValue = inEndValue;
			_StartValue = inStartValue;
			_Format = inFormat;
		}
	}

	public UILabel countLabel;

	private CountLabelData mData = null;
	private float mDuration = 0f;
	private float mElapsed = 0f;
	private Action mOnComplete = null;
	private bool mHasFinished = true;

	/// <summary>
	/// True when no count is running: before the first one and once the last has ended.
	/// </summary>
	public bool pHasFinished
	{
		get { return mHasFinished; }
	}

	/// <summary>
	/// Writes the start value and counts to the end value over inDuration seconds, then calls
	/// inOnComplete. A new count replaces one that is running.
	/// </summary>
	public void StartCountAnimation(CountLabelData inData, float inDuration, Action inOnComplete = null)
	{
		if (inData == null)
		{
			return;
		}

		mData = inData;
		mDuration = inDuration;
		mElapsed = 0f;
		mOnComplete = inOnComplete;
		mHasFinished = false;
		enabled = true;
		SetValue(inData._StartValue);
	}

	void Update()
	{
		if (mHasFinished || mData == null)
		{
			return;
		}

		mElapsed += Time.deltaTime;
		float lProgress = mDuration > 0f ? Mathf.Clamp01(mElapsed / mDuration) : 1f;
		SetValue(Mathf.RoundToInt(Mathf.Lerp(mData._StartValue, mData._EndValue, lProgress)));

		if (lProgress >= 1f)
		{
			mHasFinished = true;
			Action lOnComplete = mOnComplete;
			mOnComplete = null;
			if (lOnComplete != null)
			{
				lOnComplete();
			}
		}
	}

	void SetValue(int inValue)
	{
		if (countLabel != null)
		{
			countLabel.text = string.IsNullOrEmpty(mData._Format) ? inValue.ToString() : inValue.ToString(mData._Format);
		}
	}
}

// Stand-in for NGUI (Tasharen) UIToggle and the older UICheckbox: an on/off state that a click flips; UIToggle
// calls its onChange list with UIToggle.current set, and shows the state on its activeSprite's alpha; toggles
// sharing a group number other than 0 are exclusive. No input is read here.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : UIWidgetContainer
{
	static readonly List<UIToggle> mList = new List<UIToggle>();

	/// <summary>The toggle whose onChange list is being called.</summary>
	public static UIToggle current;

	/// <summary>While true, toggles ignore clicks (the game raises and lowers it).</summary>
	public static bool pBlockEvents;

	/// <summary>Toggles of the same non-zero group are exclusive: turning one on turns the others off.</summary>
	public int group = 0;

	/// <summary>Shown (alpha 1) while the toggle is on, hidden (alpha 0) while off.</summary>
	public UIWidget activeSprite;

	/// <summary>Whether a click may turn an active toggle of a group off.</summary>
	public bool optionCanBeNone = false;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] bool mIsActive;

	/// <summary>The state; setting a new one calls onChange.</summary>
	public bool value
	{
		get { return mIsActive; }
		set { Set(value, true); }
	}

	void Start()
	{
		if (activeSprite != null) activeSprite.alpha = mIsActive ? 1f : 0f;
	}

	void OnEnable()
	{
		if (!mList.Contains(this)) mList.Add(this);
	}

	void OnDisable()
	{
		mList.Remove(this);
	}

	/// <summary>The click message: flips the state.</summary>
	public void OnClick()
	{
		if (pBlockEvents || !enabled) return;
		if (group != 0 && mIsActive && !optionCanBeNone) return;
		value = !mIsActive;
	}

	public void Set(bool state, bool notify = true)
	{
		if (mIsActive == state) return;

		if (state && group != 0)
		{
			for (int i = 0; i < mList.Count; ++i)
			{
				UIToggle other = mList[i];
				if (other != null && other != this && other.group == group && other.mIsActive) other.Set(false, notify);
			}
		}

		mIsActive = state;
		if (activeSprite != null) activeSprite.alpha = state ? 1f : 0f;

		if (notify && current == null)
		{
			UIToggle prev = current;
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = prev;
			}
		}
	}
}

/// <summary>Stand-in for NGUI's older UICheckbox: a checked state that a click flips.</summary>
public class UICheckbox : MonoBehaviour
{
	[SerializeField] bool mChecked = true;

	public bool isChecked
	{
		get { return mChecked; }
		set { mChecked = value; }
	}

	/// <summary>The click message: flips the state.</summary>
	public void OnClick()
	{
		if (enabled) isChecked = !isChecked;
	}
}

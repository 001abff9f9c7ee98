// Stand-in for NGUI (Tasharen) EventDelegate: a callback kept in a list that NGUI widgets (UIButton.onClick,
// UIToggle.onChange, UIProgressBar.onChange, UITweener.onFinished) call in order; one-shot entries are dropped
// after their first call.
using System;
using System.Collections.Generic;

public class EventDelegate
{
	Action mCallback;

	/// <summary>Removed from its list after it has been called once.</summary>
	public bool oneShot;

	public EventDelegate() { }

	public EventDelegate(Action callback)
	{
		mCallback = callback;
	}

	public EventDelegate(Action callback, bool oneShot)
	{
		mCallback = callback;
		this.oneShot = oneShot;
	}

	public bool isValid { get { return mCallback != null; } }

	/// <summary>Calls the callback; false when there is none.</summary>
	public bool Execute()
	{
		if (mCallback == null) return false;
		mCallback();
		return true;
	}

	public bool Equals(Action callback)
	{
		return mCallback != null && mCallback == callback;
	}

	/// <summary>Calls every entry of the list in order; one-shot entries are taken out before their call.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del == null)
			{
				list.RemoveAt(i);
				continue;
			}
			if (del.oneShot)
				list.RemoveAt(i);
			else
				++i;
			del.Execute();
		}
	}

	/// <summary>Replaces the whole list by this one callback.</summary>
	public static EventDelegate Set(List<EventDelegate> list, Action callback)
	{
		if (list == null) return null;
		EventDelegate del = new EventDelegate(callback);
		list.Clear();
		list.Add(del);
		return del;
	}

	public static EventDelegate Add(List<EventDelegate> list, Action callback)
	{
		return Add(list, callback, false);
	}

	/// <summary>Appends the callback unless it is already in the list (then the entry found is returned).</summary>
	public static EventDelegate Add(List<EventDelegate> list, Action callback, bool oneShot)
	{
		if (list == null) return null;
		for (int i = 0; i < list.Count; ++i)
		{
			EventDelegate existing = list[i];
			if (existing != null && existing.Equals(callback)) return existing;
		}
		EventDelegate del = new EventDelegate(callback, oneShot);
		list.Add(del);
		return del;
	}

	public static bool Remove(List<EventDelegate> list, Action callback)
	{
		if (list == null) return false;
		for (int i = 0; i < list.Count; ++i)
		{
			EventDelegate del = list[i];
			if (del != null && del.Equals(callback))
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}
}

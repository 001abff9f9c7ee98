using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Anim3D of UI elements: the same named curve animations (AnimBase, which panels also read
/// as UiAnimBase), with a done event that hands listeners the UiAnim itself, so that a GuiPanel can
/// count the In and Out animations of its children as they finish.
/// </summary>
public class UiAnim : Anim3D
{
	/// <summary>
	/// Unity event carrying the UiAnim and the name of the animation that finished.
	/// </summary>
	[Serializable]
	public class UiAnimEvent : UnityEngine.Events.UnityEvent<UiAnim, string>
	{
		/// <summary>
		/// Checks only listeners assigned in the Inspector, since listeners added at runtime are
		/// not persistent.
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
	}

	private UiAnimEvent mOnAnimationDone = null;
	private CGAnim3DEvent mForwardedEvent = null;
	private UiAnim mForwardOwner = null;

	public UiAnim()
	{
		// A serialized list is never null in Unity; the panels read it before any Play.
		if (_Anims == null)
		{
			_Anims = new List<AnimBase>();
		}
	}

	/// <summary>
	/// Raised when any animation of this object finishes, with this UiAnim and the animation's
	/// name. Anim3D reports the end through its own event, which is passed on here.
	/// </summary>
	public new UiAnimEvent _OnAnimationDone
	{
		get
		{
			if (mOnAnimationDone == null)
			{
				mOnAnimationDone = new UiAnimEvent();
			}

			Anim3D lBase = this;
			if (lBase._OnAnimationDone == null)
			{
				lBase._OnAnimationDone = new CGAnim3DEvent();
			}
			if (mForwardedEvent != lBase._OnAnimationDone || mForwardOwner != this)
			{
				mForwardedEvent = lBase._OnAnimationDone;
				mForwardOwner = this;
				mForwardedEvent.AddListener(ForwardAnimationDone);
			}
			return mOnAnimationDone;
		}
	}

	void ForwardAnimationDone(Anim3D inAnim, string inAnimName)
	{
		if (inAnim == this)
		{
			_OnAnimationDone.Invoke(this, inAnimName);
		}
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the game's UI screens (GuiPanel, UiLoadingCursor). Keeps the stack of exclusive UIs:
/// a UI that takes the screen for itself (a promo, a profile) is pushed with SetExclusive and
/// popped with RemoveExclusive, and pCurrentExclusiveUI is the topmost one, so others can wait
/// until nothing exclusive is up.
/// </summary>
public class CGUI : MonoBehaviour
{
	/// <summary>
	/// The button that closes this UI, when it has one.
	/// </summary>
	public UIButton _BackButton;

	private static List<CGUI> mExclusiveUIs = new List<CGUI>();

	/// <summary>
	/// The exclusive UI pushed last that is still alive, or null when none is up.
	/// </summary>
	public static CGUI pCurrentExclusiveUI
	{
		get
		{
			// Destroyed UIs read as null and are dropped.
			mExclusiveUIs.RemoveAll(ui => ui == null);
			return mExclusiveUIs.Count > 0 ? mExclusiveUIs[mExclusiveUIs.Count - 1] : null;
		}
	}

	/// <summary>
	/// Puts inUI on top of the exclusive stack; a UI already on it moves to the top.
	/// </summary>
	public static void SetExclusive(CGUI inUI)
	{
		if (inUI == null)
		{
			return;
		}

		mExclusiveUIs.Remove(inUI);
		mExclusiveUIs.Add(inUI);
	}

	/// <summary>
	/// Takes inUI off the exclusive stack wherever it is; nothing happens if it is not on it.
	/// </summary>
	public static void RemoveExclusive(CGUI inUI)
	{
		mExclusiveUIs.Remove(inUI);
	}

	protected virtual void Awake()
	{
	}

	public virtual void Update()
	{
	}

	/// <summary>
	/// Shows or hides the whole UI.
	/// </summary>
	public virtual void SetVisibility(bool inVisibility)
	{
		gameObject.SetActive(inVisibility);
	}

	/// <summary>
	/// Detaches inChild from this UI's hierarchy; with inDestroy it is destroyed as well,
	/// otherwise it is deactivated.
	/// </summary>
	public void RemoveChild(GameObject inChild, bool inDestroy)
	{
		if (inChild == null)
		{
			return;
		}

		inChild.transform.parent = null;
		if (inDestroy)
		{
			Destroy(inChild);
		}
		else
		{
			inChild.SetActive(false);
		}
	}
}

using System;
using UnityEngine;

/// <summary>
/// One tab of the friends panel: its tab button and its content. pCurrentState true shows the
/// content and marks the tab selected, false hides it; null (the panel is closed) hides the
/// content and selects nothing.
/// </summary>
[Serializable]
public class UIFriendElements
{
	public GameObject _Content;
	public UIToggle _Tab;

	private bool? mCurrentState = null;

	public bool? pCurrentState
	{
		get { return mCurrentState; }
		set
		{
			mCurrentState = value;
			bool selected = value.HasValue && value.Value;

			if (_Content != null)
			{
				// The content's panel shows and hides itself (the add-friends tab fetches its random players).
				BRADADEX.PlayWithFriends.UI.IFriendsPanel panel = _Content.GetComponent<BRADADEX.PlayWithFriends.UI.IFriendsPanel>();
				if (panel == null)
					_Content.SetActive(selected);
				else if (selected)
					panel.Show();
				else
					panel.Hide();
			}
			if (_Tab != null)
			{
				_Tab.value = selected;
			}
		}
	}
}

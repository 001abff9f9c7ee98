using System;
using UnityEngine;

/// <summary>
/// Popup of a challenge from a buddy. Accepting it raises OnChallengeAccepted (the friends panel
/// closes on it); while the friends panel is open the popup knows it through SetFriendsPanelOpen.
/// </summary>
public class BuddyChallengePopup : GuiSingleton<BuddyChallengePopup>
{
	public event Action OnChallengeAccepted;

	private bool mIsFriendsPanelOpen = false;

	public bool pIsFriendsPanelOpen { get { return mIsFriendsPanelOpen; } }

	public void SetFriendsPanelOpen(bool inIsOpen)
	{
		mIsFriendsPanelOpen = inIsOpen;
	}

	public void OnAcceptClicked()
	{
		Hide(true);
		if (OnChallengeAccepted != null)
		{
			OnChallengeAccepted();
		}
	}

}

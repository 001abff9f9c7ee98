using System;
using BRADADEX.WebService;
using UnityEngine;

/// <summary>
/// Popup of a challenge from a buddy: a challenge the server sends is queued as a challenge banner, whose button accepts it.
/// Accepting answers the challenge on the server (which then sends both players the room of the match) and raises
/// OnChallengeAccepted (the friends panel closes on it); while the friends panel is open the popup knows it through
/// SetFriendsPanelOpen.
/// </summary>
public class BuddyChallengePopup : GuiSingleton<BuddyChallengePopup>
{
	public event Action OnChallengeAccepted;

	private bool mIsFriendsPanelOpen = false;
	private string mChallengerBuddyCode;

	public bool pIsFriendsPanelOpen { get { return mIsFriendsPanelOpen; } }

	public void SetFriendsPanelOpen(bool inIsOpen)
	{
		mIsFriendsPanelOpen = inIsOpen;
	}

	protected override void Awake()
	{
		base.Awake();
		BuddyChallengeMessage.OnBuddyChallenge += HandleBuddyChallenge;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		BuddyChallengeMessage.OnBuddyChallenge -= HandleBuddyChallenge;
	}

	private void HandleBuddyChallenge(BannerNotificationManager.BannerMessageData challenge)
	{
		challenge.bannerType = BannerNotificationManager.BannerType.FriendChallenge;
		challenge.OnClickOk = () =>
		{
			mChallengerBuddyCode = challenge.BuddyCode;
			OnAcceptClicked();
		};
		Singleton<BannerNotificationManager>.Instance.AddUserNotifyList(challenge);
	}

	public void OnAcceptClicked()
	{
		Hide(true);
		if (!string.IsNullOrEmpty(mChallengerBuddyCode))
		{
			GSBuddyChallenge.RespondToChallenge(BuddyStatuses.Approved, mChallengerBuddyCode);
		}
		if (OnChallengeAccepted != null)
		{
			OnChallengeAccepted();
		}
	}

}

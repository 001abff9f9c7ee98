/*
 * Shows one accepted-friend-request row with a challenge action, fed either by a CGPlayerInfo or
 * by a RemotePlayerData. Each Init variant stores its player and fills the text. The matching
 * Handle method bumps two achievements and hands the stored player to its callback.
 */
using SelneRa.Gameplay.Achievements;
using UnityEngine;

public class UiFriendAcceptedItem : MonoBehaviour
{

	public GameObject _AcceptedItemContainer;
	public SelneRa.UI.UIProfilePicture2D _IconImage;
	public UILabel _DisplayText;

	public System.Action<SelneRa.CGPlayerInfo> OnChallengeClicked;
	public System.Action<BRADADEX.RemotePlayerData> OnChallengeClickedGS;

	SelneRa.CGPlayerInfo mPlayerInfo;
	BRADADEX.RemotePlayerData mPlayerInfoGS;

	public void Init(SelneRa.CGPlayerInfo playerInfo)
	{
		// A null player leaves the row's state unchanged.
		if (playerInfo != null)
		{
			gameObject.SetActive(true);
			mPlayerInfo = playerInfo;
			// Only this path sets the profile picture; InitGS leaves the icon as it was.
			_IconImage.UserID = playerInfo._UUID;
			_DisplayText.text = string.Format(Localization.Get("accepted_friend_request"), playerInfo.Name);
			_AcceptedItemContainer.SetActive(true);
		}
	}

	public void Reset()
	{
		// Hides only the container; the item's own GameObject stays active.
		_AcceptedItemContainer.SetActive(false);
	}

	public void HandleChallengeClicked()
	{
		// Achievement progress is counted on every click, even when no callback is set.
		CGGooglePlayAchievementManager.Instance.IncrementAchievement(2, 1);
		CGAchievementManager.SetAchievement(AchievementType.AddFriends, 1);
		if (OnChallengeClicked != null)
		{
			OnChallengeClicked(mPlayerInfo);
		}
	}

	public void InitGS(BRADADEX.RemotePlayerData playerInfo)
	{
		// An empty display name leaves the row unchanged.
		if (!string.IsNullOrEmpty(playerInfo.displayName))
		{
			gameObject.SetActive(true);
			mPlayerInfoGS = playerInfo;
			_DisplayText.text = string.Format(Localization.Get("accepted_friend_request"), playerInfo.displayName);
			_AcceptedItemContainer.SetActive(true);
		}
	}

	public void HandleChallengeClickedGS()
	{
		CGGooglePlayAchievementManager.Instance.IncrementAchievement(2, 1);
		CGAchievementManager.SetAchievement(AchievementType.AddFriends, 1);
		if (OnChallengeClickedGS != null)
		{
			OnChallengeClickedGS(mPlayerInfoGS);
		}
	}
}

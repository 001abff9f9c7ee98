using UnityEngine;
using SelneRa;

/// <summary>
/// The "play with friends" screen: its tabs Inbox (challenges received), Friends (challenge a
/// friend) and World (challenges sent), the count of open challenges, and the way into the stage
/// selection for a challenge.
/// </summary>
public class UiPlayWithFriends : GuiSingleton<UiPlayWithFriends>
{
	public const string TabInbox = "Inbox";
	public const string TabFriends = "Friends";
	public const string TabWorld = "World";

	/// <summary>
	/// Set when a challenge match has ended, so the next menu shown may show an interstitial.
	/// </summary>
	public static bool pShowInterstitials;

	public UiChallenges _ChallengesUI;

	public UIToggle _InboxBtn;
	public UIToggle _FriendsBtn;
	public UIToggle _WorldChallengesBtn;

	/// <summary>
	/// The badge with the number of challenges waiting for an answer.
	/// </summary>
	public GameObject _ChallengesCountBadge;
	public UILabel _ChallengesCountLabel;

	string mTab = TabInbox;

	public string pTab
	{
		get { return mTab; }
	}

	/// <summary>
	/// Shows the screen on that tab ("Inbox", "Friends" or "World").
	/// </summary>
	public static void ShowUI(string tab)
	{
		UiPlayWithFriends ui = Instance;
		if (ui == null)
		{
			Debug.LogWarning("UiPlayWithFriends: no play-with-friends screen in the scene");
			return;
		}
		ui.SelectTab(tab);
		ui.Show(true);
	}

	/// <summary>
	/// Challenges that player (by user id) again: the stage selection opens for a friend's
	/// challenge.
	/// </summary>
	public static void ChallengeOfflineAgain(string userId)
	{
		CGPlayerInfo player = FriendManager.GetFriendByUUID(userId);
		UiStageSelection.ShowStageSelection("ChallengeFriends", player);
		if (Instance != null)
		{
			Instance.Hide(true);
		}
	}

	/// <summary>
	/// The challenge button of a friend's row: the stage selection opens for that friend.
	/// </summary>
	public void OnChallengeFriendsGS(UiFriendItem friendItem)
	{
		if (friendItem == null)
		{
			return;
		}
		UiStageSelection.ShowStageSelectionGS("ChallengeFriends", friendItem.pFriendInfoGS);
		Hide(true);
	}

	public void OnChallengesUpdated(int count)
	{
		if (_ChallengesCountBadge != null)
		{
			_ChallengesCountBadge.SetActive(count > 0);
		}
		if (_ChallengesCountLabel != null)
		{
			_ChallengesCountLabel.text = count.ToString();
		}
	}

	void SelectTab(string tab)
	{
		mTab = string.IsNullOrEmpty(tab) ? TabInbox : tab;
		UIToggle toggle = mTab == TabFriends ? _FriendsBtn : (mTab == TabWorld ? _WorldChallengesBtn : _InboxBtn);
		if (toggle != null)
		{
			toggle.value = true;
		}
	}
}

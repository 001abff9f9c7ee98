/*
 * Fills the friends screen with friend rows and invitable Facebook friends, and drives the edit,
 * done, add and invite buttons. Start and a successful Facebook login both rebuild the list with
 * AddFriendsGS and then update the no-friends notice. Each list entry is a ChallengeFriendsData
 * that _FriendsMenu turns into a row. Edit and Done switch the menu's edit mode, and Done also
 * saves UserData and tells the challenges screen that friend status changed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SelneRa.UI;
using SelneRa;
using SelneRa.Facebook;
using SelneRa.Gameplay.Achievements;
using BRADADEX.WebService;
using BRADADEX;

/// <summary>
/// One list entry. In AddFriendsGS, a friend has _PlayerInfoGS set and _FBUser null; an invitable
/// friend has _FBUser plus an empty RemotePlayerData; the section header has only an empty
/// RemotePlayerData.
/// </summary>
[Serializable]
public class ChallengeFriendsData
{
    public CGPlayerInfo _PlayerInfo;
    public SelneRa.Facebook.User _FBUser;
	public RemotePlayerData _PlayerInfoGS;
}

public class UiFriends : MonoBehaviour {
    public UIGrid _Grid;
    public UiFriendsMenu _FriendsMenu;

    public GameObject _EditButton;
    public GameObject _DoneButton;
    public GameObject _NoFriends;

	void Start() {
	    AddFriendsGS();
		HandleNoFriends();
        // The subscription is removed in OnDestroy.
        FacebookManager.Instance.OnLogin += OnFBLogin;
	}

    /// <summary>
    /// Invitable friends are only added while logged in to Facebook, so a successful login rebuilds
    /// the list.
    /// </summary>
    void OnFBLogin(bool isSuccess) {
        if (isSuccess) {
            AddFriendsGS();
			HandleNoFriends();
        }
    }

	void HandleNoFriends() {
		// The edit button and the no-friends notice are exclusive, based on the count in the
		// pFriendsGS list that the screen displays.
		_EditButton.gameObject.SetActive((FriendManager.pInstance.pFriendsGS.Count == 0) ? (false) : (true));
		_NoFriends.SetActive((FriendManager.pInstance.pFriendsGS.Count == 0) ? (true) : (false));	
	}
	
	public void OnClickEdit() {
        _DoneButton.SetActive(true);
        _EditButton.SetActive(false);
        _FriendsMenu.OnClickEdit(true);
	}

	public void OnClickDone() {
        _EditButton.SetActive(true);
        _DoneButton.SetActive(false);
        _FriendsMenu.OnClickEdit(false);		
		// Saved here because blocking and unblocking during edit mode go through
		// UserData.UpdateBlockedList.
		UserData.Save();
		GuiSingleton<UiPlayWithFriends>.Instance._ChallengesUI.FriendStatusChanged();
	}

    public void OnClickAddFriends() {
        UiAddFriends.ShowUi();
        _EditButton.gameObject.SetActive(false);
    }

	public void OnClickInvite() {
		// The handler removes itself when it runs, so each invite gets one result callback.
		FacebookManager.Instance.OnSendAppInvites += OnInviteFriendsEvent;
		FacebookManager.Instance.SendAppInviteToFriends();
	}

	/// <summary>
	/// Raises the invite friends event.
	/// Shows a notification when the invite succeeded.
	/// </summary>
	/// <param name="success">If set to <c>true</c> success.</param>
	private void OnInviteFriendsEvent(bool success)
	{
		FacebookManager.Instance.OnSendAppInvites -= OnInviteFriendsEvent;
		if(success)
		{
			NotificationPanel.ShowUI(Localization.Get("invite_friends_success"));
		}
	}

    public void AddFriends() {

        // The sort happens in place and reorders FriendManager's own list.
        FriendManager.pInstance.pFriends.Sort();

        List<ChallengeFriendsData> allFriends = new List<ChallengeFriendsData>();
        for (int i = 0; i < FriendManager.pInstance.pFriends.Count; i++) {
            if (FriendManager.pInstance.pFriends[i].pIsBlocked) {
                continue;
            }
            ChallengeFriendsData cData = new ChallengeFriendsData();
            cData._PlayerInfo = FriendManager.pInstance.pFriends[i];
            cData._FBUser = null;
            allFriends.Add(cData);
        }

        // Blocked friends are put as second entity in the list.
        for (int i = 0; i < FriendManager.pInstance.pFriends.Count; i++) {
            if (!FriendManager.pInstance.pFriends[i].pIsBlocked) {
                continue;
            }
            ChallengeFriendsData cData = new ChallengeFriendsData();
            cData._PlayerInfo = FriendManager.pInstance.pFriends[i];
            cData._FBUser = null;
            allFriends.Add(cData);
        }
				
        #region Invitable Friends
		
		if (FacebookManager.pIsLoggedIn) {             
			// An entry with both fields null marks the start of the invitable section and is only
			// added when there is at least one invitable friend.
			if (FacebookManager.Instance.InvitableFriends.Count > 0) {
				ChallengeFriendsData fbData = new ChallengeFriendsData();
				fbData._FBUser = null;
				fbData._PlayerInfo = null;
				allFriends.Add(fbData);
			}

			// The shuffle happens in place, so FacebookManager's list order changes as well.
			Utilities.ShuffleList(FacebookManager.Instance.InvitableFriends);
			for (int i = 0; i < FacebookManager.Instance.InvitableFriends.Count; i++) {
				ChallengeFriendsData fbData = new ChallengeFriendsData();
				fbData._FBUser = FacebookManager.Instance.InvitableFriends[i];
				fbData._PlayerInfo = null;
				allFriends.Add(fbData);
			}
		}
        #endregion
		
        // An empty list leaves the menu untouched, but the grid is still repositioned.
        if (_FriendsMenu != null && allFriends.Count > 0) {
            _FriendsMenu.PopulateItems(allFriends);
        }
        _Grid.DelayedReposition();
    }

    void OnEnable() {
        // FriendManager refreshes every time the screen is shown.
        FriendManager.pInstance.Refresh();
		_EditButton.SetActive(true);
    }

	void OnDisable() {
		_EditButton.SetActive(false);
	}
	
	void OnDestroy() {
		FacebookManager.Instance.OnLogin -= OnFBLogin;
	}

	/// <summary>
	/// Adds the friends, from the GameSparks.
	/// </summary>
	public void AddFriendsGS() 
	{
		// Unlike AddFriends, this neither sorts nor splits out blocked friends.
		List<ChallengeFriendsData> allFriends = new List<ChallengeFriendsData>();
		for (int i = 0; i < FriendManager.pInstance.pFriendsGS.Count; i++) {
			ChallengeFriendsData cData = new ChallengeFriendsData();
			cData._PlayerInfoGS = FriendManager.pInstance.pFriendsGS[i];
			cData._FBUser = null;
			allFriends.Add(cData);
		}
		
		#region Invitable Friends
		
		if (FacebookManager.pIsLoggedIn) {             
			if (FacebookManager.Instance.InvitableFriends.Count > 0) {
				ChallengeFriendsData fbData = new ChallengeFriendsData();
				fbData._FBUser = null;
				// Invitable and header entries carry an empty RemotePlayerData rather than null.
				fbData._PlayerInfoGS = new RemotePlayerData();
				allFriends.Add(fbData);
			}
			
			Utilities.ShuffleList(FacebookManager.Instance.InvitableFriends);
			for (int i = 0; i < FacebookManager.Instance.InvitableFriends.Count; i++) {
				ChallengeFriendsData fbData = new ChallengeFriendsData();
				fbData._FBUser = FacebookManager.Instance.InvitableFriends[i];
                fbData._PlayerInfoGS = new RemotePlayerData();
				allFriends.Add(fbData);
			}
		}
		#endregion
		
		if (_FriendsMenu != null && allFriends.Count > 0) {
			_FriendsMenu.PopulateItemsGS(allFriends);
		}
		_Grid.DelayedReposition();
	}
}

/*
 * Add-friends panel, loaded once from resources into the static _Instance and reused on later
 * ShowUi calls. Each time it is enabled, it requests a configurable number of random players from
 * GSBuddySystem and fills the fixed _RandomPlayers slots round-robin. A buddy request by code is
 * validated locally, then sent. On success, the requested player is dropped from the list and its
 * slot gets a player not shown in any other slot. A second list of CGPlayerInfo is filled by a
 * counted two-part load, then filtered and sorted before display. Facebook invites log in first
 * when needed, then retry the invite.
 */
using System;
using System.Collections.Generic;
using SelneRa;
using SelneRa.Facebook;
using BRADADEX;
using BRADADEX.WebService;
using UnityEngine;

public partial class UiAddFriends : GuiPanel	
{
	public static UiAddFriends _Instance = null;
	/// <summary>
	/// Merge proceeds only once two OnGetGlobalRandomPlayers callbacks have brought this to zero or
	/// below.
	/// </summary>
	private int mLoadCount = 2;
	
	public UIInput _Input;
	public UILabel _BuddyCode;
	
	public UiFriendItem[] _RandomPlayers;
	private List<CGPlayerInfo> mGlobalRandomPlayers = new List<CGPlayerInfo>();
	/// <summary>
	/// A single cursor shared by RefreshList and RefreshListGS. It persists between refreshes, so
	/// each refresh continues where the last one stopped.
	/// </summary>
	private int mCurrentIndex = 0;
	private string mRequestedBuddyCode = string.Empty;
	
	public void OnClickAdd(string buddyCode)
	{
		// Rejects an empty code and the player's own code before checking the friends list.
		if(string.IsNullOrEmpty(buddyCode) || buddyCode == UserData.GetPlayerBuddycodeGS()) 
		{
			ShowMessage("invalid_buddy_code");
			return;
		}
		
		if(FriendManager.IsFriendByBuddyCode(buddyCode))
		{
			ShowMessage("existing_buddy_code");
			return;
		}
        UiLoadingCursor.Show(true);
        mRequestedBuddyCode = buddyCode;
        GSBuddySystem.AddBuddy(buddyCode, OnBuddyRequestSentGS);
	}

    public void OnBuddyCodeChange(string inText)
    {
        // Typed codes are forced to lower case as they are entered.
        _Input.value = inText.ToLower();
    }
	
	private void OnGetGlobalRandomPlayers(WebServiceEvent inEvent, string inData, object inUserData)
	{
		// PROGRESS is not counted; every other event, failed or not, decrements mLoadCount below.
		if( inEvent == WebServiceEvent.PROGRESS ) return;

		if( inEvent == WebServiceEvent.COMPLETE )
		{
			try
			{
				// A literal "false" payload adds nothing, and parse exceptions are logged and
				// swallowed, so the load still counts as finished.
				if( !Utilities.Equals( inData, "false" ) )
				{
					mGlobalRandomPlayers.AddRange(new List<CGPlayerInfo>(inData.FromJson<CGPlayerInfo[]>()));
				}
			}
			catch (Exception ex)
			{
				CGDebug.LogException(ex);
			}
		}
		
		mLoadCount--;
		
		Merge();
	}
	
	private void Merge()
	{
		// Nothing happens until both loads are counted and at least one player has arrived.
		if(mLoadCount <= 0 && mGlobalRandomPlayers.Count > 0)
		{
			// Drops players who are already friends, then drops the player's own entry.
			mGlobalRandomPlayers = mGlobalRandomPlayers.FindAll(e => !SelneRa.FriendManager.IsFriendByBuddyCode(e._BuddyCode));
			mGlobalRandomPlayers.RemoveAll(e=>e._UUID == UserData.GetPlayerID());
			
			// Non-guests sort before guests. Non-guests are ordered newest check-in first and
			// guests oldest first; for example, non-guests at times 10 and 20 order as 20, 10,
			// while guests at 10 and 20 order as 10, 20.
			mGlobalRandomPlayers.Sort((a, b) =>
			{
				if((!a._IsGuest && !b._IsGuest))
				{
					return b._LastCheckinTime.CompareTo(a._LastCheckinTime);
				}
				else if((!a._IsGuest && b._IsGuest))
				{
					return -1;
				}
				else if((!b._IsGuest && a._IsGuest))
				{
					return 1;
				}
				else
				{
					return a._LastCheckinTime.CompareTo(b._LastCheckinTime);
				}
			});
			RefreshList();
		}
	}
	
	public static void ShowUi()
	{
		if(_Instance == null)
		{
            UiLoadingCursor.Show(true);
			// The panel is shown in the load callback, not here; the cursor is hidden on either
			// completion or error.
			ResourceManager.Load("playwithfriendsgroup/Panel - Addfriends", OnAddFriendsLoaded, ResourceManager.ResourceType.Object);
		}
		else
		{
			_Instance.Show();
		}
	}
	
	private static void OnAddFriendsLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserData)
	{
		if( inEvent == ResourceEvent.COMPLETE )
		{
			_Instance = Utilities.Instantiate<UiAddFriends>(inObject, "AddFriends", Singleton<GuiManager>.Instance._StatePanels);
			_Instance.Show();
            UiLoadingCursor.Show(false);
		}
		else if( inEvent == ResourceEvent.ERROR )
		{
            UiLoadingCursor.Show(false);
		}
	}
	
	public void RefreshList()
	{
		// Stops early when there are fewer players than slots. The cursor wraps to 0, so with 3
		// slots and 5 players, the first refresh shows 0,1,2 and the next shows 3,4,0.
		for(int i = 0; i < _RandomPlayers.Length; i++)
		{
			if(i >= mGlobalRandomPlayers.Count) break;
			
			if(mCurrentIndex >= mGlobalRandomPlayers.Count) mCurrentIndex = 0;
			
			_RandomPlayers[i].Init(mGlobalRandomPlayers[mCurrentIndex++]);
		}
	}

	private void ReplacePlayer(int index)
	{
		// Returns for a negative index, an index not below the list count, or an empty list.
		if(index < 0 || index >= mGlobalRandomPlayers.Count || mGlobalRandomPlayers.Count == 0) return;
		
		_RandomPlayers[index].Init(GetUniquePlayer(index));
	}
	
	/// <summary>
	/// Returns the first listed player whose buddy code is in no other slot. The slot being
	/// replaced is skipped, so its current player may come back. Returns null if every player is
	/// already shown.
	/// </summary>
	private CGPlayerInfo GetUniquePlayer(int indexToIgnore)
	{
		for(int i = 0; i < mGlobalRandomPlayers.Count; i++)
		{
			bool found = true;
			for(int j = 0; j < _RandomPlayers.Length; j++)
			{
				if(j == indexToIgnore) continue;
				
				if(_RandomPlayers[j].pFriendInfo._BuddyCode == mGlobalRandomPlayers[i]._BuddyCode)
				{
					found = false;
					break;
				}
			}
			
			if(found) return mGlobalRandomPlayers[i];
		}
		
		return null;
	}
	
	public void OnClickInvite()
	{
		if(FacebookManager.pIsLoggedIn)
		{
            UiLoadingCursor.Show(true);
			// The pending flag is cleared before sending, so OnFBLogin will not start a second
			// invite.
			mInvitePending = false;
			FacebookManager.Instance.OnSendAppInvites += OnInviteFriendsEvent;
			FacebookManager.Instance.SendAppInviteToFriends();
		}
		else
		{
			mInvitePending = true;
            UiLoadingCursor.Show(true);
			FacebookManager.Instance.Login(OnFBLogin);
		}
	}

	private void OnInviteFriendsEvent(bool success)
	{
        UiLoadingCursor.Show(false);
		FacebookManager.Instance.OnSendAppInvites -= OnInviteFriendsEvent;
		if(success)
		{
            NotificationPanel.ShowUI(Localization.Get("invite_friends_success"));
		}
	}

	void OnFBLogin (bool success)
	{
		// Detaches first so that a later login does not run this handler again; on success, a
		// pending invite re-enters OnClickInvite through its logged-in branch.
		FacebookManager.Instance.OnLogin -= OnFBLogin;
        UiLoadingCursor.Show(false);
		if(!success)
		{
			Singleton<GuiManager>.Instance.popupPanel.ShowPanel(Localization.Get("fb_conn_failed"), string.Empty, null, string.Empty, null, false, false, true, null, false, Localization.Get("tournament_title_info"));
		}
		else
		{
			if(mInvitePending)
				OnClickInvite();
		}
	}

	private void ShowMessage(string key)
	{
		Singleton<GuiManager>.Instance.popupPanel.ShowPanel(Localization.Get(key), string.Empty, null, string.Empty, null, false, false, true, null, false, "add_friends_info");
	}
	
	
	private bool mInvitePending = false;
	
	void OnEnable()
	{
        // The count falls back to 25 when the config key is absent. The input is cleared and the
        // player's own code is shown on every enable.
        int nRandomPlayers = GameDataConfig.GetInt("RandomGlobalPlayersToLoad", 25);

        GSBuddySystem.GetRandomPlayers(nRandomPlayers, OnRandomPlayersLoaded);       
		_Input.value = string.Empty;
        _BuddyCode.text = UserData.GetPlayerBuddycodeGS();
	}

	public void OnClickAddRandom(UiFriendItem item)
	{
		// Random suggestions go through the same validation as typed codes, using the GS player
		// data.
		OnClickAdd(item.pFriendInfoGS.buddyCode);
	}

    public void OnClickShareBuddyCode()
    {
        // WhatsApp sharing uses this same generic share path and message.
        string shareMessage = string.Format(Localization.Get("buddycode_share_msg"), UserData.pInstance.BuddyCode);
        NativeShare.CGSendAppInvite("Share:", shareMessage);
    }

    public void OnClickShareOnWhatsApp()
    {
        OnClickShareBuddyCode();
    }

    private void OnRandomPlayersLoaded(List<RemotePlayerData> players)
    {
        // A null result keeps the previously shown players.
        if (players != null)
        {
            mGlobalRandomPlayersGS = players;
            RefreshListGS();
        }
    }

    private List<RemotePlayerData> mGlobalRandomPlayersGS = new List<RemotePlayerData>();
    public void RefreshListGS()
    {
        for(int i = 0; i < _RandomPlayers.Length; i++)
        {
            if(i >= mGlobalRandomPlayersGS.Count) 
                break;
			
            if(mCurrentIndex >= mGlobalRandomPlayersGS.Count) 
                mCurrentIndex = 0;
			
            _RandomPlayers[i].InitGS(mGlobalRandomPlayersGS[mCurrentIndex++]);
        }
    }

    private void OnBuddyRequestSentGS(bool success)
    {
        if (success)
        {
            UiLoadingCursor.Show(false);
            NotificationPanel.ShowUI(Localization.Get("friend_request_sent"));

            // This reads the code that the last add request was sent for.
            var buddyCode = mRequestedBuddyCode;

            // The player is removed before the slot search, so the replacement cannot be the same
            // player. FindIndex yields -1 when no slot shows the code, and ReplacePlayerGS then
            // returns.
            mGlobalRandomPlayersGS.RemoveAll(e => e.buddyCode == buddyCode);
            ReplacePlayerGS(Array.FindIndex(_RandomPlayers, e => e != null && e.pFriendInfoGS != null && e.pFriendInfoGS.buddyCode == buddyCode));
        }
        else
        {
            UiLoadingCursor.Show(false);
        }
    }

    private void ReplacePlayerGS(int index)
    {
        if(index < 0 || index >= mGlobalRandomPlayersGS.Count || mGlobalRandomPlayersGS.Count == 0) return;		
        _RandomPlayers[index].InitGS(GetUniquePlayerGS(index));
    }

    private RemotePlayerData GetUniquePlayerGS(int indexToIgnore)
    {
        for(int i = 0; i < mGlobalRandomPlayersGS.Count; i++)
        {
            bool found = true;
            for(int j = 0; j < _RandomPlayers.Length; j++)
            {
                if(j == indexToIgnore) continue;

                if(_RandomPlayers[j].pFriendInfoGS.buddyCode == mGlobalRandomPlayersGS[i].buddyCode)
                {
                    found = false;
                    break;
                }
            }
			
            if(found) return mGlobalRandomPlayersGS[i];
        }

        // When every player is already shown, a default RemotePlayerData is returned, so the slot
        // is initialised with that instead of null.
        return new RemotePlayerData();
    }
}

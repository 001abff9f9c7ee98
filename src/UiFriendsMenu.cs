/*
 * Builds a scrolling menu of friend rows on top of CGUIMenu. PopulateItems or PopulateItemsGS
 * takes a list of ChallengeFriendsData, reorders it into groups, stores the result in mFriendsData
 * and creates widgets for only the first few entries. The SetNextItemInMenu override later rebinds
 * a widget from mFriendsData using the index stored on it, so those indices must match positions
 * in the sorted list. Status events from SelneRa.FriendManager refresh the online badge and
 * re-init matching rows, and mIsEditing carries edit mode to rows that are created or rebound
 * later.
 */
using UnityEngine;
using System.Collections.Generic;

public class UiFriendsMenu : CGUIMenu
{
    public UiFriends _FriendsUI;
    public GameObject _FriendsNotification;

    /// <summary>
    /// Sorted friend list; each widget's index points into it, so it must keep the order it had
    /// when the widgets were created.
    /// </summary>
    private List<ChallengeFriendsData> mFriendsData;

    /// <summary>
    /// Kept so that rows created in PopulateItems or rebound in SetNextItemInMenu also pick up the
    /// current edit state, not only rows that existed when OnClickEdit ran.
    /// </summary>
    private bool mIsEditing;
    
    private void Start()
    {
        // Sets the badge once at start, since the handler only runs on later status changes.
        UpdateNotification();

        // Subscribes to a static event; OnDestroy removes the handler again so the event does not
        // keep calling a destroyed menu.
        SelneRa.FriendManager.OnFriendStatusChangedEvent += OnFriendListUpdated;
    }

    private void UpdateNotification()
    {
        if (_FriendsNotification != null)
        {
            // The badge is shown only while pOnlineFriends is above zero.
            _FriendsNotification.SetActive(SelneRa.FriendManager.pInstance.pOnlineFriends > 0);
        }
    }

    private void OnDestroy()
    {
        SelneRa.FriendManager.OnFriendStatusChangedEvent -= OnFriendListUpdated;
    }

    private void OnFriendListUpdated() {
        UpdateNotification();
        // For each friend held by the manager, finds the first child row with the same _BuddyCode
        // and re-inits it. The break stops after that first match, and Init is given index 0
        // rather than the row's position.
        for (int i = 0; i < SelneRa.FriendManager.pInstance.pFriends.Count; i++) {
            if (mChildWidgets != null &&
                mChildWidgets.Count > 0) {
                foreach (CGWidget childWidget in mChildWidgets) {
                    UiFriendItem friendData = childWidget.GetComponent<UiFriendItem>();
                    if (friendData != null && 
                        friendData.pFriendInfo != null &&
                        friendData.pFriendInfo._BuddyCode == SelneRa.FriendManager.pInstance.pFriends[i]._BuddyCode) {
                        friendData.Init(SelneRa.FriendManager.pInstance.pFriends[i], 0);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Raises the click edit event.
    /// </summary>
    /// <param name="inEdit">If set to <c>true</c> in edit.</param>
    public void OnClickEdit(bool inEdit)
    {
        mIsEditing = inEdit;

        // Uses the same _BuddyCode match as OnFriendListUpdated but without a break, so every
        // matching row changes mode. Rows with a null pFriendInfo are skipped here.
        for (int i = 0; i < SelneRa.FriendManager.pInstance.pFriends.Count; i++) {
            if (mChildWidgets != null &&
                mChildWidgets.Count > 0) {
                foreach (CGWidget childWidget in mChildWidgets) {
                    UiFriendItem friendData = childWidget.GetComponent<UiFriendItem>();
                    if (friendData != null && 
                        friendData.pFriendInfo != null && 
                        friendData.pFriendInfo._BuddyCode == SelneRa.FriendManager.pInstance.pFriends[i]._BuddyCode) {
                        friendData.EnableEditMode(inEdit);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Populates the items.
    /// </summary>
    /// <param name="inData">In data.</param>
    public void PopulateItems(List<ChallengeFriendsData> inData)
    {
        Awake();

        List<ChallengeFriendsData> sortedData = new List<ChallengeFriendsData>();

        if (inData != null)
        {
            mFriendsData = inData;
            // mMaxItems takes the count of the unsorted input.
            mMaxItems = mFriendsData.Count;

            // Groups in this order: online players, offline players, entries with neither _FBUser
            // nor _PlayerInfo, then entries with _FBUser. For example, [FB A, offline B, online C]
            // becomes [C, B, A].
            sortedData.AddRange(mFriendsData.FindAll(p => ((p._PlayerInfo != null) && (p._PlayerInfo._IsOnline))));
            sortedData.AddRange(mFriendsData.FindAll(p => ((p._PlayerInfo != null) && (!p._PlayerInfo._IsOnline))));
            sortedData.AddRange(mFriendsData.FindAll(p => ((p._FBUser == null) && (p._PlayerInfo == null))));
            sortedData.AddRange(mFriendsData.FindAll(p => (p._FBUser != null)));

            mFriendsData = sortedData;
        }

        // When inData is null, the previous mFriendsData is used again after the menu is cleared.
        ClearMenu();

        // Only the first mItemsInMenu + _BufferItemsCount entries get widgets. With 5 + 2 and 20
        // friends, seven widgets are made, and the rest stay in mFriendsData for SetNextItemInMenu
        // to bind by index.
        for (int i = 0; i < (mItemsInMenu + _BufferItemsCount); ++i)
        {
            if (mFriendsData.Count > i)
            {
                GameObject go = AddTemplateWidget();

                ChallengeFriendsData friendsData = mFriendsData[i];
                if (friendsData._PlayerInfo != null)
                {
                    UiFriendItem friendItem = go.GetComponent<UiFriendItem>();
                    friendItem.Init(friendsData._PlayerInfo, i);
                    friendItem.EnableEditMode(mIsEditing);

                }
                else if (friendsData._FBUser != null)
                {
                    UiInvitableFriendItem friendItem = go.GetComponent<UiInvitableFriendItem>();
                    friendItem.Init(friendsData._FBUser, _Grid, i);

                    // Clearing the delegate before subscribing leaves exactly one handler, even if
                    // the component already had one attached.
                    friendItem.OnInviteComplete = null;
                    friendItem.OnInviteComplete += HandleOnInviteComplete;
                }
                else
                {
                    UiFriendItem friendItem = go.GetComponent<UiFriendItem>();
                    // An entry with neither player data nor _FBUser gets a row initialised with
                    // null.
                    friendItem.Init(null, i);
                }

                CGWidget child = go.GetComponent<CGWidget>();
                if (child != null)
                {
                    // The stored index is what SetNextItemInMenu reads to pick the entry for this
                    // widget.
                    child.SetIndex(i);
                }

                go.SetActive(true);
            }
        }

        // Grid layout runs one second later, through Invoke by method name.
        _Grid.Invoke("Reposition", 1.0f);
    }

    void HandleOnInviteComplete()
    {
        if (_FriendsUI != null)
        {
            _FriendsUI.AddFriendsGS();
        }
    }

    protected override void SetNextItemInMenu(CGWidget inWidget)
    {
        // The base class runs first; the row content is rebound after it.
        base.SetNextItemInMenu(inWidget);

        if (inWidget != null)
        {
            try
            {
                // Widgets whose index falls outside mFriendsData keep whatever the base class set.
                if (mFriendsData != null && mFriendsData.Count > inWidget.GetIndex() && inWidget.GetIndex() >= 0)
                {
                    ChallengeFriendsData friendsData = mFriendsData[inWidget.GetIndex()];

                    UiFriendItem item = inWidget.gameObject.GetComponent<UiFriendItem>();
                    if (item != null)
                    {
                        // Both components are reset before either is initialised, so a widget that
                        // last showed the other row type is cleared. A missing component only logs
                        // an error.
                        item.Reset();
                    }
                    else
                    {
                        Debug.LogError("UIFriendsItem not found");
                    }

                    UiInvitableFriendItem invitableItem = inWidget.gameObject.GetComponent<UiInvitableFriendItem>();
                    if (invitableItem != null)
                    {
                        invitableItem.Reset();
                    }
                    else
                    {
                        Debug.LogError("UIInvitableFriendsItem not found");
                    }

                    // An _FBUser row needs a non-empty ID and a player row needs a non-empty Name;
                    // anything else becomes a null-initialised placeholder.
                    if (friendsData._FBUser != null && string.IsNullOrEmpty(friendsData._FBUser.ID) == false)
                    {
                        if (invitableItem != null)
                        {
                            invitableItem.Init(friendsData._FBUser, _Grid, inWidget.GetIndex());
                            
                            invitableItem.OnInviteComplete = null;
                            invitableItem.OnInviteComplete += HandleOnInviteComplete;
                        }
                    }
                    else if (friendsData._PlayerInfo != null && string.IsNullOrEmpty(friendsData._PlayerInfo.Name) == false)
                    {
                        if (item != null)
                        {
                            item.Init(friendsData._PlayerInfo, inWidget.GetIndex());
                            item.EnableEditMode(mIsEditing);
                        }
                    }
                    else
                    {
                        if (item != null)
                        {
                            item.Init(null, inWidget.GetIndex());
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The exception is logged together with the widget index instead of being
                // rethrown.
                Debug.LogError(ex.Message + " : " + inWidget.GetIndex());
            }
        }
    }
    
    /// <summary>
    /// Populates the items.
    /// </summary>
    /// <param name="inData">In data.</param>
    public void PopulateItemsGS(List<ChallengeFriendsData> inData)
    {
        // Follows the same flow as PopulateItems but reads _PlayerInfoGS and uses InitGS and
        // EnableEditModeGS.
        Awake();
        
        List<ChallengeFriendsData> sortedData = new List<ChallengeFriendsData>();
        
        if (inData != null)
        {
            mFriendsData = inData;
            mMaxItems = mFriendsData.Count;
            
            // Groups in this order: online named players, offline named players, then entries with
            // _FBUser. This method has no separate group for entries that have neither.
            sortedData.AddRange(mFriendsData.FindAll(p => ((p._PlayerInfoGS.displayName != null) && (p._PlayerInfoGS.isOnline))));
            sortedData.AddRange(mFriendsData.FindAll(p => ((p._PlayerInfoGS.displayName != null) && (!p._PlayerInfoGS.isOnline))));
            sortedData.AddRange(mFriendsData.FindAll(p => (p._FBUser != null)));
            
            mFriendsData = sortedData;
        }
        
        ClearMenu();
        
        for (int i = 0; i < (mItemsInMenu + _BufferItemsCount); ++i)
        {
            if (mFriendsData.Count > i)
            {
                GameObject go = AddTemplateWidget();
                
                ChallengeFriendsData friendsData = mFriendsData[i];
                if (friendsData._PlayerInfoGS.displayName != null)
                {
                    UiFriendItem friendItem = go.GetComponent<UiFriendItem>();
                    friendItem.InitGS(friendsData._PlayerInfoGS, i);
                    friendItem.EnableEditModeGS(mIsEditing);
                    
                }
                else if (friendsData._FBUser != null)
                {
                    UiInvitableFriendItem friendItem = go.GetComponent<UiInvitableFriendItem>();
                    friendItem.Init(friendsData._FBUser, _Grid, i);
                    
                    friendItem.OnInviteComplete = null;
                    friendItem.OnInviteComplete += HandleOnInviteComplete;
                }
                else
                {
                    UiFriendItem friendItem = go.GetComponent<UiFriendItem>();
                    // An entry with no displayName and no _FBUser is shown with a new, empty
                    // BRADADEX.RemotePlayerData.
                    friendItem.InitGS(new BRADADEX.RemotePlayerData(), i);
                }
                
                CGWidget child = go.GetComponent<CGWidget>();
                if (child != null)
                {
                    child.SetIndex(i);
                }
                
                go.SetActive(true);
            }
        }
        
        // As in PopulateItems, the grid Reposition is delayed by one second.
        _Grid.Invoke("Reposition", 1.0f);
    }
}

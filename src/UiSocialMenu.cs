/*
 * Shows the SocialElement list from UiSocial as CGUIMenu widgets. PopulateItems and
 * PopulateItemsGS keep a reference to the given list, clear the menu and bind each visible widget
 * to its element. SetNextItemInMenu rebinds a widget under a new index. Item callbacks remove the
 * matching element from that shared list and rebuild the menu. Accepting a friend opens stage
 * selection, and the chosen arena starts an asynchronous challenge with the remembered friend.
 */
using System.Collections.Generic;
using UnityEngine;
using SelneRa;
using BRADADEX.WebService;
using BRADADEX;

public class UiSocialMenu : CGUIMenu
{
	public UiSocial				_Social;

	CGPlayerInfo				mFriendAcceptedPlayerInfo;
	List<SocialElement>			mSocialElements = new List<SocialElement>(); 

	/// <summary>
	/// A null argument keeps the previous list. The loop spans mItemsInMenu plus _BufferItemsCount
	/// slots but makes widgets only for existing elements: 5 slots plus 2 buffer with 3 elements
	/// give widgets "0" to "2".
	/// </summary>
	public void PopulateItems(List<SocialElement> inElements)
	{
		if (inElements != null)
		{
			mMaxItems	= inElements.Count;
			mSocialElements = inElements;
		}
		
		ClearMenu();
		
		for( int i = 0; i < mItemsInMenu + _BufferItemsCount; i++ )
		{
			
			if (mSocialElements.Count > i)
			{
				GameObject wdgt = AddTemplateWidget();
				wdgt.name = i.ToString();
				
				SocialElement data = mSocialElements[i];
				// All item components found on the widget are reset before the matching one is
				// initialised.
				UiFriendRequestItem gui = wdgt.GetComponent<UiFriendRequestItem>();

				if(gui != null)
				{
					gui.Reset();
				}

				UiChallengeItem challengeGui = wdgt.GetComponent<UiChallengeItem>();
				if (challengeGui != null) {
					challengeGui.Reset();
				}

				UiFriendAcceptedItem friendAcceptedItem = wdgt.GetComponent<UiFriendAcceptedItem>();
				if (friendAcceptedItem != null) {
					friendAcceptedItem.Reset();
				}

				// First match wins: challenge, then friend request, then accepted request.
				// Handlers are nulled before += so each widget keeps one subscriber. Elements
				// holding only GS data get a reset widget with no Init here.
				if (data._ChallengeData != null && challengeGui)
				{
					challengeGui.Init(data._ChallengeData);
					challengeGui.OnChallengeItemDeleted = null;
					challengeGui.OnChallengeItemDeleted += OnChallengeItemDeleted;

				}else if(data._FriendRequest != null && gui)
				{
					gui.OnFriendRejected = null;
					gui.OnFriendAdded = null;
					gui.OnFriendAdded += HandleOnFriendAdded;
					// Rejecting only removes the request from the list.
					gui.OnFriendRejected += HandleOnFriendRejected;
					gui.Init(data._FriendRequest);
				}
				else if (data._FriendRequestAccepted != null && friendAcceptedItem != null)
				{
					friendAcceptedItem.OnChallengeClicked = null;
					friendAcceptedItem.OnChallengeClicked += HandleOnAccepted;
					friendAcceptedItem.Init(data._FriendRequestAccepted);
				}

			}

			
		}
		
		// UiSocial counts from the list shared with this menu, so removals here update its badge.
		_Social.UpdateCount();
		
		_Grid.Reposition();
	}
	
	/// <summary>
	/// Rebinds a widget the base menu hands over under a new index; an index outside the list
	/// leaves it as the base set it. GS entries are bound here too, but only with a non-null
	/// displayName.
	/// </summary>
	protected override void SetNextItemInMenu(CGWidget inWidget)
	{
		base.SetNextItemInMenu (inWidget);
		
		if (inWidget != null)
		{
			inWidget.name = inWidget.GetIndex().ToString();
			if (mSocialElements != null && mSocialElements.Count > inWidget.GetIndex() && inWidget.GetIndex() >= 0)
			{
				SocialElement data = mSocialElements[inWidget.GetIndex()];
				UiChallengeItem challengeGui = inWidget.GetComponent<UiChallengeItem>();
				if (challengeGui != null) {
					challengeGui.Reset();
				} else {
					Debug.LogError("UiChallengeItem not found");
				}
				UiFriendAcceptedItem friendAcceptedItem = inWidget.GetComponent<UiFriendAcceptedItem>();
				if (friendAcceptedItem != null) {
					friendAcceptedItem.Reset();
				}
				UiFriendRequestItem friendItem = inWidget.gameObject.GetComponent<UiFriendRequestItem>();
				if (friendItem != null) {
					friendItem.Reset();
				} else {
					Debug.LogError("UiFriendRequestItem not found");
				}
				if (data._ChallengeData != null && challengeGui != null)
				{
					challengeGui.Init(data._ChallengeData);
					challengeGui.OnChallengeItemDeleted = null;
					challengeGui.OnChallengeItemDeleted += OnChallengeItemDeleted;
				}
				else if(data._FriendRequest != null && friendItem)
				{
					friendItem.Init(data._FriendRequest);
					friendItem.OnFriendAdded = null;
					friendItem.OnFriendRejected = null;
					friendItem.OnFriendAdded += HandleOnFriendAdded;
					friendItem.OnFriendRejected += HandleOnFriendRejected;
				}
				else if (data._FriendRequestAccepted != null && friendAcceptedItem != null)
				{
					friendAcceptedItem.OnChallengeClicked = null;
					friendAcceptedItem.OnChallengeClicked += HandleOnAccepted ;
					friendAcceptedItem.Init(data._FriendRequestAccepted);
				}
				else if (data._FriendRequestGS != null && data._FriendRequestGS.displayName != null && friendItem)
				{
					friendItem.OnFriendAddedGS = null;
					friendItem.OnFriendRejectedGS = null;
					friendItem.OnFriendAddedGS += HandleOnFriendAddedGS;
					friendItem.OnFriendRejectedGS += HandleOnFriendAddedGS;
					friendItem.InitGS(data._FriendRequestGS);
				}
				else if (data._FriendRequestAceeptedGS != null && data._FriendRequestAceeptedGS.displayName != null && friendAcceptedItem != null)
				{
					friendAcceptedItem.OnChallengeClickedGS = null;
					friendAcceptedItem.OnChallengeClickedGS += HandleOnAcceptedGS;
					friendAcceptedItem.InitGS(data._FriendRequestAceeptedGS);
				}
			}
		}	
	}

	/// <summary>
	/// Removes the first element with the item's ChallengeID, then rebuilds; the rebuild runs even
	/// when nothing matched.
	/// </summary>
	void OnChallengeItemDeleted (UiChallengeItem item)
	{
		if (mSocialElements != null && mSocialElements.Count > 0) {
			for (int i = 0; i < mSocialElements.Count; i++) {
				if(mSocialElements[i]._ChallengeData != null && mSocialElements[i]._ChallengeData.ChallengeID == item.pChallengeData.ChallengeID){

					mSocialElements.RemoveAt(i);
					break;
				}
			}
		}
		PopulateItems (mSocialElements);
	}

	/// <summary>
	/// Removal goes by buddy code. The friend is then stored through FriendManager before the menu
	/// is rebuilt from the shrunk list.
	/// </summary>
	void HandleOnFriendAdded (CGPlayerInfo inFriend)
	{
		if (mSocialElements != null && mSocialElements.Count > 0) {
			for (int i = 0; i < mSocialElements.Count; i++) {
				if(mSocialElements[i]._FriendRequest != null && mSocialElements[i]._FriendRequest._BuddyCode == inFriend._BuddyCode){

					mSocialElements.RemoveAt(i);
					break;
				}
			}
		}
		FriendManager.AddFriend (inFriend);
		PopulateItems (mSocialElements);
	}

	void HandleOnFriendRejected (CGPlayerInfo inFriend)
	{
		if (mSocialElements != null && mSocialElements.Count > 0) {
			for (int i = 0; i < mSocialElements.Count; i++) {
				if(mSocialElements[i]._FriendRequest != null && mSocialElements[i]._FriendRequest._BuddyCode == inFriend._BuddyCode){

					mSocialElements.RemoveAt(i);
					break;
				}
			}
		}
		PopulateItems (mSocialElements);
	}

	/// <summary>
	/// Remembers the friend for HandleStageSelected, and assigning OnStageSelection replaces any
	/// earlier handler. The inbox object is deactivated, not hidden, until an arena is picked.
	/// </summary>
	void HandleOnAccepted (CGPlayerInfo inFriend)
	{
		FriendManager.RemoveFromSentRequests (inFriend._BuddyCode);

		mFriendAcceptedPlayerInfo = inFriend;

		BullyFSM.pInstance.ChangeState ("ChallengeFriends");

		UiStageSelection.ShowStageSelection("ChallengeFriends", inFriend);
		UiStageSelection.OnStageSelection = HandleStageSelected;

		GuiSingleton<UiInbox>.Instance.gameObject.SetActive (false);
	}

	/// <summary>
	/// The challenge starts only when HandleOnAccepted remembered a friend; the one-entry array is
	/// built first either way.
	/// </summary>
	void HandleStageSelected (CGMatchArenaSettings.CGMatchAreana arenaSelected)
	{
		UiStageSelection.HideStageSelection ();
		GuiSingleton<UiInbox>.Instance.Hide (true);
		CGPlayerInfo[] aFriendsInfo = new CGPlayerInfo[]{mFriendAcceptedPlayerInfo};
		if (mFriendAcceptedPlayerInfo != null) {
			PWFModeManager.pInstance.OnInitiatingAsyncChallenge(arenaSelected, aFriendsInfo);
		}

	}

	/// <summary>
	/// Stores no friend and passes null to stage selection. HandleStageSelected then starts a
	/// challenge only if an earlier HandleOnAccepted left mFriendAcceptedPlayerInfo set.
	/// </summary>
	void HandleOnAcceptedGS(RemotePlayerData inFriend)
	{
		FriendManager.RemoveFromSentRequests(inFriend.buddyCode);
		BullyFSM.pInstance.ChangeState ("ChallengeFriends");

		UiStageSelection.ShowStageSelection("ChallengeFriends", null);
		UiStageSelection.OnStageSelection = HandleStageSelected;

		GuiSingleton<UiInbox>.Instance.gameObject.SetActive (false);
	}

	/// <summary>
	/// Like HandleStageSelected, but it also hides the common background and passes a null friend
	/// array. It is still gated on mFriendAcceptedPlayerInfo.
	/// </summary>
	void HandleStageSelectedGS (CGMatchArenaSettings.CGMatchAreana arenaSelected)
	{
		UiStageSelection.HideStageSelection ();
		GuiSingleton<UiInbox>.Instance.Hide (true);
		GuiSingleton<UiCommonBackground>.Instance.Hide(true);
		
		if (mFriendAcceptedPlayerInfo != null) {
			PWFModeManager.pInstance.OnInitiatingAsyncChallenge(arenaSelected, null);
		}
	}

	/// <summary>
	/// Wired to both the add and the reject GS events, so either one removes the first entry with
	/// that buddy code. No FriendManager call is made before PopulateItemsGS rebuilds.
	/// </summary>
	void HandleOnFriendAddedGS(RemotePlayerData inFriend)
	{
		if (mSocialElements != null && mSocialElements.Count > 0) {
			for (int i = 0; i < mSocialElements.Count; i++) {
				if(mSocialElements[i]._FriendRequestGS.buddyCode == inFriend.buddyCode){
					
					mSocialElements.RemoveAt(i);
					break;
				}
			}
		}
		
		PopulateItemsGS(mSocialElements);
	}
	
	/// <summary>
	/// Uses the same slot loop as PopulateItems. After challenges it binds GS requests, then GS
	/// accepted requests, and reads displayName to choose between them.
	/// </summary>
	public void PopulateItemsGS(List<SocialElement> inElements)
	{
		if (inElements != null)
		{
			mMaxItems	= inElements.Count;
			mSocialElements = inElements;
		}
		
		ClearMenu();

		for( int i = 0; i < mItemsInMenu + _BufferItemsCount; i++ )
		{
			if (mSocialElements.Count > i)
			{
				GameObject wdgt = AddTemplateWidget();
				wdgt.name = i.ToString();
				
				SocialElement data = mSocialElements[i];
				UiFriendRequestItem gui = wdgt.GetComponent<UiFriendRequestItem>();
				
				if(gui != null)
				{
					gui.Reset();
				}
				
				UiChallengeItem challengeGui = wdgt.GetComponent<UiChallengeItem>();
				if (challengeGui != null) {
					challengeGui.Reset();
				}
				
				UiFriendAcceptedItem friendAcceptedItem = wdgt.GetComponent<UiFriendAcceptedItem>();
				if (friendAcceptedItem != null) {
					friendAcceptedItem.Reset();
				}

				if (data._ChallengeData != null && challengeGui)
				{
					challengeGui.Init(data._ChallengeData);
					challengeGui.OnChallengeItemDeleted = null;
					challengeGui.OnChallengeItemDeleted += OnChallengeItemDeleted;
				}
				else if(data._FriendRequestGS.displayName != null && gui)
				{
					gui.OnFriendAddedGS += HandleOnFriendAddedGS;
					gui.OnFriendRejectedGS += HandleOnFriendAddedGS;
					gui.InitGS(data._FriendRequestGS);
				}
				else if (data._FriendRequestAceeptedGS.displayName != null && friendAcceptedItem != null)
				{
					friendAcceptedItem.OnChallengeClickedGS += HandleOnAcceptedGS;
					friendAcceptedItem.InitGS(data._FriendRequestAceeptedGS);
				}
			}
		}
		
		_Social.UpdateCount();
		
		_Grid.Reposition();
	}
}

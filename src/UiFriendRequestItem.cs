using UnityEngine;
using System;
using SelneRa;
using SelneRa.UI;
using SelneRa.Gameplay.Achievements;
using BRADADEX;
using BRADADEX.WebService;

/// <summary>
/// One pending incoming friend request, with accept and reject actions that report back through the
/// GS callbacks.
/// </summary>
public class UiFriendRequestItem : MonoBehaviour {
    public UILabel _Name;
    public GameObject _FriendRequestContainer;
    public UIProfilePicture2D _Icon;
 
    private CGPlayerInfo                mFriendInfo;
	
	/// <summary>
	/// Occurs when on friend added.
	/// Parameter: CGPlayerInfo
	/// 	Type: class
	/// </summary>
	public Action<CGPlayerInfo> OnFriendAdded;
	
	/// <summary>
	/// Occurs when on friend rejected.
	/// Parameter: CGPlayerInfo
	/// 	Type: class
	/// </summary>
	public Action<CGPlayerInfo> OnFriendRejected;

    public GameObject _AcceptObject;
    public GameObject _RejectObject;
	
	private RemotePlayerData mFriendInfoGS;
	/// <summary>
	/// Occurs when on friend added GS.
	/// Parameter: <b>RemotePlayerData</b>
	/// </summary>
	public Action<RemotePlayerData> OnFriendAddedGS;
	
	/// <summary>
	/// Occurs when on friend rejected GS.
	/// </summary>
	public Action<RemotePlayerData> OnFriendRejectedGS;

	#region Properties
    public CGPlayerInfo pFriendInfo
	{
		get{return mFriendInfo;}
	}

	/// <summary>
	/// Gets the Friend info from GameSparks.
	/// </summary>
	/// <value>The p friend info GS.</value>
	public RemotePlayerData	 pFriendInfoGS
	{
		get{return mFriendInfoGS;}
	}

	#endregion
    /// <summary>
    /// Leaves mFriendInfoGS unset, while OnClickAccept and OnClickReject read it. Buttons on such a
    /// row depend on an earlier InitGS.
    /// </summary>
    public void Init(CGPlayerInfo friendInfo) {
        ContainerState(true);
        gameObject.SetActive(true);

        mFriendInfo     = friendInfo;
       _Name.text      = String.Format(Localization.Get("added_you_as"), mFriendInfo.Name);
       _Icon.UserID = friendInfo._UUID;

        SetObjectsState(true);
    }

    private void SetObjectsState(bool inState)
    {
        if (_AcceptObject != null)
        {
            _AcceptObject.gameObject.SetActive(inState);
        }

        if (_RejectObject != null)
        {
            _RejectObject.gameObject.SetActive(inState);
        }

        if (_Name != null)
        {
            _Name.gameObject.SetActive(inState);
        }
    }

    private void ContainerState(bool inStatus)
    {
        if (_FriendRequestContainer != null)
        {
            _FriendRequestContainer.SetActive(inStatus);
        }
    }

    /// <summary>
    /// Hides the buttons, name and container and clears the avatar texture, so the row can be
    /// reused.
    /// </summary>
    public void Reset()
    {
        SetObjectsState(false);
        ContainerState(false);

        UITexture tex = _Icon.GetComponent<UITexture>();
        if (tex != null)
        {
            tex.mainTexture = null;
        }
    }

    public void OnClickAccept()
    {
		// The loading cursor stays up until the GS callback runs, which hides it on success and on
		// failure.
		UiLoadingCursor.Show(true);
		GSBuddySystem.AddBuddy(mFriendInfoGS.buddyCode, OnFriendReqAcceptedGS);
        // Both achievements are granted as soon as the accept is sent, before the server replies.
        CGGooglePlayAchievementManager.Instance.IncrementAchievement(AchievementEnums.Achievements.ACHIEVEMENT_BARPLAY_APP_ADD_FRIENDS, 1);
        CGAchievementManager.SetAchievement(AchievementType.AddFriends, 1);
    }

    public void OnClickReject() {
		UiLoadingCursor.Show(true);
		GSBuddySystem.RemoveBuddy(mFriendInfoGS.buddyCode, OnBuddyRejectedGS);
    }

    void OnBuddyRejected(WebServiceEvent inEvent, string inData, object inUserData) {
        if (inEvent == WebServiceEvent.COMPLETE)
        {
			if(OnFriendRejected!=null)
            	OnFriendRejected(mFriendInfo);
            UiLoadingCursor.Show(false);
        }
        else
        {
            Singleton<GuiManager>.Instance.popupPanel.ShowPanel("buddy_reject_failed", false);
            UiLoadingCursor.Show(false);
        }
    }

    public void OnClickShowProfile()
    {
        if (mFriendInfo != null)
        {
            UiProfile.ShowUi(mFriendInfo._UUID);
        }
    }
	
	/// <summary>
	/// Raises the friend req accepted GS event.
	/// </summary>
	/// <param name="success">If set to <c>true</c> success.</param>
	private void OnFriendReqAcceptedGS(bool success)
	{
		// On failure only the cursor is hidden, and the row stays in place for another try.
		if(success)
		{
	       	UiLoadingCursor.Show(false);
			if(OnFriendAddedGS!=null)
				OnFriendAddedGS(mFriendInfoGS);
		}
		else
		{
	        UiLoadingCursor.Show(false);
		}
	}

   /// <summary>
   /// Init the ui for the friend request item
   /// </summary>
   /// <param name="friendInfo">RemotePlayerData which contains Profile info</param>
	public void InitGS(RemotePlayerData friendInfo) 
	{
        ContainerState(true);
        gameObject.SetActive(true);
        mFriendInfoGS     = friendInfo;
       _Name.text      = String.Format(Localization.Get("added_you_as"), mFriendInfoGS.displayName);
       _Icon.UserID = friendInfo.playerId;
        SetObjectsState(true);
    }
    
	/// <summary>
	/// Raises the buddy rejected GS event.
	/// </summary>
	/// <param name="success">If set to <c>true</c> success.</param>
	private void OnBuddyRejectedGS(bool success) 
	{
        if (success)
        {
			if(OnFriendRejectedGS!=null)
            	OnFriendRejectedGS(mFriendInfoGS);
            UiLoadingCursor.Show(false);
        }
        else
        {
            UiLoadingCursor.Show(false);
        }
    }
}

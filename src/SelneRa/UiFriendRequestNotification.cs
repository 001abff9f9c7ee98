/*
 * Shows a pending friend request notification: a single request gets the sender's name and
 * picture, and several get a count on a separate widget. Accept and Reject send one add or remove
 * call to GSBuddySystem per entry in _PlayersGS. Each callback hides the loading cursor, and on
 * success calls a hide routine that sets the timer to 0.1 and raises an update event with the
 * first player. HideNotification reads _Players, while InitGS and the GS callbacks use _PlayersGS.
 */
using UnityEngine;
using BRADADEX.WebService;

namespace SelneRa
{
	public class UiFriendRequestNotification : NotificationsBase
	{
		public UILabel _Text;
		public UI.UIProfilePicture2D _ProfilePic;
		public CGWidget _SingleFriendRequest;
		public CGWidget _MultipleFriendRequest;
		public event System.Action<CGPlayerInfo> OnUpdateFriendRequest;
		public event System.Action<BRADADEX.RemotePlayerData> OnUpdateFriendRequestGS;

		public void Init(Notification inNotification)
		{
			_Notification = inNotification;

			if(_Notification._Players.Count == 1)
			{
				_Text.text = string.Format(Localization.Get("buddy_request"), _Notification._Players[0].Name);
				_ProfilePic.UserID = _Notification._Players[0]._UUID;

				_MultipleFriendRequest.gameObject.SetActive(false);
				_SingleFriendRequest.gameObject.SetActive(true);				
			}
			else
			{
                // For several requests, the multiple-request widget's Anim3D becomes
                // _TweenAnimator.
                _TweenAnimator = _MultipleFriendRequest.GetComponent<Anim3D>();

				_MultipleFriendRequest.gameObject.SetActive(true);
				_SingleFriendRequest.gameObject.SetActive(false);
				_MultipleFriendRequest._Label.text = string.Format(Localization.Get("friend_requests_pending_notification"), _Notification._Players.Count);				
			}
		}

		public void OnClickAccept()
		{
			// A timer that has already started is pushed to 100 before the requests go out.
			if(mElpasedTime > 0f)
				mElpasedTime = 100f;

			UiLoadingCursor.Show(true);
			// ToArray iterates a snapshot; each player gets its own callback, and the first reply
			// already hides the cursor.
			foreach (var player in _Notification._PlayersGS.ToArray())
				GSBuddySystem.AddBuddy(player.buddyCode, OnFriendReqAcceptedGS);

		}

		public void OnClickReject()
		{
			if(mElpasedTime > 0f)
				mElpasedTime = 100f;
			UiLoadingCursor.Show(true);
			foreach (var player in _Notification._PlayersGS.ToArray())
				GSBuddySystem.RemoveBuddy(player.buddyCode, OnBuddyRejectedGS);
		}



		void OnBuddyRejected(WebServiceEvent inEvent, string inData, object inUserData)
		{
			// Both outcomes hide the cursor and the notification, and a failure also shows the
			// buddy_reject_failed popup.
			if (inEvent == WebServiceEvent.COMPLETE)
			{
				UiLoadingCursor.Show(false);
				HideNotification();
			}
			else
			{
			  	Singleton<GuiManager>.Instance.popupPanel.ShowPanel("buddy_reject_failed", false);
				HideNotification();
				UiLoadingCursor.Show(false);
			}
		}
		
		void HideNotification()
		{
			// Sets the timer to 0.1 and reports the first player in _Players to any
			// OnUpdateFriendRequest listener.
			mElpasedTime = 0.1f;
			if(OnUpdateFriendRequest != null)
				OnUpdateFriendRequest(_Notification._Players[0]);
		}



		public void InitGS (Notification inNotification)
		{
			_Notification = inNotification;
			
			if(_Notification._PlayersGS.Count == 1)
			{
					_Text.text = string.Format(Localization.Get("buddy_request"), _Notification._PlayersGS[0].displayName);
				_ProfilePic.UserID = _Notification._PlayersGS[0].playerId;
				
					_MultipleFriendRequest.gameObject.SetActive(false);
					_SingleFriendRequest.gameObject.SetActive(true);				
				}
				else
				{
					_TweenAnimator = _MultipleFriendRequest.GetComponent<Anim3D>();
				
					_MultipleFriendRequest.gameObject.SetActive(true);
					_SingleFriendRequest.gameObject.SetActive(false);
					_MultipleFriendRequest._Label.text = string.Format(Localization.Get("friend_requests_pending_notification"), _Notification._PlayersGS.Count);				
				}
		}	

		void OnFriendReqAcceptedGS(bool success)
		{		
			if(success)
			{
				UiLoadingCursor.Show(false);
				HideNotificationGS();

				// Only a successful accept updates the add-friend achievement progress.
				CGGooglePlayAchievementManager.Instance.IncrementAchievement(2,1);
				Gameplay.Achievements.CGAchievementManager.SetAchievement(Gameplay.Achievements.AchievementType.AddFriends,1);
			}				
			else
			{
				UiLoadingCursor.Show(false);
			}
		}

		void OnBuddyRejectedGS(bool success)
		{		
			if(success)
			{
				HideNotificationGS();
				UiLoadingCursor.Show(false);
			}
			else
			{
				UiLoadingCursor.Show(false);
			}
		}

		void HideNotificationGS()
		{
			mElpasedTime = 0.1f;
			if(OnUpdateFriendRequestGS != null)
				OnUpdateFriendRequestGS(_Notification._PlayersGS[0]);
		}
	}
}

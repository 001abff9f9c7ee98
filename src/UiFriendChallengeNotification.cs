/*
 * Shows a friend's live match challenge with name, picture and prize, and works out how long the
 * challenge room stays joinable. The room and its arena are kept for accepting, and the room is
 * also stored in a static field. Accepting either asks for an app update or, given enough soft
 * currency, closes the notification and joins the room if it is still listed and open. Rejecting
 * closes it. The show animation replays when FriendManager reports that notifications may show
 * again, and OnDestroy removes that subscription.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UiFriendChallengeNotification : SelneRa.NotificationsBase
{
	public UILabel _Name;
	public SelneRa.UI.UIProfilePicture2D _ProfilePic;
	public UILabel _Reward;

	/// <summary>
	/// Static flag set to true only when an accepted challenge finds its room open, and cleared on
	/// reject.
	/// </summary>
	public static bool pAcceptedChallenge = false;

	public static RoomInfo mChallengedRoomInfo;
	CGMatchArenaSettings.CGMatchAreana mArena;

	public void UpdateNotifyData(SelneRa.Notification inNotification)
	{
		_Notification = inNotification;
		_Name.text = string.Format(Localization.Get("challenge_text"), _Notification._Players[0]._Name);
		_Reward.text = Utilities.GetNumInUSFormat(_Notification._Arena._WinnerAmount);

		mChallengedRoomInfo = _Notification._RoomToJoin;
		mArena = _Notification._Arena;

		_ProfilePic.UserID = _Notification._Players[0]._UUID;

		// The room name holds ';'-separated fields with the start time third; fewer than three
		// fields throws, and a failed parse leaves 0 in gameStartedTime.
		string[] parse = mChallengedRoomInfo.Name.Split(';');
		double gameStartedTime = PhotonNetwork.time;
		double.TryParse(parse[2], out gameStartedTime);
		// Hold time is the configured wait minus the time since the start plus 3 seconds, e.g. 30
		// minus (10 + 3) gives 17; a negative result closes the notification at once.
		_HoldTime = SelneRa.GameDataConfig.GetFloat("PrivateMatchWaitDuration", 30f) - ((float)(PhotonNetwork.time - gameStartedTime) + 3f);

		if (_HoldTime < 0f) CloseNotification();

		SelneRa.FriendManager.pInstance.OnCanShowNotificationStatusChanged += HandleCanShowStatusChanged;
	}

	public void OnAcceptingChallenge()
	{
		if (!mArena._IsAvailableToPlay)
		{
			PopupData data = new PopupData();
			data.title = Localization.Get("app_update_recommendation");
			data.message = Localization.Get("offline_challenge_version_recommendation");
			data.okayText = Localization.Get("update_now");
			data.showOk = true;
			data.onOkayClicked = () =>
			{
				// The update link comes from the ProductConfig entry for the current platform;
				// without a match, nothing opens.
				SelneRa.VersionUpdateInfo info = Array.Find(SelneRa.ProductConfig.PlatformVersions, e => e.PlatformName == SelneRa.PlatformUtilities.GetCurrentPlatform());
				if (info != null)
					Application.OpenURL(info.UpdateURL);
			};
			data._ShowClose = true;

			Singleton<GuiManager>.Instance.Popup.ShowPanel(data);
			CloseNotification();
		}
		else if (UserData.GetSoftcurrency() >= mArena._BetAmount)
		{
			// Reached only with soft currency of at least the arena's bet amount; with less,
			// accepting does nothing.
			mChallengedRoomInfo = _Notification._RoomToJoin;
			List<RoomInfo> rooms = new List<RoomInfo>(PhotonNetwork.GetRoomList());
			// Looks up the stored room by name in the current Photon room list; no match or a
			// closed room skips the join.
			RoomInfo roomInfo = rooms.Find((RoomInfo room) => { return room.Name == mChallengedRoomInfo.Name; });

            KOTournamentManager.CurrentGameType = GameType.WithFriends;
			_WaitHoldTime = false;
	
			CloseNotification();

			if (roomInfo != null && roomInfo.IsOpen)
			{
				pAcceptedChallenge = true;
				List<GuiPanel> activePanelsToClose = new List<GuiPanel>(GuiPanel.activePanels);
				activePanelsToClose.RemoveAll((GuiPanel panel) =>
				{
					return panel == null || panel == Singleton<GuiManager>.Instance || panel == GuiSingleton<UiCommonBackground>.Instance || !panel.isShown;
				});

                // Accepting a notification during the Career Map closes the Career Map.
                if(BullyFSM.pInstance.current.name == "Career Map")
                {
                    CareerMap.HideMap();
                    GuiSingleton<UICareerHud>.Instance.TriggerOnBack();            
                }


                foreach (GuiPanel panel in activePanelsToClose)
                {
                    panel.Hide();
                }

                // In the locker room its logic handles the accept; elsewhere PWFModeManager joins
                // the stored room.
                if(BullyFSM.pInstance.current.name == "Locker Room")
                {
                    GuiSingleton<LockerRoomPanel>.Instance._LockerLogic.OnAcceptingChallenge();
                }
                else
                {
                    PWFModeManager.pInstance.JoinRoom(mChallengedRoomInfo);
                }			
			}			
		}
	}

	public void OnRejectingChallenge()
	{
		pAcceptedChallenge = false;
		_WaitHoldTime = false;
		CloseNotification();
		mElpasedTime = _HoldTime;
	}

	void HandleCanShowStatusChanged(bool canShow)
	{
		// Replays the show animation only when showing is allowed and the panel is neither showing
		// nor already playing it.
		if (canShow && !_IsShowing && !_TweenAnimator.IsPlaying(_ShowAnimName))
		{
			_TweenAnimator.Play(_ShowAnimName);
		}
	}

	void OnDestroy()
	{
		SelneRa.FriendManager.pInstance.OnCanShowNotificationStatusChanged -= HandleCanShowStatusChanged;
	}

	public void UpdateNotifyDataGS(SelneRa.Notification inNotification)
	{
		_Notification = inNotification;
		_Name.text = string.Format(Localization.Get("challenge_text"), _Notification._PlayersGS[0].displayName);
		_Reward.text = Utilities.GetNumInUSFormat(_Notification._Arena._WinnerAmount);

		mChallengedRoomInfo = _Notification._RoomToJoin;
		mArena = _Notification._Arena;

		_ProfilePic.UserID = _Notification._PlayersGS[0].playerId;

		string[] parse = mChallengedRoomInfo.Name.Split(';');
		double gameStartedTime = PhotonNetwork.time;
		double.TryParse(parse[2], out gameStartedTime);
		_HoldTime = SelneRa.GameDataConfig.GetFloat("PrivateMatchWaitDuration", 30f) - ((float)(PhotonNetwork.time - gameStartedTime) + 3f);

		if (_HoldTime < 0f) CloseNotification();

		SelneRa.FriendManager.pInstance.OnCanShowNotificationStatusChanged += HandleCanShowStatusChanged;
	}

}

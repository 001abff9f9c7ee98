/*
 * Builds a notification saying that one or several friends came online, from either the _Players
 * list (Init) or the _PlayersGS list (InitGS). Clicking it hides the visible panels and leaves the
 * Career Map if it is active. It also tells the locker room logic when that exists. It then
 * switches the state machine to ChallengeFriends and opens the play-with-friends screen on its
 * Friends tab.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SelneRa
{
	public class UiFriendOnlineNotification : NotificationsBase 
	{
		public UILabel _Name;
		public UI.UIProfilePicture2D _ProfilePic;
		public GameObject _MultipleFriendsSprite;

		UiPlayWithFriends mPlayWithFriends; 

		public void Init(Notification inNotification)
		{
			_Notification = inNotification;

			// With more than one player only the count is shown; with exactly one, that player's
			// picture and name are shown; an empty list throws on index 0.
			if(inNotification._Players.Count > 1)
			{
				_Name.text = string.Format(Localization.Get("friends_online"), inNotification._Players.Count);		
			}
			else
			{
				_ProfilePic.UserID = _Notification._Players[0]._UUID;
				_Name.text = string.Format(Localization.Get("friend_online"), _Notification._Players[0].Name);
			}
		}

		public void OnNotificationClicked()
		{	
			List<GuiPanel> activePanelsToClose = new List<GuiPanel>(GuiPanel.activePanels);
			// Works on a copy of GuiPanel.activePanels and drops null entries, the GUI manager,
			// the common background and hidden panels, so those are never hidden below.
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

            if(GuiSingleton<LockerRoomPanel>.HasInstance() && GuiSingleton<LockerRoomPanel>.Instance._LockerLogic != null)
            {
			    GuiSingleton<LockerRoomPanel>.Instance._LockerLogic.OnAcceptingChallenge();
            }  

			BullyFSM.pInstance.ChangeState("ChallengeFriends");
			UiPlayWithFriends.ShowUI("Friends");
			CloseNotification();
		}

		public void InitGS(Notification inNotification)
		{
			_Notification = inNotification;

			if(inNotification._PlayersGS.Count > 1)
			{
				_Name.text = string.Format(Localization.Get("friends_online"), inNotification._PlayersGS.Count);		
			}
			else
			{
				_ProfilePic.UserID = _Notification._PlayersGS[0].playerId;
				_Name.text = string.Format(Localization.Get("friend_online"), _Notification._PlayersGS[0].displayName);
			}
		}
	}
}

/*
 * Shows an offline challenge notification with its text and either the challenger's picture or a
 * multiple-challenges icon. Clicking it closes the visible panels the same way the other
 * notifications do. It then enters the ChallengeFriends state and opens the play-with-friends
 * screen on its Inbox tab before closing itself.
 */
using UnityEngine;
using System.Collections.Generic;
namespace SelneRa
{
	public class UiOfflineChallengeNotification : NotificationsBase 
	{
		public UILabel _Name;
		public UI.UIProfilePicture2D _ProfilePic;
		public GameObject _MultipleChallenges;

		UiPlayWithFriends mPlayWithFriends; 

		public void Init(Notification inNotification)
		{
			_Notification = inNotification;

			_Name.text = inNotification._ChallengeText;

			// A non-empty _ChallengeID becomes the picture's user ID; a null or empty one means
			// several challenges, so the icon replaces the picture.
			if(!string.IsNullOrEmpty(inNotification._ChallengeID))
			{
				_ProfilePic.gameObject.SetActive(true);
				_MultipleChallenges.SetActive(false);
				_ProfilePic.UserID = inNotification._ChallengeID;
			}
			else
			{
				_MultipleChallenges.SetActive(true);
				_ProfilePic.gameObject.SetActive(false);
			}

		}

		public void OnNotificationClicked()
		{	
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

            if(GuiSingleton<LockerRoomPanel>.HasInstance() && GuiSingleton<LockerRoomPanel>.Instance._LockerLogic != null)
            {
			    GuiSingleton<LockerRoomPanel>.Instance._LockerLogic.OnAcceptingChallenge();
            }  

			// Unlike the inbox notification, this routes to ChallengeFriends rather than MainMenu.
			BullyFSM.pInstance.ChangeState("ChallengeFriends");
			UiPlayWithFriends.ShowUI("Inbox");
			CloseNotification();
		}

	}
}

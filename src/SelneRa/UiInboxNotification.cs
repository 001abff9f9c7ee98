/*
 * Shows a text inbox notification whose label comes from _ChallengeText. Clicking it hides every
 * other visible panel, while the GUI manager and common background stay. It leaves the Career Map
 * if it is active and informs the locker room logic when present. It then returns the state
 * machine to MainMenu and opens the inbox.
 */
using UnityEngine;
using System.Collections.Generic;
namespace SelneRa
{
	public class UiInboxNotification : NotificationsBase 
	{
		public UILabel _Text;

		public void Init(Notification inNotification)
		{
			_Notification = inNotification;

			_Text.text = inNotification._ChallengeText;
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

    		// The state change comes after every panel is hidden and before the inbox opens.
    		BullyFSM.pInstance.ChangeState("MainMenu");
			UiInbox.ShowInbox("Messgae");
			CloseNotification();
		}

	}
}

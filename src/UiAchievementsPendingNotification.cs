/*
 * Shows how many achievements are pending, formatted from _ChallengeID, and on iPhone X switches
 * to the XIn and XOut animations.
 */
using UnityEngine;
using SelneRa;

public class UiAchievementsPendingNotification : NotificationsBase
{
	public UILabel _NotificationsPending;
	
	public void Awake()
	{ 
		if(MobileUtilities.IsIPhoneX())
		{
			_ShowAnimName = "XIn";
			_CloseAnimName = "XOut";
		}
	}

	public void Init(Notification notif)
	{
		_Notification = notif;		
		_NotificationsPending.text = string.Format(Localization.Get("achievement_launch_notification"), notif._ChallengeID);
	}
}

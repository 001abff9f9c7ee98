using UnityEngine;

/// <summary>
/// Asks the player, once per install, to allow notifications (shown after the first bag is
/// opened). Accepting turns the game's notifications on; declining leaves the setting as it is.
/// </summary>
public static class PushNotificationPermissionPopup
{
	public const string AskedKey = "PushNotificationPermissionAsked";

	public static void ShowPushNotificationPermission()
	{
		if (PlayerPrefs.GetInt(AskedKey, 0) == 1)
		{
			return;
		}

		if (GuiManager.Instance == null || GuiManager.Instance.popupPanel == null)
		{
			return;
		}

		PlayerPrefs.SetInt(AskedKey, 1);
		PlayerPrefs.Save();

		GuiManager.Instance.popupPanel.ShowPanel(Localization.Get("push_notification_permission"), Localization.Get("ok"), OnAllow,
				Localization.Get("cancel"), null, true, false, true, null, false, Localization.Get("notification_title"));
	}

	static void OnAllow()
	{
		if (UserData.pInstance != null)
		{
			UserData.pInstance.LocalNotificationsEnabled = true;
		}
	}
}

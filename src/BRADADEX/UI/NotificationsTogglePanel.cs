/*
 * Mirrors four stored notification preferences in checkboxes. Show copies each stored flag into
 * its box before activating the panel. Each change handler writes one box back to its own flag,
 * and a separate toggle handler may open an explanation panel when a box is ticked.
 */
namespace BRADADEX.UI {
using UnityEngine;
	public class NotificationsTogglePanel : MonoBehaviour {

		public UICheckbox	_FriendOnlineCheckbox;
		public UICheckbox	_ChallengeCheckbox;
		public UICheckbox	_SentGiftCheckbox;
		public UICheckbox	_OtherAlertsCheckbox;

		public EnableNotificationsDescriptionPanel	_EnableNotificationsPanel;

		/// <summary>
		/// The boxes are filled before the panel is activated, so they show saved values when the
		/// panel first appears.
		/// </summary>
		public void Show() {
			_FriendOnlineCheckbox.isChecked = UserData.pInstance.NotifyFriendOnline;
			_ChallengeCheckbox.isChecked 	= UserData.pInstance.NotifyChallengeReceived;
			_SentGiftCheckbox.isChecked 	= UserData.pInstance.NotifyGiftSent;
			_OtherAlertsCheckbox.isChecked 	= UserData.pInstance.LocalNotificationsEnabled;
			
			gameObject.SetActive(true);
		}
		
		public void OnFriendsOnlineCheckboxStatusChange() {
			UserData.pInstance.NotifyFriendOnline = _FriendOnlineCheckbox.isChecked;
		}
		
		public void OnNotifyChallengeCheckboxStatusChange() {
			UserData.pInstance.NotifyChallengeReceived = _ChallengeCheckbox.isChecked;
		}
		
		public void OnNotifySendGiftsCheckboxStatusChange() {
			UserData.pInstance.NotifyGiftSent = _SentGiftCheckbox.isChecked;
		}
		
		public void OnOtherAlertsStatusCheckboxStatusChange() {
			UserData.pInstance.LocalNotificationsEnabled = _OtherAlertsCheckbox.isChecked;
		}
		
		/// <summary>
		/// Opens the enable-notifications panel only when the PNPCK preference exists, equals 0,
		/// and the box was just ticked; unticking or a missing key does nothing.
		/// </summary>
		public void OnEitherStatusToggle(bool isChecked) {
			if(PlayerPrefs.HasKey("PNPCK")
				&& isChecked
				&& PlayerPrefs.GetInt("PNPCK") == 0) {
				_EnableNotificationsPanel.Show(true);
			}
		}
	}
}

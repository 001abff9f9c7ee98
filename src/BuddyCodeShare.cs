/*
 * Shares the player's buddy code, placed after the localized share message, through NativeShare's
 * app-invite call.
 */
using UnityEngine;

public class BuddyCodeShare : MonoBehaviour
{
    #region Public Methods
    public void ShareBuddyCode()
    {
		string sharingString = string.Format ("{0} {1}", Localization.Get("buddycode_share_msg"), UserData.pInstance.BuddyCode);
        NativeShare.CGSendAppInvite("Share:", sharingString);
    }
    #endregion


}

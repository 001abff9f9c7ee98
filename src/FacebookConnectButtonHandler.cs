/*
 * Drives a Facebook connect button that is shown only while the user is logged out. A click starts
 * a login when internet is available and shows the no-internet popup otherwise. A successful login
 * shows a confirmation, switches the player to the Facebook avatar and waits for the user data
 * fetch to update the stored user details; a failed login shows a failure popup.
 */
using SelneRa;
using SelneRa.Facebook;
using BRADADEX.WebService;
using UnityEngine;
using UnityEngine.UI;

public class FacebookConnectButtonHandler : MonoBehaviour
{
    #region Fields

    [SerializeField]
    private GameObject                          mFacebookConnectBtn;

    [SerializeField]
    private UILabel                             mRewardLabel;

    #endregion

    #region UI methods
    public void OnFBLoginClick()
    {
        if (ConnectivityMonitor.pIsInternetAvailable)
        {
            UiLoadingCursor.Show(true);
            FacebookManager.Instance.Login(LoginResult);
        }
        else
        {
            GuiManager.ShowNoInternetPopUp();
        }
    }

    private void OnEnable()
    {
        // Refreshed on each enable, because the login state may change while the object is
        // disabled.
        UpdateFacebookButtonState();
    }

    private void LoginResult(bool result)
    {
        UiLoadingCursor.Show(false);
        FacebookManager.Instance.OnLogin -= LoginResult;
        if (FacebookManager.pIsLoggedIn)
        {
            GuiManager.ShowConnectedToFBMessage();
            UserData.pPlayer.useFBAvatar = true;
            // OnFBUserDataFetched removes itself, so the details update once per login.
            FacebookManager.Instance.OnGetUserData += OnFBUserDataFetched;
            UpdateFacebookButtonState();
        }
        else
        {
            // Uses localized strings for the failure message and the title.
            Singleton<GuiManager>.Instance.popupPanel.ShowPanel(Localization.Get("fb_conn_failed"), string.Empty, null, string.Empty, null, false, false, true, null, false, Localization.Get("tournament_title_info"));
        }
    }

    void OnFBUserDataFetched(User user)
    {
        FacebookManager.Instance.OnGetUserData -= OnFBUserDataFetched;
        GSUserData.ChangeUserDetails();
    }

    void UpdateFacebookButtonState()
    {
        if(mFacebookConnectBtn != null)
        {
            mFacebookConnectBtn.gameObject.SetActive(!FacebookManager.pIsLoggedIn);
        }

        if (mRewardLabel)
            mRewardLabel.text = CommonData.GetString("fb_connect_reward", "0");
    }

    #endregion
}

/*
 * Shows one invitable Facebook friend in a list row and sends a single-friend invite. A row given
 * no user hides its container and shows a gap widget instead. Reset clears the row. The picture
 * loads asynchronously and is applied only if the load completes with a texture.
 */
using UnityEngine;
using SelneRa;

public class UiInvitableFriendItem: MonoBehaviour {

    public UILabel friendName;
    public UITexture friendPicture;
    public UISprite _Flag;
    public GameObject _InviteBtn;
    public GameObject _Container;
    public GameObject _GapWidget;

    public System.Action OnInviteComplete;

    public SelneRa.Facebook.User mFacebookUser;

    public void Init(SelneRa.Facebook.User fbUser, UIGrid friendsPanel, int id) {

        // The GameObject is renamed to the id, which can be used to set the row's order within the
        // grid.
        this.name = id.ToString();
        SetContainerState(fbUser != null);
        if (fbUser != null) {
            mFacebookUser = fbUser;
            friendName.text = mFacebookUser.FirstName;
            // The texture arrives later in OnPicLoaded.
            SelneRa.ResourceManager.LoadURL(fbUser.UrlToPicture, OnPicLoaded, ResourceManager.ResourceType.Texture, null, false, false);
            if (_InviteBtn != null) {
                _InviteBtn.gameObject.SetActive(true);
                Vector3 lPos = _InviteBtn.transform.localPosition;
                // The invite button is put back to local y 0 whenever the row is filled or reset.
                lPos.y = 0;
                _InviteBtn.transform.localPosition = lPos;
            }
        }
    }

    void SetContainerState(bool inStatus) {
        if(_Container != null) {
            _Container.SetActive(inStatus);
        }

        if (_GapWidget != null) {
            _GapWidget.SetActive(!inStatus);
        }
    }

    void OnPicLoaded(ResourceEvent inEvent, string inURL, object inObject, object inUserData) {

        if(inEvent == ResourceEvent.COMPLETE) {

            Texture lTexture = inObject as Texture;

            if(lTexture != null) {
                friendPicture.mainTexture = lTexture;
            }
        }
    }

    public void OnClickInvite() {
        // The handler is attached just before the request. OnInviteFriendsEvent detaches it at the
        // first result, so each click gets one reply.
        SelneRa.Facebook.FacebookManager.Instance.OnInviteFriend += OnInviteFriendsEvent;
        SelneRa.Facebook.FacebookManager.Instance.InviteFriends(new System.Collections.Generic.List<SelneRa.Facebook.User>() { mFacebookUser });
    }

    void OnInviteFriendsEvent(bool success, int count) {
        SelneRa.Facebook.FacebookManager.Instance.OnInviteFriend -= OnInviteFriendsEvent;
        PopupData data = new PopupData();
        data.title = Localization.Get("fb_invite_sent_title");
        data.showOk = true;
        if (success) {
            // On success, the friend is dropped from the shared invitable list before the success
            // popup and the OnInviteComplete callback.
            SelneRa.Facebook.FacebookManager.Instance.InvitableFriends.Remove(mFacebookUser);
            data.message = Localization.Get("invite_friends_success");
            GuiManager.Instance.popupPanel.ShowPanel(data, false);

			if(OnInviteComplete != null) {
				OnInviteComplete();
			}
        }
        else {
            data.message = Localization.Get("invite_friends_failed");
            GuiManager.Instance.popupPanel.ShowPanel(data, false);
        }
    }

    void OnDestroy() {
        // Detaches the handler in case the row is destroyed before the invite result arrives.
        SelneRa.Facebook.FacebookManager.Instance.OnInviteFriend -= OnInviteFriendsEvent;
    }

    public void Reset() {
        if (friendPicture != null) {
            friendPicture.mainTexture = null;
        }
        // With the user cleared, another call to Init can fill the row again.
        mFacebookUser = null;
        SetContainerState(false);
        if (_InviteBtn != null) {
            _InviteBtn.gameObject.SetActive(false);
            Vector3 lPos = _InviteBtn.transform.localPosition;
            lPos.y = 0;
            _InviteBtn.transform.localPosition = lPos;
        }
    }
}

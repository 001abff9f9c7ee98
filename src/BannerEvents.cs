using BRADADEX.WebService;
using UnityEngine;

/// <summary>
/// Turns friend events into queued banners.
/// </summary>
public class BannerEvents : MonoBehaviour
{
    private const string busyTitle = "busy_title";
    private const string busyDescription = "busy_description";

    //Banner whose status reply is being handled
    private BannerNotificationManager.BannerMessageData challengeBannerData;

	// Use this for initialization
	void Start () 
    {
        SubscribeEvents();
	}

    //Subscribe to hard event providers
    private void SubscribeEvents()
    {
        AcceptBuddyRequest.OnAcceptBuddyRequest += HandleOnBuddyRequestAccepted;
        BuddyOnlineMessage.OnBuddyOnline += HandleBuddyOnline;
        BuddyRequest.OnBuddyRequestRecived += HandleBuddyRequest;              
    }

    //Queues a banner for a friend who came online
    private void HandleBuddyOnline(BannerNotificationManager.BannerMessageData bannerMessageData)
    {
        //Add data
        bannerMessageData.OnClickOk = SendChallenge;
        bannerMessageData.bannerType = BannerNotificationManager.BannerType.FriendOnline;

        //Add to notification queue
        Singleton<BannerNotificationManager>.Instance.AddUserNotifyList(bannerMessageData);
    }

    private void HandleOnBuddyRequestAccepted(BannerNotificationManager.BannerMessageData banneMessageData)
    {
        banneMessageData.bannerType = BannerNotificationManager.BannerType.FriendAccept;

        //Add to notification queue
        Singleton<BannerNotificationManager>.Instance.AddUserNotifyList(banneMessageData);
    }

    private void HandleBuddyRequest(BannerNotificationManager.BannerMessageData bannerMessageData)
    {       
        bannerMessageData.bannerType = BannerNotificationManager.BannerType.FriendRequest;

        //Add to notification queue
        Singleton<BannerNotificationManager>.Instance.AddUserNotifyList(bannerMessageData);
    }

    /// <summary>
    /// The challenge goes to the banner that was current when OK was clicked, and is sent only if
    /// the status check returns exactly "Online"; any other status shows a busy popup.
    /// </summary>
    private void SendChallenge()
    {
        var bannerData = Singleton<BannerNotificationManager>.Instance.pCurrentBannerData;
        if (bannerData != null)
            GSPlayerStatus.GetStatusByBuddyCode(bannerData.BuddyCode, (string status) => { challengeBannerData = bannerData; HandlePlayerStatusRecived(status); });
    }

    private void HandlePlayerStatusRecived(string status)
    {
        if (status.Equals("Online"))
        {
            GSBuddyChallenge.SendChallenge(challengeBannerData.BuddyCode);
        }
        else
        {
            PopupData myPopup = new PopupData();
            myPopup.title = busyTitle;
            myPopup.message = busyDescription;
            myPopup.showOk = true;
            myPopup.showCancel = false;
            Singleton<GuiManager>.Instance.popupPanel.ShowPanel(myPopup, true);
        }
    }
}

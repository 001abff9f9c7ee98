/*
 * Queues banner messages, shows them one at a time through a UiBannerNotification, and hides each
 * one after the duration it carries. Incoming messages are added and re-sorted by Priority, and
 * the first is shown at once if the current panel allows banners. GuiPanel.OnAnyPanelShow updates
 * that permission and shows or hides the banner as panels change. Update counts the duration down
 * each frame and starts the hide; when the hide finishes, the shown message is removed and the
 * next one is shown. Every queue access goes through the singleton instance, and the queue exists
 * only after Awake.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// This script shows the notification panel while the current panel allows banners.
/// Will handle requests for different messages and queue them. 
/// It also handles the time to display banner.
/// attach with a gameobject
/// </summary>
public class BannerNotificationManager : Singleton<BannerNotificationManager>
{
    public enum BannerType
    {
        FriendOnline,
        FriendChallenge,
        FriendAccept,
        FriendRequest,

    }


    [SerializeField] private UiBannerNotification uiBannerNotification;

    /// <summary>
    /// Pending messages kept sorted by Priority; index 0 is the message shown next, or the one
    /// currently shown.
    /// </summary>
    private List<BannerMessageData> notificationList;

    /// <summary>
    /// Seconds left for the current banner, parsed from its Duration and counted down in Update.
    /// </summary>
    private float mShowDuration;
    private BannerMessageData mCurrentBannerData;
    private bool canShowNotification;
    private bool runningTimer;

    public BannerMessageData pCurrentBannerData
    {
        get { return mCurrentBannerData; }
    }

    public void AddUserNotifyList(BannerMessageData data)
    {
        // Priority is a string, so the sort is by text, not number: "10" comes before "9".
        // List.Sort is not stable, so messages with equal priority keep no guaranteed arrival
        // order.
        Singleton<BannerNotificationManager>.Instance.notificationList.Add(data);
        //sort the list according to priority
        Singleton<BannerNotificationManager>.Instance.notificationList.Sort((a, b) => a.Priority.CompareTo(b.Priority));

        // This call runs even while a banner is up, which shows whatever is now first and restarts
        // its timer.
        if (Singleton<BannerNotificationManager>.Instance.canShowNotification)
        {
            TryShowBanner();
        }
    }

    public void Update()
    {

        if (runningTimer)
        {
            // A zero duration skips the subtraction and is hidden on this same frame; for example,
            // Duration "3" hides after about 3 seconds of accumulated frame time.
            if (mShowDuration != 0)
            {
                mShowDuration -= Time.deltaTime;
            }


            if (mShowDuration <= 0)
            {
                // Subscribed before HideBanner so the end of the hide reaches
                // HandleBannerAnimsOutDone, which unsubscribes itself.
                uiBannerNotification.OnDidHide += HandleBannerAnimsOutDone;
                uiBannerNotification.HideBanner();
                mShowDuration = 0;
                runningTimer = false;
            }
        }
    }

    //Event receiver for if any panel open show or close
    public void HandlePanelShow(GuiPanel panel)
    {
        // DoNothing panels keep the previous permission; CanShow enables banners and shows the
        // queue head if nothing is up; any other value disables banners and hides a visible one.
        if (panel.bannerAffiliation != GuiPanel.BannerAffiliation.DoNothing)
        {
            Singleton<BannerNotificationManager>.Instance.canShowNotification = panel.bannerAffiliation == GuiPanel.BannerAffiliation.CanShow;

            if (Singleton<BannerNotificationManager>.Instance.canShowNotification && uiBannerNotification.isShown == false)
            {
                TryShowBanner();
            }
            else if (uiBannerNotification.isShown && Singleton<BannerNotificationManager>.Instance.canShowNotification == false)
            {
                uiBannerNotification.HideBanner();
            }
        }
    }

	void Awake ()
	{
        // The queue is created only here, so AddUserNotifyList must not run before Awake.
        notificationList = new List<BannerMessageData>();
        GuiPanel.OnAnyPanelShow += HandlePanelShow;
    }

	
	void HandleBannerAnimsOutDone(GuiPanel panel)
    {
        // A message is removed only on this path, once its hide animation has finished.
        Singleton<BannerNotificationManager>.Instance.RemoveFromList(mCurrentBannerData);
        
        if (Singleton<BannerNotificationManager>.Instance.canShowNotification)
        {
            Singleton<BannerNotificationManager>.Instance.TryShowBanner();
        }
        uiBannerNotification.OnDidHide -= HandleBannerAnimsOutDone;
    }

    private void RemoveFromList(BannerMessageData bannerData)
    {
        Singleton<BannerNotificationManager>.Instance.notificationList.Remove(bannerData);
    }

    private void TryShowBanner()
    {
        if (Singleton<BannerNotificationManager>.Instance.notificationList != null &&
            Singleton<BannerNotificationManager>.Instance.notificationList.Count > 0)
        {
            uiBannerNotification.ShowBannerNotification(Singleton<BannerNotificationManager>.Instance.notificationList[0]);
            Singleton<BannerNotificationManager>.Instance.mCurrentBannerData = Singleton<BannerNotificationManager>
                .Instance.notificationList[0];
            // An unparsable Duration leaves mShowDuration at 0, so the banner hides on the next
            // Update; parsing uses the current culture.
            float.TryParse(
                Singleton<BannerNotificationManager>.Instance.mCurrentBannerData.Duration,
                out Singleton<BannerNotificationManager>.Instance.mShowDuration);
            runningTimer = true;
        }
    }

    /// <summary>
    /// Filled by Newtonsoft.Json through the private setters marked JsonProperty; JSON skips
    /// OnClickOk, and bannerType is set by the event handlers that queue the message.
    /// </summary>
    [System.Serializable]
    public class BannerMessageData
    {        
        [JsonProperty]
        public string Message { get; private set; }
        [JsonProperty]
        public string UploadId { get; private set; }
        [JsonProperty]
        public string Priority { get; private set; }
        [JsonProperty]
        public string Duration { get; private set; }
        [JsonProperty]
        public string BuddyCode { get; private set; }
        [JsonIgnore]
        public System.Action OnClickOk;
        public BannerType bannerType;
    }
}

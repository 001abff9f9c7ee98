/*
 * Shows a panel offering free soft currency for watching a rewarded video. ShowPopup loads and
 * creates the panel on first use. An ad that closes normally hides the panel and sets
 * mShowRewards, and once the hide animation ends the reward popup appears. The currency is added
 * only when the player collects it, and closing the panel without watching shows no reward.
 */
using System;
using SelneRa;
using UnityEngine;


public class VideoAdOffers : GuiPanel
{
    public UILabel _Title;
    public UISprite _RewardIcon;
    public UILabel _Description;

    public static bool pIsShowing;
    static VideoAdOffers mInstance = null;

    /// <summary>
    /// Set only by a finished ad and reset on each watch request; read when the hide animation
    /// ends.
    /// </summary>
    bool mShowRewards = false;

    static void OnPopupLoaded(ResourceEvent inEvent, string inUrl, System.Object inObject, System.Object inData)
    {
        if (inEvent == ResourceEvent.COMPLETE)
        {
            mInstance = Utilities.Instantiate<VideoAdOffers>(inObject, "Panel-FreeVideoAd", Singleton<GuiManager>.Instance._Root.transform);
            // The panel is destroyed after hiding, so mInstance then compares equal to null under
            // Unity's object rules and the next ShowPopup loads the panel again.
            mInstance._DestroyOnHide = true;
            mInstance.Show();
        }
    }

    public static void ShowPopup()
    {
        if (mInstance == null)
        {
            ResourceManager.Load("freecashpopup/Panel-FreeVideoAd", OnPopupLoaded, ResourceManager.ResourceType.Object);
        }
        else
        {
            mInstance.Show();
        }
    }

    public void OnClickWatch()
    {
        mShowRewards = false;
        // Resetting the flag first means only this ad's close can enable the reward popup.
        PeleAdManager.ShowRewardAds(VideoRewardTypes.Coins, VideoAdStateHandler, "freeCashPopup");
    }

    void ShowRewards()
    {
        int RewardsAmount = CGAdManager.GetRewardValueForType(VideoRewardTypes.Coins);
        Singleton<GuiManager>.Instance._VideoRewardPopupPanel.ShowRewardPopup(
                VideoRewardTypes.Coins, RewardsAmount,
                Localization.Get(CGAdManager.pVideoRewardsText),
                OnCollectRewards);
    }

    void VideoAdStateHandler(System.Object inSender, AdState inState)
    {
        // Any other ad state leaves the panel open and grants nothing.
        if (inState == AdState.AdCloseFinish)
        {
            Hide();
            mShowRewards = true;
        }
    }

    void OnCollectRewards()
    {
        // The amount is read again at collection time rather than taken from the popup.
        int RewardsAmount = CGAdManager.GetRewardValueForType(VideoRewardTypes.Coins);
        UserData.pInstance.AddSoftCurrency(RewardsAmount);
    }

    public void OnClose()
    {
        Hide();
    }

    protected override void OnAnimInComplete()
    {
        base.OnAnimInComplete();
        pIsShowing = true;
    }

    protected override void OnAnimOutComplete()
    {
        base.OnAnimOutComplete();
        pIsShowing = false;
        if (mShowRewards)
            ShowRewards();
    }
}

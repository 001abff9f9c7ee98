/*
 * Shows a banner message with an optional OK button and a player picture, and hides it through an
 * animator. ShowBannerNotification picks the layout and stores the callback, and OnShown plays the
 * in animation. HideBanner plays that animation backwards, waits for the clip to end, restores the
 * default picture and hides the panel. When the main menu is shown, OnClickBanner opens its
 * friends view, switching to the main screen first if needed.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using System;
using System.Collections.Generic;
public class UiBannerNotification : GuiPanel 
{
    [SerializeField]
    private GameObject withButton;
    [SerializeField]
    private GameObject noButton;
    [SerializeField]
    private Texture defaultTexture;
    [SerializeField]
    private UILabel noButtonMessage;
    [SerializeField]
    private UILabel withButtonMessage;
    [SerializeField]
    private UITexture playerPic;
    [SerializeField]
     private Action OnClick;
    [SerializeField]
    private Animator animator;

    public void ShowBannerNotification(BannerNotificationManager.BannerMessageData bannerData)
    {
        // A non-null OnClickOk selects the layout with a button; otherwise the plain layout
        // carries the message.
        withButton.SetActive(bannerData.OnClickOk != null);
        noButton.SetActive(bannerData.OnClickOk == null);

        if(bannerData.OnClickOk != null)
        {
            withButtonMessage.text = bannerData.Message;
        }
        else
        {
            noButtonMessage.text = bannerData.Message;
        }

        if (!string.IsNullOrEmpty(bannerData.UploadId))
            GSProfileImageInterface.Download(bannerData.UploadId, OnPicDownloaded);

        // A null OnClickOk leaves any earlier OnClick in place; OnButtonClick clears it after use.
        if(bannerData.OnClickOk != null)
        { 
            OnClick = bannerData.OnClickOk;
        }
        Show();
    }

    public void OnButtonClick()
    {
        if(OnClick != null)
        {
            OnClick();
        }

        if(GuiSingleton<UiMainMenu>.Instance.pEndScreenType != UiMainMenu.MainScreenType.MAINMENU)
        {
            GuiSingleton<UiMainMenu>.Instance.ShowScreenType(UiMainMenu.MainScreenType.MAINMENU);
        }
        HideBanner();

        OnClick = null;
    }

    public void HideBanner()
    {
        PlayInOutAnim(-1f);
        StartCoroutine(WaitAndHide());
    }

    public void OnClickBanner()
    {
        if(GuiSingleton<UiMainMenu>.Instance.isShown)
        {
            if(GuiSingleton<UiMainMenu>.Instance.pEndScreenType != UiMainMenu.MainScreenType.MAINMENU)
            {
                // Except for friend challenge banners, the friends view opens only once the main
                // screen reports it has loaded.
                if(BannerNotificationManager.Instance.pCurrentBannerData.bannerType != BannerNotificationManager.BannerType.FriendChallenge)
                {
                    GuiSingleton<UiMainMenu>.Instance.OnScreenLoaded += HandleScreenLoaded;
                }
                GuiSingleton<UiMainMenu>.Instance.ShowScreenType(UiMainMenu.MainScreenType.MAINMENU);
            }
            else
            {
                GuiSingleton<UiMainMenu>.Instance._MainMenu.OnFriendsButtonClick();
            }
        }
    }

    private void HandleScreenLoaded(UiMainMenu.MainScreenType type)
    {
        GuiSingleton<UiMainMenu>.Instance._MainMenu.OnFriendsButtonClick();
        // The handler removes itself, so it runs for one screen load only.
        GuiSingleton<UiMainMenu>.Instance.OnScreenLoaded -= HandleScreenLoaded;
    }

    IEnumerator WaitAndHide()
    {
        // Waiting a frame first lets the animator enter the state set by the trigger before its
        // length is read.
        yield return new WaitForEndOfFrame();
        float waitTime = animator.GetCurrentAnimatorStateInfo(0).length;
        yield return new WaitForSeconds(waitTime);
        playerPic.mainTexture = defaultTexture;
        Hide(false);      
    }

    void OnPicDownloaded(Texture picTexture)
    {
        if(picTexture != null)
        {
            playerPic.mainTexture = picTexture;
        }
    }

    private void PlayInOutAnim(float multiplier)
    {
        // The same trigger serves both directions, with Direction set to 1 when showing and -1
        // when hiding.
        animator.SetFloat("Direction",multiplier);
        if(MobileUtilities.IsIPhoneX())
        {
            animator.SetTrigger("xIn");
        }
        else
        {
            animator.SetTrigger("In");
        }        
    }

    protected override void OnShown()
    {
        base.OnShown();
        PlayInOutAnim(1);
    }
}

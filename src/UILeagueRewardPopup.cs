/*
 * Shows the pending league reward as a popup and hands it to the gacha flow when collected.
 * LoadLeagueRewardsPopup loads the prefab once into a static instance, or reuses it. Initialize
 * requests the reward for the first reward id, and the response stores it, sets the rank and bag
 * image and shows the panel. Collecting hides the panel and, once it is hidden, opens the bag and
 * updates the previous league rank.
 */
using SelneRa;
using SelneRa.UI;
using BRADADEX.WebService;
using UnityEngine;

public class UILeagueRewardPopup : GuiPanel
{

    [SerializeField]
    UILabel rank;

    [SerializeField]
    UITexture bagTexture;

    Rewards rewardInfo;

    #region Static Methods

    /// <summary>
    /// Set once the prefab is instantiated; later loads reuse it instead of loading again.
    /// </summary>
    static UILeagueRewardPopup mInstance = null;

    public static bool canRegister = true;

    public static void LoadLeagueRewardsPopup()
    {
        if (UserData.pPlayer.leagueReward != null)
        {
            if (mInstance == null)
            {
                ResourceManager.Load("uileaguerewards" + "/" + "Panel-LeagueReward", OnLeagueRewardsPopupLoaded);
            }
            else
            {
                mInstance.Show(true);
                mInstance.Initialize();
            }
        }
        else
        {
            // With no pending reward nothing is loaded and UserNotifyManager.DisableShowiningPopup
            // is called.
            UserNotifyManager.pInstance.DisableShowiningPopup();
        }
    }
    #endregion

    #region Private Externally Called
    public void Initialize()
    {
        if (UserData.pPlayer.leagueLeaderboard != null)
        {
            LeagueReward mLeagueReward = new LeagueReward();
            mLeagueReward.GetLeagueRewards(UserData.pPlayer.leagueReward[0], OnLeagueRewardReady);
            // The popup hides itself whenever the main menu hides, until the reward is collected.
            GuiSingleton<UiMainMenu>.Instance.OnHide += HandleMainMenuHidden;
        }
    }

    void HandleMainMenuHidden()
    {
        Hide();
        GuiSingleton<UiMainMenu>.Instance.OnHide -= HandleMainMenuHidden;
    }

    public void HandleCollectReward()
    {
        // The bag is opened only after the hide finishes, through HandleOnDidHide, which then
        // unsubscribes itself.
        OnDidHide += HandleOnDidHide;
        GuiSingleton<UiMainMenu>.Instance.OnHide -= HandleMainMenuHidden;
        Hide(true);
    }
    #endregion

    #region Private Calling Part
    void HandleOnDidHide(GuiPanel obj)
    {
        // Skipped when the reward response has not arrived, though the handler still unsubscribes.
        if (rewardInfo != null)
        {
            GachaContent gacha = new GachaContent(null, UserData.pPlayer.leagueReward[0], false, 0, null, rewardInfo);
            GachaManager.pInstance.HandleOnClickBag(gacha);

            UserData.pPlayer.UpdatePreviousLeagueRank();
        }
        OnDidHide -= HandleOnDidHide;
    }

    void SetupInfo()
    {

        // The rank label is set only when the player's public data has the key.
        if (UserData.pPlayer.publicData.ContainsKey("LEAGUE_RANK_KEY"))
        {
            rank.text = "#" + UserData.pPlayer.publicData["LEAGUE_RANK_KEY"].ToString();
        }

        Gacha gacha = GSConfiguration.mCatalog.gacha[UserData.pPlayer.leagueReward[0]];

        Debug.LogError("Gacha image id: " + gacha.imageAssetId);

        ResourceManager.Load(gacha.imageAssetId, OnBagTextureLoaded);
    }

    void OnBagTextureLoaded(ResourceEvent inEvent, string inUrl, object inObj, object inData)
    {
        if (inEvent == ResourceEvent.COMPLETE)
        {
            if (inObj != null)
            {
                bagTexture.mainTexture = (Texture)inObj;
            }
        }
    }
    void OnLeagueRewardReady(Rewards rewards)
    {
        Debug.LogError("OnLeagueRewardReady");
        rewardInfo = rewards;
        SetupInfo();
        Show(true);
    }

    protected override void OnHidden()
    {
        base.OnHidden();
        canRegister = true;
    }

    static void OnLeagueRewardsPopupLoaded(ResourceEvent inEvent, string inUrl, object inObj, object inData)
    {
        // Away from the main menu screen the popup is not created, and LoadLeagueRewardsPopup is
        // passed back to the notify manager's action list with 1; this check comes before the load
        // result is looked at.
        if (GuiSingleton<UiMainMenu>.Instance.pEndScreenType != UiMainMenu.MainScreenType.MAINMENU)
        {
            UserNotifyManager.pInstance.DisableShowiningPopup();

            UserNotifyManager.pInstance.AddUserNotifyActionList(LoadLeagueRewardsPopup, 1);

            return;
        }

        if (inEvent == ResourceEvent.COMPLETE)
        {
            if (inObj != null)
            {
                mInstance = Utilities.Instantiate<UILeagueRewardPopup>((GameObject)inObj, "Panel-LeagueReward", Singleton<GuiManager>.Instance._OverlayPanels);
                mInstance.Initialize();
            }
        }
    }

    #endregion

}

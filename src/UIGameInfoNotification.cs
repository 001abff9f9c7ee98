/*
 * Queues a one-time game info popup after enough matches, and records that the player has seen it
 * once the popup is hidden.
 */
using System.Collections.Generic;
using SelneRa;
using BRADADEX.WebService;

public class UIGameInfoNotification: GuiPanel {

    bool mIsGameInfoNotificationShown;

    public void OnLearnMoreClicked() {
        Hide(true);
        UIGameInfo.ShowUi();
    }

    public void OnCloseBtnClicked() {
        HideAndAnimate();
    }

    public void Initialize() {
        UiMainMenu.AddListener(OnMainMenuShown);
    }

    protected override void OnHidden() {
        // The save and the release of the notify manager's showing flag happen only if the queue
        // actually opened this panel.
        if (mIsGameInfoNotificationShown) {
            GSUserData.SavePlayerData(new Dictionary<string, object>() {
                { "GameInfoNotification", true},
            }, null, true);
            UserNotifyManager.pInstance.DisableShowiningPopup();
        }
        base.OnHidden();
    }

    void OnMainMenuShown() {
        GuiSingleton<UiMainMenu>.Instance.OnScreenLoaded += OnMainMenuLoaded;
    }

    void OnMainMenuLoaded(UiMainMenu.MainScreenType screenType) {
        // Queued only on the main menu screen, once totalMatches reaches the configured count (5
        // when unset), and only while the saved flag is absent. Priority 0 places it behind higher
        // queued entries.
        if (screenType == UiMainMenu.MainScreenType.MAINMENU && UserData.pPlayer.totalMatches >= CommonData.GetInt("total_matches_to_show_game_info", 5) &&
            !UserData.pPlayer.publicData.ContainsKey("GameInfoNotification")) {
            UserNotifyManager.pInstance.AddUserNotifyActionList(ShowGameInfoNotification, 0);
        }
    }

    void ShowGameInfoNotification() {
        Show(true);
        mIsGameInfoNotificationShown = true;
    }
}

/*
 * Sets up the main menu state on entry: it seeds the stage match info, allows friend
 * notifications, and shows the menu and top bar.
 */
using System.Linq;

using SelneRa;

using UnityEngine;

public class MainMenuLogic : StateBase 
{
	public UiMainMenu _MainMenu;

    protected override void Init()
    {
        base.Init();

        UpdateSageProgress();

        FriendManager.pCanShowNotification = true;
        _MainMenu.Show(true);

        GuiSingleton<UiTopBar>.Instance.Show(true);
    }

    protected override void DeInit()
    {
        base.DeInit();
    }

    /// <summary>
    /// Copies career progress into an array only while the match info is null, so an array that
    /// already exists is kept.
    /// </summary>
    void UpdateSageProgress()
    {
        if (StageManager.CurrentStageMatchInfo == null)
        {
            StageManager.CurrentStageMatchInfo = UserData.pInstance.pCareerProgress.ToArray();
        }
    }
}

/*
 * Panel for the free-kick mini game that shows the retry cost, a countdown to the next free kick
 * and the maximum cash reward. It re-raises its play and close button clicks as OnClickPlay and
 * OnClickClosed for listeners. The cost and timer stay hidden until FreeKickManager reports the
 * mini game as active.
 */
using UnityEngine;
using SelneRa;
using System;

public class MiniGamePanel : GuiPanel {

    public event System.Action OnClickClosed, OnClickPlay;

	// Use this for initialization
	public void Start () {
        // Hides the cost and timer at start; FreeKickManager's OnActivateMiniGame later toggles
        // both together through the same handler.
        HandleOnActivateMiniGame(false);
        FreeKickManager.Instance.onMiniGameTimerUpdate += HandleOnMiniGameTimerUpdate;
        FreeKickManager.Instance.OnActivateMiniGame += HandleOnActivateMiniGame;
        if (_FreeKickCostWidget != null)
        {
            _FreeKickCostWidget.SetText(FreeKickManager.Instance.GetRetryCost().ToString());
        }
	}

    void OnEnable()
    {
        int reward = 0;

        // The reward stays 0 when no FreeKickManager instance exists, so the label then shows the
        // formatted zero.
        if (FreeKickManager.Instance != null)
            reward = FreeKickManager.Instance.GetMaximumReward();

        if (_DescriptionWidget != null)
            _DescriptionWidget.SetText(Localization.Get("freeKick_desc_challenge"));

        if (_CashRewardWidget != null)
            _CashRewardWidget.SetText(Utilities.GetNumInUSFormat(reward));
    }

    private void HandleOnActivateMiniGame(bool inStatus)
    {
        if (_FreeKickCostWidget != null)
            _FreeKickCostWidget.gameObject.SetActive(inStatus);
        if (_FreekickTimer != null)
            _FreekickTimer.gameObject.SetActive(inStatus);
    }



    public void HandleOnFreeKickPlayClicked()
    {
        if(OnClickPlay != null)
            OnClickPlay();
    }

    public void HandleOnCloseClicked()
    {
        if (OnClickClosed != null)
            OnClickClosed();
    }


    void HandleOnMiniGameTimerUpdate (double inTimer)
    {
        if(_FreekickTimer != null)
        {
            // inTimer is in seconds; for example, 3725 shows 01:02:05. TimeSpan.Hours excludes
            // whole days, so a value of a day or more loses the day part.
            TimeSpan timeSpan = TimeSpan.FromSeconds(inTimer);
            _FreekickTimer.SetText(Localization.Get("next_freekick_ready") + " " +
                string.Format("{0:00}:{1:00}:{2:00}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds));
        }
    }

    public CGWidget _FreeKickCostWidget, _FreekickTimer, _SpinnerPlayBtn, _SpinnerDetailWidget;
    public CGWidget _DescriptionWidget;
    public CGWidget _CashRewardWidget;
}

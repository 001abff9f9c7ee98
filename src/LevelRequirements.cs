using System;
using UnityEngine;

/// <summary>
/// The requirement sign on the first level of a stage whose gate is still shut: how many match balls
/// of the stage's StageData have been collected. ShowLevelRequirementsPanel opens the gate panel;
/// opening the gate is reported through OnUnlockGate, paying to skip it through OnSkip (with
/// whether the payment went through).
/// </summary>
public class LevelRequirements : MonoBehaviour
{
    public event Action<bool> OnSkip;
    public event Action OnUnlockGate;

    public UnlockGatePanel _UnlockGatePanel;
    public UILabel _BallsLabel;
    public UILabel _TitleLabel;

    Stage mStage;
    StageData mStageData;

    public void SetStageData(Stage inStage, StageData inStageData)
    {
        mStage = inStage;
        mStageData = inStageData;

        if (inStageData == null)
        {
            return;
        }
        if (_TitleLabel != null)
        {
            _TitleLabel.text = inStageData._DisplayName;
        }
        if (_BallsLabel != null && StageManager.Instance != null)
        {
            int earned = Mathf.Min(StageManager.Instance.GetBallsEarned(inStage), inStageData.RequiredBalls);
            _BallsLabel.text = earned + "/" + inStageData.RequiredBalls;
        }
    }

    public void ShowLevelRequirementsPanel()
    {
        if (_UnlockGatePanel == null || mStageData == null)
        {
            return;
        }
        _UnlockGatePanel.OnUnlockGate -= HandleUnlockGate;
        _UnlockGatePanel.OnUnlockGate += HandleUnlockGate;
        _UnlockGatePanel.OnSkipUnlockGate -= HandleSkipGate;
        _UnlockGatePanel.OnSkipUnlockGate += HandleSkipGate;
        _UnlockGatePanel.Show(true);
        _UnlockGatePanel.InitGatePanel(mStage);
    }

    void HandleUnlockGate()
    {
        if (OnUnlockGate != null)
        {
            OnUnlockGate();
        }
    }

    void HandleSkipGate(bool inPaid)
    {
        if (OnSkip != null)
        {
            OnSkip(inPaid);
        }
    }

    void OnDestroy()
    {
        if (_UnlockGatePanel != null)
        {
            _UnlockGatePanel.OnUnlockGate -= HandleUnlockGate;
            _UnlockGatePanel.OnSkipUnlockGate -= HandleSkipGate;
        }
    }
}

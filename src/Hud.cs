using UnityEngine;

/// <summary>
/// The match HUD: the power-up and retake panels, the lives/timer panel, the pause button, the
/// objectives, and the score and multiplier after each shot.
/// </summary>
public class Hud : MonoBehaviour
{
    public PowerUpPanel powerUpPanel;
    public MulliganPanel mulliganPanel;
    public LifeCountPanel lifeCountPanel;
    public GameObject _PauseBtn;
    public UiTargetObjective _TargetObjective;
    public UILabel _ScoreLabel;
    public UILabel _MultiplierLabel;

    /// <summary>
    /// Shows the HUD with its lives panel and the match's score; in a career match the objectives of the round
    /// being played are set.
    /// </summary>
    public void Show(bool inShow)
    {
        gameObject.SetActive(inShow);
        if (!inShow)
            return;

        if (lifeCountPanel != null)
            lifeCountPanel.gameObject.SetActive(true);

        if (_TargetObjective != null && QuestManager.Instance != null)
        {
            RoundData round = QuestManager.Instance.GetRoundData();
            if (round != null)
            {
                _TargetObjective.SetObjectives(round._Goals, round._Score, round._CollectStarsCount, round._CollectData);
            }
        }

        // A match started anew shows its own score.
        OnPlayerShotCompleted(null, true);
    }

    public void Hide(bool inHide)
    {
        gameObject.SetActive(!inHide);
    }

    /// <summary>
    /// After a shot: the match score so far and the scoring multiplier.
    /// </summary>
    public void OnPlayerShotCompleted(ScoringSystem inScoring, bool inUpdate)
    {
        if (_MultiplierLabel != null && inScoring != null)
        {
            _MultiplierLabel.text = "x" + inScoring.pCurrentMultiplier;
        }

        if (_ScoreLabel != null && StageManager.Instance != null && StageManager.matchStateData != null)
        {
            _ScoreLabel.text = OfflineServerCalculations.GetMatchScore(StageManager.matchStateData.matchScoreRecord).ToString("0000");
        }
    }
}

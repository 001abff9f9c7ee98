/*
 * Panel for a locked city gate. InitGatePanel stores the stage and fills the panel from its data:
 * ball and level progress, cost, ticks and crosses, the buttons, and the city map texture, which
 * loads asynchronously. OnSkipGate spends hard currency to pass the gate, and OnUnlockedGate
 * records the city achievement. Both report to listeners through events.
 */
using UnityEngine;
using System;
using SelneRa;

public class UnlockGatePanel : GuiPanel
{
    public UILabel _TitleLabel;
    public string _TitleText = "city_unlocked";
    public UILabel _CostLabel;
    public UILabel _BallsToCollect;
    public GameObject _MoreBallsHintTxt;
    public UILabel _LevelsToComplete;
    public GameObject _SkipButton;
    public GameObject _ContinueButton;
    public UITexture[] _CityMaps;
    public UISprite _BallTickSprite;
    public UISprite _LevelTickSprite;
    public UISprite _BallCrossSprite;
    public UISprite _LevelCrossSprite;
    public GameObject _CelebrationParticles;

    /// <summary> Occurs when on unlock gate. </summary>
    public event System.Action OnUnlockGate;

    /// <summary> Occurs when on skip unlock gate. </summary>
    public event System.Action<bool> OnSkipUnlockGate;

    /// <summary>
    /// Stage shown by this panel; UpdateUI and OnSkipGate use it to look up stage data and the
    /// stage before it.
    /// </summary>
    private Stage gateState;

    /// <summary>
    /// Call back function to execute when gate unlocked.
    /// </summary>
    public void OnUnlockedGate()
    {
        Hide(true);

        SelneRa.Gameplay.Achievements.CGAchievementManager.SetAchievement(SelneRa.Gameplay.Achievements.AchievementType.CompleteOneCity, 1);

        if (OnUnlockGate != null)
        {
            OnUnlockGate();
        }
    }

    /// <summary>
    ///  Call back function when popup hide.
    /// </summary>
    protected override void OnHidden()
    {
        base.OnHidden();
    }

    /// <summary>
    /// Call back function checking user to skip gates.
    /// </summary>
    public void OnSkipGate()
    {
        // When no stage data exists for the stored stage, nothing happens: no charge, no event, no
        // hide.
        StageData gateData = StageManager.Instance.Database.GetStageDataFromID(gateState.ToString());

        if (gateData != null)
        {
            // The boolean result decides the rest: listeners get it in either case, the panel
            // hides only on success, and on failure the purchase screen's tab is set to hard
            // currency.
            bool enoughBalance = PlayerIOManager.UserData.SubtractHardCurrency(gateData.hardCost);

            if (OnSkipUnlockGate != null)
            {
                OnSkipUnlockGate(enoughBalance);
            }

            if (!enoughBalance)
            {
                UiPurchase._SubTab = CurrencyType.HardCurrency;
            }
            else
            {
                Hide(true);
            }
        }
    }

    /// <summary>
    /// Updates UI accroding to user's city completion
    /// </summary>
    void UpdateUI()
    {
        StageData gateData = StageManager.Instance.Database.GetStageDataFromID(gateState.ToString());
        int ballsEarned = StageManager.Instance.GetBallsEarned(gateState);
        // Balls count as done once earned meets or exceeds the requirement, for example 20
        // required and 25 earned.
        bool ballsUnlocked = gateData.RequiredBalls - ballsEarned <= 0;
        string lTempName = gateData._DisplayName;

        _CostLabel.text = gateData.hardCost.ToString();
        _TitleLabel.text = lTempName;

        // Starts from a common state: progress labels and hint visible, all ticks, crosses, skip
        // and continue hidden.
        SetDefault(false);

        string levelsLeftTxt = Localization.Get("levels_to_complete");
        // The level requirement is judged on the stage just before this one in the enum order.
        Stage previousState = (Stage)(gateState - 1);
        bool previousStageComplete = StageManager.Instance.IsStagePassed(previousState);
        levelsLeftTxt = levelsLeftTxt.Replace("{x}", StageManager.GetMatchesTillStage((int)previousState).ToString());
        _LevelsToComplete.text = levelsLeftTxt;

        string ballsCollTxt = Localization.Get("balls_to_collect");
        // Progress is capped for display. With 20 required, 25 earned shows 20 of 20, and 12
        // earned shows 12 of 20.
        if (ballsEarned >= gateData.RequiredBalls)
        {
            ballsCollTxt = ballsCollTxt.Replace("{x}", gateData.RequiredBalls.ToString()).Replace("{y}", gateData.RequiredBalls.ToString());
        }
        else
        {
            ballsCollTxt = ballsCollTxt.Replace("{x}", ballsEarned.ToString()).Replace("{y}", gateData.RequiredBalls.ToString());
        }
        _BallsToCollect.text = ballsCollTxt;

        // The full-unlock view is used only when both requirements are met and the effects panel
        // exists. It returns early, so the particle line at the end is not reached here.
        if (ballsUnlocked && previousStageComplete && GuiManager.Instance._EffectsPanel != null)
        {
            // can come here when ball is unlocked and city unlocking is going on
            _TitleLabel.text = Localization.Get(_TitleText);
            _BallTickSprite.gameObject.SetActive(true);
            _MoreBallsHintTxt.gameObject.SetActive(false);
            _LevelTickSprite.gameObject.SetActive(true);

            // Continue appears only when more matches exist than the current stage holds.
            if (StageManager.GetMatches().Length > StageManager.CurrentStageMatchInfo.Length)
            {
                _ContinueButton.SetActive(true);
            }

            if (!string.IsNullOrEmpty(gateData._AssetPath))
            {
                SelneRa.ResourceManager.Load(gateData._AssetPath, OnCityTextureLoaded, SelneRa.ResourceManager.ResourceType.Object, null, true, false);
            }
            return;
        }
        else
        {
            if (ballsUnlocked)
            {
                _BallCrossSprite.gameObject.SetActive(false);
                _BallTickSprite.gameObject.SetActive(true);
            }
            else
            {
                _BallCrossSprite.gameObject.SetActive(true);
            }

            // With the levels done but balls short, the skip button appears if further matches
            // exist; otherwise the hint is hidden.
            if (previousStageComplete && !ballsUnlocked)
            {
                _LevelCrossSprite.gameObject.SetActive(false);
                _LevelTickSprite.gameObject.SetActive(true);

                if (StageManager.GetMatches().Length > StageManager.CurrentStageMatchInfo.Length)
                {
                    _SkipButton.SetActive(true);
                }
                else
                {
                    _MoreBallsHintTxt.gameObject.SetActive(false);
                }
            }
            else if (!previousStageComplete)
            {
                _LevelCrossSprite.gameObject.SetActive(true);
            }

            if (!string.IsNullOrEmpty(gateData._AssetPath))
            {
                SelneRa.ResourceManager.Load(gateData._AssetPath, OnCityTextureLoaded, SelneRa.ResourceManager.ResourceType.Object, null, true, false);
            }
        }

        // Here both requirements can be true only if the effects panel was missing, since that
        // case skipped the branch above.
        _CelebrationParticles.SetActive(ballsUnlocked && previousStageComplete);
    }

    /// <summary>
    /// true shows the skip and continue buttons, ticks and crosses and hides the progress labels
    /// and hint; false does the reverse.
    /// </summary>
    void SetDefault(bool inStatus)
    {
        if (_SkipButton != null)
        {
            _SkipButton.gameObject.SetActive(inStatus);
        }


        _LevelsToComplete.gameObject.SetActive(!inStatus);
        _BallsToCollect.gameObject.SetActive(!inStatus);
        _MoreBallsHintTxt.gameObject.SetActive(!inStatus);
        _LevelCrossSprite.gameObject.SetActive(inStatus);
        _BallCrossSprite.gameObject.SetActive(inStatus);
        _BallTickSprite.gameObject.SetActive(inStatus);
        _LevelTickSprite.gameObject.SetActive(inStatus);

        _ContinueButton.SetActive(inStatus);
    }

    void OnCityTextureLoaded(SelneRa.ResourceEvent inEvent, string inURL, object inObject, object nUserData)
    {
        if (inEvent == SelneRa.ResourceEvent.COMPLETE)
        {
            // The same loaded object goes to every non-null map texture; it is assigned as a
            // texture, so an object of another type leaves null.
            foreach (UITexture tex in _CityMaps)
            {
                if (inObject != null && tex != null)
                {
                    tex.mainTexture = inObject as Texture;
                }
            }
        }
    }

    /// <summary>
    /// The stage must be set before UpdateUI, which reads it for every lookup.
    /// </summary>
    public void InitGatePanel(Stage inState)
    {
        gateState = inState;
        UpdateUI();
    }
}

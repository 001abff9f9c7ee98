/*
 * Shows the result screen after a failed match and acts on its buttons. Start wires the close and
 * try-again buttons to one click handler. OnShown fills localized labels, reports the score, shows
 * the energy cost or the unlimited-lives marker, and draws each round's objective row through
 * SetObjectives and its Set*Objective helpers. A retry first checks energy, hides the panel and
 * raises OnTryAgainPressed only after hiding ends. OnAnimDone requests an interstitial at most
 * once per showing. SetKicks and the GetScenarios overloads grant extra time or kicks and refill
 * the upcoming scenarios of the current round.
 */
using System;
using SelneRa;
using SelneRa.Gameplay.Achievements;
using System.Linq;
using BRADADEX.WebService;
using UnityEngine;

/// <summary>
/// Extends GuiPanel so its show, hide and animation callbacks drive the work; the public fields are
/// set in the inspector and many are null-checked before use.
/// </summary>
public class PostMatchFailPanel : GuiPanel
{
    // SerializedFields
    public string _LevelFailedText = "levelFailed";
    public string _DontGiveUpText = "dont_give_up";
    public string _TitleText = "goals";
    public string _TryAgainText = "tryAgain";
    public ScenarioLogic _ScenarioLogic;
    /// <summary>
    /// Sprite names for objective icons: the goal name goes straight to the widget's
    /// _Sprite.spriteName, while score and star names go through SetSprite.
    /// </summary>
    public string _GoalSpriteName = "PrizeSignedBallSmall";
    public string _ScoreSpriteName = "Renbevik";
    public string _StartsSpriteName = "3-yellowBallIcon-MEDIUM";
    /// <summary>
    /// When true, only the round QuestManager currently tracks is drawn, into row 0, even for a
    /// multi-round quest.
    /// </summary>
    public bool _ShowJustRoundData;
    /// <summary>
    /// Row 0 shows a single round or the current round; in a multi-round quest round i goes to row
    /// i+1, so this list needs one more entry than there are rounds.
    /// </summary>
    public System.Collections.Generic.List<RoundObjectives> _RoundUIData;
    public CGWidget mLevelFailedWidget;
    public CGWidget mDontGiveUpWidget;
    public CGWidget mGoalsWidget;
    public CGWidget mCloseBtn;
    public CGWidget mTryAgainBtn;
    public CGWidget _TryAgainLivesWidget;
    public CGWidget mScore;
    public CGWidget mLevelNumber;
    public CGWidget mObjective_3_Completed;
    /// <summary>
    /// Only LevelFail triggers the interstitial in OnAnimDone.
    /// </summary>
    public FailPanelType _Type;
    public GameObject _UnlimitedLivesWidget;

    // Private Fields
    protected UIGrid mGrid;
    /// <summary>
    /// Cleared in each OnShown and set once the interstitial is requested, so a repeat of the In
    /// animation within one showing does not request it again.
    /// </summary>
    bool mIsInterstitialsTriggered;

    // Events
    public static event Action OnTryAgainPressed;

    // Methods

    protected virtual void Start()
    {
        // Both buttons feed the same OnClick, which tells them apart by comparing the clicked
        // GameObject.
        if (mCloseBtn != null)
        {
            UIEventListener.Get(mCloseBtn.gameObject).onClick += OnClick;
        }

        if (mTryAgainBtn != null)
        {
            UIEventListener.Get(mTryAgainBtn.gameObject).onClick += OnClick;
        }

        // Found once here and enabled again at the end of every OnShown.
        mGrid = gameObject.GetComponentInChildren<UIGrid>();
    }

    protected override void OnShown()
    {
        base.OnShown();
        mIsInterstitialsTriggered = false;

        if (mTryAgainBtn != null)
        {
            mTryAgainBtn._Label.text = Localization.Get(_TryAgainText);
        }
        if (mLevelFailedWidget != null)
        {
            mLevelFailedWidget._Label.text = Localization.Get(_LevelFailedText);
        }
        if (mDontGiveUpWidget != null)
        {
            mDontGiveUpWidget._Label.text = Localization.Get(_DontGiveUpText);
        }
        if (mGoalsWidget != null)
        {
            mGoalsWidget._Label.text = Localization.Get(_TitleText);
        }

        if (mLevelNumber != null)
        {
            // currentMatch is zero-based, so match index 4 shows as "05"; the "00" format pads to
            // at least two digits.
            mLevelNumber._Label.text = (StageManager.currentMatch + 1).ToString("00");
        }

        // Reports the current QuestManager score for the current match id, with 0 and null fixed
        // for the last two arguments.
        GSMatch.MatchResults(GSMatch.MatchID, QuestManager.Instance.GetScore(), 0, null);

        // If no energy manager exists, both lives widgets keep whatever active state they had.
        EnergyManager energyManager = EnergyManager.GetInstance();
        if (_TryAgainLivesWidget != null)
        {
            if (energyManager != null)
            {
                // One of the two is visible: the cost widget when energy is limited, the unlimited
                // widget when unlimited energy is on.
                _TryAgainLivesWidget.gameObject.SetActive(!energyManager.pIsUnlimitedEnergyOn);
                _UnlimitedLivesWidget.SetActive(energyManager.pIsUnlimitedEnergyOn);
            }

            // The label shows the level's energyCost, such as "5"; if no campaign level is found
            // the text is not changed.
            CampaignLevel currentCampaignLevel = StageManager.Instance.GetLivesForAllRounds(StageManager.currentMatch);
            if (currentCampaignLevel != null)
                _TryAgainLivesWidget.SetText(currentCampaignLevel.energyCost.ToString(), true);
        }

        if (mScore != null)
        {
            // Pads to four digits, so a score of 42 shows as "0042".
            mScore._Label.text = QuestManager.Instance.GetScore().ToString("0000");
        }

        CGQuestData data = QuestManager.Instance.GetXMLQuestData();
        // Every row is deactivated first so rows from an earlier showing don't linger;
        // SetObjectives turns a row back on through its _ParentContainer.
        if (data != null && data._RoundData != null && _RoundUIData != null && _RoundUIData.Count > 0)
        {
            _RoundUIData.ForEach((RoundObjectives p) => p.Deactivate());
            if (_ShowJustRoundData)
            {
                // Takes the live round data from QuestManager instead of the XML round list.
                SetObjectives(QuestManager.Instance.GetRoundData(), _RoundUIData[0]);
            }
            else if (data._RoundData.Count == 1)
            {
                SetObjectives(data._RoundData[0], _RoundUIData[0]);
            }
            else
            {
                // Example: a quest with 3 rounds fills rows 1, 2 and 3, and row 0 stays
                // deactivated.
                for (int i = 0; i < data._RoundData.Count; ++i)
                {
                    SetObjectives(data._RoundData[i], _RoundUIData[i + 1]);
                }
            }
        }

        // If the saved streak for achievement 47 differs from its max count, the achievement is
        // cleared and the streak reset to 0 and saved under "Achievement_47"; a streak equal to
        // the max is left alone.
        if (CGAchievementManager.GetMaxCountFor(47) != CGAchievementManager.pInstance._PerfectShieldsStreak)
        {
            CGAchievementManager.ClearAchievement(47);
            CGAchievementManager.pInstance._PerfectShieldsStreak = 0;
            PlayerPrefs.SetString("Achievement_" + 47, CGAchievementManager.pInstance._PerfectShieldsStreak.ToString());
        }

        if (mGrid != null)
        {
            // Turns the grid component back on after all rows were set.
            mGrid.enabled = true;
        }
    }

    /// <summary>
    /// Fills at most three slots in the order goals, score, stars, collectibles, each kind present
    /// taking the next free slot and unused slots hidden. Example: goals 0, score 500, stars 0 and
    /// two collect entries give slot 1 score, slot 2 collect[0], slot 3 collect[1]. With goals and
    /// score both set, slot 3 takes stars if any, else only the first collect entry.
    /// </summary>
    public void SetObjectives(RoundData inRoundData, RoundObjectives inRountUiObjective)
    {

        System.Collections.Generic.List<QuestCollectData> collectData = inRoundData._CollectData;
        int goals = inRoundData._Goals;
        int score = inRoundData._Score;
        int starCC = inRoundData._CollectStarsCount;
        // Undoes the Deactivate that OnShown called on every row.
        if (inRountUiObjective._ParentContainer != null)
        {
            inRountUiObjective._ParentContainer.gameObject.SetActive(true);
        }

        if (inRountUiObjective._Container != null)
        {
            inRountUiObjective._Container.Play("Pop");
        }

        if (inRountUiObjective._RoundComplete != null)
        {
            // Only one of the complete and failed markers is active, both decided by
            // IsRoundCompleted.
            inRountUiObjective._RoundComplete.gameObject.SetActive(inRoundData.IsRoundCompleted());
        }

        if (inRountUiObjective._RoundFailed != null)
        {
            inRountUiObjective._RoundFailed.gameObject.SetActive(!inRoundData.IsRoundCompleted());
        }

        // Stays empty for any quest type other than SHOOT or TIMER.
        string remainingValue = string.Empty;
        if (inRoundData._Type == Quest_Type.SHOOT)
        {
            remainingValue = inRoundData._NumberOfShots.ToString();
        }
        else if (inRoundData._Type == Quest_Type.TIMER)
        {
            // Only Minutes and Seconds are printed, so 95 seconds shows "01:35" and 3725 seconds,
            // having an hour part, shows "02:05".
            TimeSpan timeSpan = TimeSpan.FromSeconds(inRoundData._Timer);
            remainingValue = string.Format("{0:00}:{1:00}", timeSpan.Minutes, timeSpan.Seconds);
        }

        inRountUiObjective.SetTypeWidget(inRoundData._Type, remainingValue);

        if (goals > 0)
        {
            SetGoalObjective(inRoundData, inRountUiObjective._Objective1, inRountUiObjective._Objective1_Completed, inRountUiObjective._Objective1_Filler, goals);
            if (score > 0)
            {
                SetScoreObjective(inRoundData, inRountUiObjective._Objective2, inRountUiObjective._Objective2_Completed, inRountUiObjective._Objective2_Filler, score);
                if (starCC > 0)
                {
                    SetStarsObjective(inRoundData, inRountUiObjective._Objective3, inRountUiObjective._Objective3_Completed, inRountUiObjective._Objective3_Filler, starCC);
                }
                else if (collectData != null && collectData.Count > 0)
                {
                    SetCollectObjective(inRountUiObjective._Objective3, inRountUiObjective._Objective3_Completed, inRountUiObjective._Objective3_Filler, collectData[0]);
                }
                else
                {
                    SetEnabled(inRountUiObjective._Objective3, inRountUiObjective._Objective3_Completed, inRountUiObjective._Objective3_Filler, false);
                }
            }
            else if (starCC > 0)
            {
                SetStarsObjective(inRoundData, inRountUiObjective._Objective2, inRountUiObjective._Objective2_Completed, inRountUiObjective._Objective2_Filler, starCC);
                if (collectData != null && collectData.Count > 0)
                {
                    SetCollectObjective(inRountUiObjective._Objective3, inRountUiObjective._Objective3_Completed, inRountUiObjective._Objective3_Filler, collectData[0]);
                }
                else
                {
                    SetEnabled(inRountUiObjective._Objective3, inRountUiObjective._Objective3_Completed, inRountUiObjective._Objective3_Filler, false);
                }
            }
            else if (collectData != null && collectData.Count > 0)
            {
                SetCollectObjective(inRountUiObjective._Objective2, inRountUiObjective._Objective2_Completed, inRountUiObjective._Objective2_Filler, collectData[0]);

                if (collectData.Count > 1)
                {
                    SetCollectObjective(inRountUiObjective._Objective3, inRountUiObjective._Objective3_Completed, inRountUiObjective._Objective3_Filler, collectData[1]);
                }
                else
                {
                    SetEnabled(inRountUiObjective._Objective3, inRountUiObjective._Objective3_Completed, inRountUiObjective._Objective3_Filler, false);
                }
            }
            else
            {
                SetEnabled(inRountUiObjective._Objective2, inRountUiObjective._Objective2_Completed, inRountUiObjective._Objective2_Filler, false);
                SetEnabled(inRountUiObjective._Objective3, inRountUiObjective._Objective3_Completed, inRountUiObjective._Objective3_Filler, false);
            }
        }
        else if (score > 0)
        {
            SetScoreObjective(inRoundData, inRountUiObjective._Objective1, inRountUiObjective._Objective1_Completed, inRountUiObjective._Objective1_Filler, score);
            if (starCC > 0)
            {
                SetStarsObjective(inRoundData, inRountUiObjective._Objective2, inRountUiObjective._Objective2_Completed, inRountUiObjective._Objective2_Filler, starCC);

                if (collectData != null && collectData.Count > 0)
                {
                    SetCollectObjective(inRountUiObjective._Objective3, inRountUiObjective._Objective3_Completed, inRountUiObjective._Objective3_Filler, collectData[0]);
                }
                else
                {
                    SetEnabled(inRountUiObjective._Objective3, inRountUiObjective._Objective3_Completed, inRountUiObjective._Objective3_Filler, false);
                }
            }
            else if (collectData != null)
            {
                if (collectData.Count > 0)
                {
                    SetCollectObjective(inRountUiObjective._Objective2, inRountUiObjective._Objective2_Completed, inRountUiObjective._Objective2_Filler, collectData[0]);
                }
                else
                {
                    SetEnabled(inRountUiObjective._Objective2, inRountUiObjective._Objective2_Completed, inRountUiObjective._Objective2_Filler, false);
                }

                if (collectData.Count > 1)
                {
                    SetCollectObjective(inRountUiObjective._Objective3, inRountUiObjective._Objective3_Completed, inRountUiObjective._Objective3_Filler, collectData[1]);
                }
                else
                {
                    SetEnabled(inRountUiObjective._Objective3, inRountUiObjective._Objective3_Completed, inRountUiObjective._Objective3_Filler, false);
                }
            }
            else
            {
                SetEnabled(inRountUiObjective._Objective2, inRountUiObjective._Objective2_Completed, inRountUiObjective._Objective2_Filler, false);
                SetEnabled(inRountUiObjective._Objective3, inRountUiObjective._Objective3_Completed, inRountUiObjective._Objective3_Filler, false);
            }
        }
        else if (starCC > 0)
        {
            SetStarsObjective(inRoundData, inRountUiObjective._Objective1, inRountUiObjective._Objective1_Completed, inRountUiObjective._Objective1_Filler, starCC);
            if (collectData != null)
            {
                if (collectData.Count > 0)
                {
                    SetCollectObjective(inRountUiObjective._Objective2, inRountUiObjective._Objective2_Completed, inRountUiObjective._Objective2_Filler, collectData[0]);
                }
                else
                {
                    SetEnabled(inRountUiObjective._Objective2, inRountUiObjective._Objective2_Completed, inRountUiObjective._Objective2_Filler, false);
                }

                if (collectData.Count > 1)
                {
                    SetCollectObjective(inRountUiObjective._Objective3, inRountUiObjective._Objective3_Completed, inRountUiObjective._Objective3_Filler, collectData[1]);
                }
                else
                {
                    SetEnabled(inRountUiObjective._Objective3, inRountUiObjective._Objective3_Completed, inRountUiObjective._Objective3_Filler, false);
                }
            }
            else
            {
                SetEnabled(inRountUiObjective._Objective2, inRountUiObjective._Objective2_Completed, inRountUiObjective._Objective2_Filler, false);
                SetEnabled(inRountUiObjective._Objective3, inRountUiObjective._Objective3_Completed, inRountUiObjective._Objective3_Filler, false);
            }
        }
        else if (collectData != null)
        {
            // A collect-only round can fill all three slots from its first three entries; if
            // collectData is null here, none of the row's slots is updated.
            if (collectData.Count > 0)
            {
                SetCollectObjective(inRountUiObjective._Objective1, inRountUiObjective._Objective1_Completed, inRountUiObjective._Objective1_Filler, collectData[0]);
            }
            else
            {
                SetEnabled(inRountUiObjective._Objective1, inRountUiObjective._Objective1_Completed, inRountUiObjective._Objective1_Filler, false);
            }

            if (collectData.Count > 1)
            {
                SetCollectObjective(inRountUiObjective._Objective2, inRountUiObjective._Objective2_Completed, inRountUiObjective._Objective2_Filler, collectData[1]);
            }
            else
            {
                SetEnabled(inRountUiObjective._Objective2, inRountUiObjective._Objective2_Completed, inRountUiObjective._Objective2_Filler, false);
            }

            if (collectData.Count > 2)
            {
                SetCollectObjective(inRountUiObjective._Objective3, inRountUiObjective._Objective3_Completed, inRountUiObjective._Objective3_Filler, collectData[2]);
            }
            else
            {
                SetEnabled(inRountUiObjective._Objective3, inRountUiObjective._Objective3_Completed, inRountUiObjective._Objective3_Filler, false);
            }
        }

        if (inRountUiObjective._Grid != null)
        {
            // Lays the row's grid out again after slots were shown or hidden above.
            inRountUiObjective._Grid.Reposition();
        }
    }

    /// <summary>
    /// Shows or hides the widget, completed marker and filler of one slot together. Every
    /// Set*Objective helper calls it with true first and then sets the completed marker itself, so
    /// that marker ends up matching progress.
    /// </summary>
    protected void SetEnabled(CGWidget inWidget, CGWidget inCompletedWidget, UISprite inFillerWidget, bool inVisibility)
    {
        if (inWidget != null)
        {
            inWidget.gameObject.SetActive(inVisibility);
        }

        if (inCompletedWidget != null)
        {
            inCompletedWidget.gameObject.SetActive(inVisibility);
        }

        if (inFillerWidget != null)
        {
            inFillerWidget.gameObject.SetActive(inVisibility);
        }

        // The Pop animation plays only when showing, and only if the main widget exists.
        if (inVisibility && inWidget != null)
        {
            inWidget.PlayAnim("Pop");
        }
    }

    /// <summary>
    /// Icon comes from QuestManager's path for the collectible type. At or above the target the
    /// label shows the target alone and the filler is full and green; below it shows
    /// "collected/target" with a red filler at the ratio, so 3 of 8 gives "3/8" and fill 0.375.
    /// </summary>
    protected void SetCollectObjective(CGWidget inWidget, CGWidget inCompletedWidget, UISprite inFillerWidget, QuestCollectData inData)
    {
        SetEnabled(inWidget, inCompletedWidget, inFillerWidget, true);
        if (inWidget != null)
        {
            inWidget.SetSprite(QuestManager.Instance.GetIconPath(inData.collectibleType), true);
        }

        if (inData.GetCollectCount() >= inData.collectCount)
        {
            if (inWidget != null)
            {
                inWidget._Label.text = inData.collectCount.ToString();
            }
            if (inCompletedWidget != null)
            {
                inCompletedWidget.gameObject.SetActive(true);
            }

            if (inFillerWidget != null)
            {
                inFillerWidget.fillAmount = 1f; // set it to complete ..
                inFillerWidget.color = Color.green;
            }
        }
        else
        {
            if (inCompletedWidget != null)
            {
                inCompletedWidget.gameObject.SetActive(false);
            }
            if (inWidget != null)
            {
                inWidget.SetText(inData.GetCollectCount() + "/" + inData.collectCount, true);
            }
            if (inFillerWidget != null)
            {
                inFillerWidget.fillAmount = (float)inData.GetCollectCount() / (float)inData.collectCount;
                inFillerWidget.color = Color.red;
            }
        }
    }

    /// <summary>
    /// Same pattern as the collect objective, with collected stars read from the round's
    /// pCollecedtStarsCount; for example 2 of 5 stars shows "2/5" with a red fill of 0.4.
    /// </summary>
    protected void SetStarsObjective(RoundData inRoundData, CGWidget inWidget, CGWidget inCompletedWidget, UISprite inFillerWidget, int inStarsToCollect)
    {
        SetEnabled(inWidget, inCompletedWidget, inFillerWidget, true);
        if (inWidget != null)
        {
            inWidget.SetSprite(_StartsSpriteName, true);
        }

        int collectCount = inRoundData.pCollecedtStarsCount;
        if (collectCount >= inStarsToCollect)
        {
            if (inCompletedWidget != null)
            {
                inCompletedWidget.gameObject.SetActive(true);
            }
            if (inWidget != null)
            {
                inWidget._Label.text = inStarsToCollect.ToString();
            }

            if (inFillerWidget != null)
            {
                inFillerWidget.fillAmount = 1f; // set it to complete ..
                inFillerWidget.color = Color.green;
            }
        }
        else
        {
            if (inCompletedWidget != null)
            {
                inCompletedWidget.gameObject.SetActive(false);
            }
            if (inWidget != null)
            {
                inWidget.SetText(collectCount + "/" + inStarsToCollect, true);
            }

            if (inFillerWidget != null)
            {
                inFillerWidget.fillAmount = (float)collectCount / (float)inStarsToCollect;
                inFillerWidget.color = Color.red;
            }
        }
    }

    /// <summary>
    /// The label shows only the target score whether reached or not, so progress is visible only in
    /// the filler. Example: round score 300 against 1200 shows "1200" with a red fill of 0.25.
    /// </summary>
    protected void SetScoreObjective(RoundData inRoundData, CGWidget inWidget, CGWidget inCompletedWidget, UISprite inFillerWidget, int inScores)
    {
        SetEnabled(inWidget, inCompletedWidget, inFillerWidget, true);
        if (inWidget != null)
        {
            inWidget.SetSprite(_ScoreSpriteName, true);
        }

        int roundScores = inRoundData.GetRoundScore();
        if (roundScores >= inScores)
        {
            if (inCompletedWidget != null)
            {
                inCompletedWidget.gameObject.SetActive(true);
            }

            if (inWidget != null)
            {
                inWidget.SetText(inScores.ToString(), true);
            }

            if (inFillerWidget != null)
            {
                inFillerWidget.fillAmount = 1f; // set it to complete ..
                inFillerWidget.color = Color.green;
            }
        }
        else
        {
            if (inCompletedWidget != null)
            {
                inCompletedWidget.gameObject.SetActive(false);
            }
            if (inWidget != null)
            {
                inWidget.SetText(inScores.ToString(), true);
            }
            if (inFillerWidget != null)
            {
                inFillerWidget.fillAmount = (float)roundScores / (float)inScores;
                inFillerWidget.color = Color.red;
            }
        }
    }

    /// <summary>
    /// Below the target it also forces the widget visible with SetVisibility and shows
    /// "scored/target", so 1 of 3 gives "1/3" and a fill near 0.333; at or above it shows the
    /// target with a full green filler.
    /// </summary>
    protected void SetGoalObjective(RoundData inRoundData, CGWidget inWidget, CGWidget inCompletedWidget, UISprite inFillerWidget, int inGoals)
    {
        SetEnabled(inWidget, inCompletedWidget, inFillerWidget, true);

        int roundGoals = inRoundData.GetRoundGoals();
        if (inWidget != null)
        {
            inWidget._Sprite.spriteName = _GoalSpriteName;
        }

        if (roundGoals < inGoals)
        {
            if (inCompletedWidget != null)
            {
                inCompletedWidget.gameObject.SetActive(false);
            }
            if (inWidget != null)
            {
                inWidget.SetVisibility(true);
                inWidget.SetText(roundGoals.ToString() + "/" + inGoals.ToString(), true);
            }

            if (inFillerWidget != null)
            {
                inFillerWidget.fillAmount = (float)roundGoals / (float)inGoals;
                inFillerWidget.color = Color.red;
            }
        }
        else
        {
            if (inWidget != null)
            {
                inWidget.SetText(inGoals.ToString(), true);
            }
            if (inCompletedWidget != null)
            {
                inCompletedWidget.gameObject.SetActive(true);
            }

            if (inFillerWidget != null)
            {
                inFillerWidget.fillAmount = 1;
                inFillerWidget.color = Color.green;
            }
        }
    }

    protected virtual void OnClick(GameObject go)
    {
        // Close removes the player platform and destroys the stage only when both scenario logic
        // and its match logic exist, then switches the state machine to "Career Map" and finishes
        // the tutorial.
        if (mCloseBtn != null && go == mCloseBtn.gameObject)
        {
            if (_ScenarioLogic != null && _ScenarioLogic._MatchLogic != null)
            {
                _ScenarioLogic.RemovePlayerPlatform(true);
                _ScenarioLogic._MatchLogic.DestroyStage(null);
            }

            BullyFSM.pInstance.ChangeState("Career Map");
            Singleton<TutorialManager>.Instance.FinishTutorial();
        }
        else if (go == mTryAgainBtn.gameObject)
        {
            // A retry needs a campaign level for the current match and enough energy for its
            // energyCost; otherwise the purchase tab is set to Energy and the lives refill panel
            // opens instead.
            CampaignLevel currentCampaignLevel = StageManager.Instance.GetLivesForAllRounds(StageManager.currentMatch);
            if (currentCampaignLevel != null && PlayerIOManager.Energy.HasEnergy(currentCampaignLevel.energyCost))
            {
                MatchData data = StageManager.GetMatch();
                if (data != null && data._QuestData != null && data._QuestData._RoundData != null)
                {
                    // Utilities.ShuffleList is applied to each round's _Scenarios before the panel
                    // hides.
                    foreach (var round in data._QuestData._RoundData)
                    {
                        Utilities.ShuffleList(round._Scenarios);
                    }
                }
                // Subscribing before Hide lets the retry event fire only once hiding finishes; the
                // handler unsubscribes itself, so a later hide does not raise it again.
                this.OnDidHide += HiddenOnTryAgainClick;
                Hide(true);
            }
            else
            {
                UiPurchase._SubTab = CurrencyType.Energy;
                ShowOutOfEnergyPopUp();
            }
        }

        // Runs after every click, including one on neither button.
        UiLoadingCursor.Show(false);
    }

    private void HiddenOnTryAgainClick(GuiPanel panel)
    {
        this.OnDidHide -= HiddenOnTryAgainClick;
        if (OnTryAgainPressed != null)
            OnTryAgainPressed();
    }

    private void ShowOutOfEnergyPopUp()
    {
        LivesRefillPanel.ShowEnergyPanel();
    }

    /// <summary>
    /// Keeps scenarios whose first collectible entry has a type in inTypes, in input order;
    /// scenarios with null or empty collectible data are skipped.
    /// </summary>
    private System.Collections.Generic.List<ScenarioData> GetScenarios(System.Collections.Generic.List<CollectibleType> inTypes, System.Collections.Generic.List<ScenarioData> inData)
    {
        System.Collections.Generic.List<ScenarioData> temp = new System.Collections.Generic.List<ScenarioData>();
        for (int cnt = 0; cnt < inData.Count; ++cnt)
        {
            if (inData[cnt]._CollectibleData != null && inData[cnt]._CollectibleData.Count > 0)
            {
                if (inTypes.Contains(inData[cnt]._CollectibleData[0]._Type))
                {
                    temp.Add(inData[cnt]);
                }
            }
        }
        return temp;
    }

    /// <summary>
    /// For a timer quest it writes the new value to the timer label and reports it to QuestManager.
    /// For a kick quest it adds the kicks, advances pCurrentScenarioCount and writes the picked
    /// scenarios into pScenariosData just after the current scenario.
    /// </summary>
    protected virtual void SetKicks(bool isKickTypeQuest, int inValue)
    {
        if (!isKickTypeQuest)
        {
            _ScenarioLogic._LifeCountPanel._TimerText.text = inValue.ToString();
            QuestManager.Instance.OnTimerCollected(inValue, true);
        }
        else
        {
            _ScenarioLogic._LifeCountPanel.OnExtraKicks(inValue);
        }

        MatchData data = StageManager.GetMatch();
        System.Collections.Generic.List<ScenarioData> initialScinarioDatesList = null;
        if (data._QuestData != null && data._QuestData._RoundData != null && data._QuestData._RoundData.Count > 0)
        {
            // Scenario list of the round at pCurrentRound; stays null when the quest has no
            // rounds.
            initialScinarioDatesList = data._QuestData._RoundData[StageManager.pCurrentRound]._Scenarios;
        }

        System.Collections.Generic.List<ScenarioData> scenarios = new System.Collections.Generic.List<ScenarioData>();
        if (isKickTypeQuest)
        {
            // GetScenarios reads pCurrentScenarioCount before the next line raises it, so picking
            // starts at the old count.
            scenarios = GetScenarios(initialScinarioDatesList, inValue);
            StageManager.pCurrentScenarioCount += inValue;

            // Move current scenario count to the specified +1 (to move to next avaialble one)
            int newScenarioIndex = data._QuestData._RoundData[StageManager.pCurrentRound]._NumberOfShots - 1 - inValue;
            // Example: 10 shots and 2 extra kicks give currentScenario 7, so slots 8 and 9 receive
            // the two picked scenarios.
            StageManager.matchStateData.currentScenario = newScenarioIndex;
        }

        if (scenarios != null && isKickTypeQuest)
        {
            for (int i = 0; i < scenarios.Count; ++i)
            {
                // At most inValue scenarios are written, in the order GetScenarios returned them.
                if (i < inValue)
                {
                    data._QuestData._RoundData[StageManager.pCurrentRound].pScenariosData[StageManager.matchStateData.currentScenario + 1 + i] = scenarios[i];
                }
                else
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Gathers up to inCount scenarios from three sources in turn, each read from the front: the
    /// round's list from pCurrentScenarioCount on, then the failed pool, then the successful pool.
    /// Example: count 3, one list entry left, one failed and five successful give the list entry,
    /// the failed one, then one successful one.
    /// </summary>
    private System.Collections.Generic.List<ScenarioData> GetScenarios(System.Collections.Generic.List<ScenarioData> inList, int inCount)
    {
        System.Collections.Generic.List<ScenarioData> temp = new System.Collections.Generic.List<ScenarioData>();

        // scenarios can be used from starting point of current scenario count in round data list..
        for (int count = 0; count < inCount; ++count)
        {
            // Stops at the end of inList and leaves the rest to the pools below.
            int tempScenarioIndex = StageManager.pCurrentScenarioCount + count;
            if (tempScenarioIndex < inList.Count)
            {
                temp.Add(inList[tempScenarioIndex]);
            }
            else
            {
                break;
            }
        }

        // Check whether we have reserved failed scenarios..pick them as well from starting point
        if (temp.Count < inCount)
        {
            // if still not able to satisfy the kicks. Check if failed scenarios are there for smooth gameplay..
            var failedScenario = QuestManager.Instance.GetRoundData().pFailedScenarios;
            if (failedScenario != null && failedScenario.Count > 0)
            {
                for (int count = 0; count < inCount; ++count)
                {
                    // Each pass takes the current front item, so the pool shrinks by one per
                    // scenario taken.
                    if (failedScenario.Count > 0 && temp.Count < inCount)
                    {
                        temp.Add(failedScenario[0]);
                        // The scenarios taken are removed from the round's failed pool.
                        failedScenario.RemoveAt(0);
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        if (temp.Count < inCount)
        {
            // if still not able to satisfy the kicks. Check if successfull scenarios are there for smooth gameplay..
            var successScenarios = QuestManager.Instance.GetRoundData().pSuccessfulScenarios;
            if (successScenarios != null && successScenarios.Count > 0)
            {
                for (int count = 0; count < inCount; ++count)
                {
                    // Stops once inCount is reached or the pool is empty.
                    if (successScenarios.Count > 0 && temp.Count < inCount)
                    {
                        temp.Add(successScenarios[0]);
                        // The used scenarios are taken out of the round's successful pool.
                        successScenarios.RemoveAt(0);
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }

        // Can hold fewer than inCount items if all three sources run out.
        return temp;
    }

    protected override void OnAnimDone(UiAnim anim3D, string animName)
    {
        base.OnAnimDone(anim3D, animName);
        // Needs the "In" animation, a LevelFail panel and no request yet in this showing.
        if (mIsInterstitialsTriggered == false && !String.IsNullOrEmpty(animName) && animName == "In" && _Type == FailPanelType.LevelFail)
        {
            // Requests interstitials from the ad manager with the LevelCompleted placement and a
            // count argument of 1.
            RenbevikAdManager.ShowInterstitials(AdsPlacementType.LevelCompleted, 1);
            mIsInterstitialsTriggered = true;
        }
    }

    /// <summary>
    /// Chosen per panel in the inspector; only LevelFail changes behaviour in this class.
    /// </summary>
    public enum FailPanelType
    {
        LevelFail = 0,
        OutOfKicks,
        RoundFail
    }
}

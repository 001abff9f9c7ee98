/*
 * Drives an in-match objectives panel with up to three objective slots, a score label that counts
 * up, a score progress bar in three stages with one reward ball per stage, and power-shot and
 * streak widgets. SetObjectives decides which of the goal, score, stars and collectible targets
 * fill slots 0, 1 and 2, and records the kind flags, types and initial values for each slot.
 * UpdateObjectives later reads those same fields to recompute each slot's remaining count from
 * QuestManager and StageManager. Game events such as goals, collected items, scenario completion,
 * mulligans and climax shots feed into UpdateUI or UpdateObjectives, and UpdateUI also restarts
 * the score count-up that Update animates each frame. Until SetObjectives runs, every initial
 * value is zero, so UpdateObjectives disables all three slots.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UiTargetObjective : GuiPanel
{
    public ScenarioLogic _ScenarioLogic;
    public Objectives _TableObjectives;

    public Anim3D[] _ObjIncrementalStar;
    public CGWidget _StreakBonusWidget;
    public CGWidget _RoundWiget;
    public UIGrid _GridObjective;
    /// <summary>
    /// Grid cell width, applied in Start only on 3:4 screens.
    /// </summary>
    public int _CellWidth;

    /// <summary>
    /// Seconds between a climax event and the power-shot widget appearing, and between a climax
    /// shot and the widget being deactivated.
    /// </summary>
    public float _PowerShotWidgetDelay = 0.5f;
    /// <summary>
    /// Pause in seconds between spawning successive star copies in OnStarsShown.
    /// </summary>
    public float _IncrementalStarsDelay = 0.3f;

    public string _ShowAnimName;
    public string _HideAnimName;

    /// <summary>
    /// Streak widget sprites, chosen by SetStreakBonusSprite for streak bonus values 3 to 6;
    /// _ComboSpritename covers any value above 6.
    /// </summary>
    public string _2xSpriteName = string.Empty;
    public string _3xSpriteName = string.Empty;
    public string _4xSpriteName = string.Empty;
    public string _5xSpriteName = string.Empty;
    public string _ComboSpritename = string.Empty;
    public string _ComboAnimName = string.Empty;
    public UILabel _Score;
    public UILabel _IncrementalScore;
    public UILabel _TitlePanel;
    public string _TitleText = "target";
    public string _GoalSpriteName = "PrizeSignedBallSmall";
    public string _ScoreSpriteName = "Pele";
    public string _StartsSpriteName = "3-yellowBallIcon-MEDIUM";
    /// <summary>
    /// Score the count-up starts from. UpdateUI sets it to the previous target, and Update lerps
    /// from it toward mCurrentScore.
    /// </summary>
    int mIncrementalScore = -1;
    /// <summary>
    /// One flag per reward ball, set once that ball's score threshold is reached so its popIn plays
    /// only once; ResetShields clears them.
    /// </summary>
    List<bool> mCompleted = new List<bool>(3) { false, false, false };
    /// <summary>
    /// True while no score count-up is running. UpdateUI restarts the timer only when this is true,
    /// and Update sets it back to true once the timer runs out.
    /// </summary>
    bool mShowIncrementUI = true;

    public int _IncrementalValue = 10;
    public UISprite _ObjectiveFiller1;
    public UISprite _ObjectiveFiller2;
    public UISprite _ObjectiveFiller3;

    /// <summary>
    /// Remaining amount for each slot, slot 0 first. For a score objective it holds the target
    /// score instead. UpdateObjectives overwrites goal, stars and collectible values from the
    /// managers on every refresh.
    /// </summary>
    int mObjective_1;
    int mObjective_2;
    int mObjective_3;

    /// <summary>
    /// Value passed to OnStarCollected when P is pressed in Update.
    /// </summary>
    public int _Stars = 3; 
    /// <summary>
    /// Length of the score count-up in seconds.
    /// </summary>
    public float _ScoreTimer = 1;
    /// <summary>
    /// Number of star copies OnStarsShown still has to spawn; it drops by one per copy.
    /// </summary>
    int mStarsCollected;

    public UIProgressBar _Bar;
    public CGWidget _PowerShot;

    /// <summary>
    /// Set once a slot's completion pop has played, so the pop plays only once after each
    /// SetObjectives call.
    /// </summary>
    bool mObjective_1_Completed;
    bool mObjective_2_Completed;
    bool mObjective_3_Completed;

    /// <summary>
    /// Which objective kinds the current level has, assigned in SetObjectives. Slots are filled in
    /// the fixed order goal, score, stars, collectible, so OnAnimDone, OnStarCollected,
    /// OnStarsShown, UpdateObjectives and HandleOnTutorialStarted all work out slot positions from
    /// these flags.
    /// </summary>
    bool mIsGoalObjective;
    bool mIsScoreObjective;
    bool mIsStarsObjective;
    bool mIsCollectibleObjective;

    /// <summary>
    /// Collectible type shown in each slot, or NONE. OnCollect matches incoming items against
    /// these.
    /// </summary>
    CollectibleType mObjective_1_Type;
    CollectibleType mObjective_2_Type;
    CollectibleType mObjective_3_Type;

    /// <summary>
    /// Reward ball widgets for the three score thresholds. The plain ones are shown in Start, and
    /// the Completed ones pop in from UpdateUI when their threshold is reached.
    /// </summary>
    public CGWidget _FirstBallWidget;
    public CGWidget _FirstBallCompletedWidget;
 
    public CGWidget _SecondBall;
    public CGWidget _SecondBallCompleted;
    
    public CGWidget _ThirdBall;
    public CGWidget _ThirdBallCompleted;
    
    /// <summary>
    /// Amount each slot started with. Zero marks a slot as unused, and UpdateObjectives then
    /// disables that slot instead of updating it.
    /// </summary>
    int mObjective_1_initialVal;
    int mObjective_2_initialVal;
    int mObjective_3_initialVal;

    /// <summary>
    /// Score thresholds for the three reward balls, read at indexes 0 to 2 and treated as
    /// ascending. While this is null, UpdateUI leaves the bar and the balls untouched.
    /// </summary>
    int[] mBallScoreRange;
    int mCurrentScore;
    /// <summary>
    /// Time.time at which the current score count-up started.
    /// </summary>
    float mDuration;

    // Use this for initialization
    void Start()
	{
        // These three subscriptions are made once here, unlike the OnEnable ones, which are
        // repeated on every enable.
        Singleton<TutorialManager>.Instance.OnTutorialStarted += HandleOnTutorialStarted;
        UiObjectivePanel.OnObjectiveUIClosed += HandleOnObjectiveUIClosed;
        _ScenarioLogic.OnScenarioComplete += HandleOnScenarioComplete;

        if (MobileUtilities.IsScreen3_4())
        {
            _GridObjective.cellWidth = _CellWidth;
        }

        // DelayedReposition is requested only while the panel is active in the hierarchy;
        // SetEnabled and SetObjectives use the same guard.
        if (gameObject.activeSelf && gameObject.activeInHierarchy)
        {
            _GridObjective.DelayedReposition();
        }

        // Shows the starting objective state with completion animations enabled, then shows the
        // three ball widgets. The grid plays its hide animation until HandleOnObjectiveUIClosed
        // plays the show animation.
        UpdateUI(true);
        if (_FirstBallWidget != null)
        {
            _FirstBallWidget.SetVisibility(true);
        }
        
        if (_SecondBall != null)
        {
            _SecondBall.SetVisibility(true);
        }
        
        if (_ThirdBall != null)
        {
            _ThirdBall.SetVisibility(true);
        }
        
        HideObjectives();
    }

    void HandleOnScenarioComplete(ScenarioLogic sl, bool inClimaxShot, bool inGoal)
    {
        // A climax shot ends the power-shot bonus. The widget plays its Out animation, and
        // DisablePowerShot deactivates it after _PowerShotWidgetDelay seconds so the animation can
        // run first.
        if (inClimaxShot && _PowerShot != null)
        {
            _PowerShot.SendMessage("Play", "Out", SendMessageOptions.DontRequireReceiver);
            StartCoroutine(DisablePowerShot());
        }

        // Refreshes the score and objectives without the completion pops.
        UpdateUI();
    }

    IEnumerator DisablePowerShot()
    {
        yield return new WaitForSeconds(_PowerShotWidgetDelay);
        // _PowerShot is checked again after the wait, since Unity reports a destroyed object as
        // null.
        if (_PowerShot != null)
        {
            _PowerShot.gameObject.SetActive(false);
        }
    }

    public void HandleOnClimaxActivated(bool inStatus)
    {
        // Only a true status starts anything. A false status leaves the widget as it is;
        // deactivation comes from HandleOnScenarioComplete.
        if (inStatus)
        {
            StartCoroutine(EnablePowerShotWidget(inStatus));
        }
    }

    IEnumerator EnablePowerShotWidget(bool inStatus)
    {
        // After the delay, activates the widget and broadcasts Play with BonusIn to it and its
        // children. DontRequireReceiver means children without a Play method raise no error.
        yield return new WaitForSeconds(_PowerShotWidgetDelay);
        if (_PowerShot != null)
        {
            _PowerShot.gameObject.SetActive(inStatus);
            _PowerShot.BroadcastMessage("Play", "BonusIn", SendMessageOptions.DontRequireReceiver);
        }
    }

    void HideObjectives()
    {
        // Plays _HideAnimName on the objective grid; HandleOnObjectiveUIClosed brings the grid
        // back with _ShowAnimName.
        PlayAnimation(_GridObjective.gameObject, _HideAnimName);
    }

    void HandleOnObjectiveUIClosed()
    {
        PlayAnimation(_GridObjective.gameObject, _ShowAnimName);
    }

    protected override void OnShown()
    {
        base.OnShown();

        // Listens for match-state changes only while the panel is shown, so a mulligan refreshes
        // it; OnHidden removes the same handler.
        if(StageManager.Instance != null)
        {
            StageManager.matchStateData.OnChange += OnMulliganDone;
        }
    }

    protected override void OnHidden()
    {
        base.OnHidden();

        if(StageManager.Instance != null)
        {
            StageManager.matchStateData.OnChange -= OnMulliganDone;
        }
    }

    /// <summary>
    /// Each enable adds the event handlers; OnDisable removes them.
    /// </summary>
    void OnEnable()
    {
        // The streak widget starts hidden each time the panel is enabled.
        if (_StreakBonusWidget != null)
        {
            _StreakBonusWidget.gameObject.SetActive(false);
        }
      
        if(_TitlePanel != null)
        {
            // The title is the localized _TitleText followed by " :".
            _TitlePanel.text = Localization.Get(_TitleText) + " :";
        }
        
        // These four subscriptions pair with the removals in OnDisable, so a disable and enable
        // cycle does not add duplicate handlers.
        QuestManager.Instance.OnItemCollect += OnCollect;
        Goal.OnGoal += OnGoal;
        Goal.OnMiss += HandleMiss;
        MatchLogic.OnDeinit += HandleOnMatchEnded;
        _GridObjective.DelayedReposition();

        // Refreshes the slots without pops, so objectives already complete on enable show as done
        // silently and keep their completed flags clear.
        UpdateObjectives();
    }

    void HandleOnMatchEnded()
    {
        // Runs the same cleanup as OnDisable when the match deinitializes, so the panel stops
        // reacting to goals and collects even while it stays active.
        OnDisable();
    }

    void OnDisable()
    {
        // Hides the grid and removes the OnEnable handlers. QuestManager is checked first because
        // its instance may already be gone by now.
        HideObjectives();
       
        if (QuestManager.Instance != null)
        {
            QuestManager.Instance.OnItemCollect -= OnCollect;
        }
        Goal.OnGoal -= OnGoal;
        Goal.OnMiss -= HandleMiss;
        MatchLogic.OnDeinit -= HandleOnMatchEnded;
    }

    public void SetEnabled(GameObject inObj, bool inStatus)
    {
        // Callers that toggle a grid child go through here so the grid lays out its remaining
        // active children again; the layout pass is skipped while the panel is inactive.
        if (inObj != null)
        {
            inObj.SetActive(inStatus);
        }

        if (gameObject.activeSelf && gameObject.activeInHierarchy)
        {
            _GridObjective.DelayedReposition();
        }
    }

    public void SetObjectives(int inGoals, int inScores, int inStarsCollected, List<QuestCollectData> inData)
    {
        // Rebuilds per-level state: kind flags and completed flags are cleared and the panel is
        // activated before slots are assigned.
        mIsGoalObjective = false;
        mIsScoreObjective = false;
        mIsStarsObjective = false;

        gameObject.SetActive(true);
        mObjective_1_Completed = false;
        mObjective_2_Completed = false;
        mObjective_3_Completed = false;

        // numToggle starts at -1 and gains one for each positive input and each collectible entry
        // with a positive count, so it ends as the number of objectives minus one. It is passed as
        // the first argument of the Set methods.
        int numToggle = -1;

        if (inGoals > 0)
        {
            numToggle++;
        }

        if (inScores > 0)
        {
            numToggle++;
        }

        if (inStarsCollected > 0)
        {
            numToggle++;
        }

        if (inData != null)
        {
            foreach (QuestCollectData data in inData)
            {
                if (data.collectCount > 0)
                {
                    numToggle++;
                }
            }
        }

        if (_PowerShot != null)
        {
            _PowerShot.gameObject.SetActive(false);
        }
        
        if(_RoundWiget != null)
        {
            // The round widget appears only on round-based levels and shows the round one-based,
            // so pCurrentRound 0 reads "1".
            _RoundWiget.gameObject.SetActive(QuestManager.Instance.IsRoundBasedLevel());
            _RoundWiget.SetText((StageManager.pCurrentRound + 1).ToString());
        }

        // Clearing initial values and types first means any slot not filled below is disabled by
        // UpdateObjectives and ignored by OnCollect.
        mObjective_1_initialVal = 0;
        mObjective_2_initialVal = 0;
        mObjective_3_initialVal = 0;

        mObjective_1_Type = CollectibleType.NONE;
        mObjective_2_Type = CollectibleType.NONE;
        mObjective_3_Type = CollectibleType.NONE;

        // Slots fill in the order goal, score, stars, then collectibles, each taking the first
        // free slot. For example, goals 0, score 500, stars 0 and two collectible entries put the
        // score in slot 0, inData[0] in slot 1 and inData[1] in slot 2. Only three slots exist, so
        // later entries are dropped; with goal, score and stars all set, inData is not shown at
        // all.
        if (inGoals > 0)
        {
            // With a goal objective present, slot 0 shows goals, and the other kinds shift to
            // slots 1 and 2.
            mObjective_1 = inGoals;
            mObjective_1_initialVal = inGoals;

            mIsGoalObjective = true;

            SetGoalObjetive(numToggle, 0);

            if (inScores > 0)
            {
                mIsScoreObjective = true;

                mObjective_2 = inScores;
                mObjective_2_initialVal = inScores;

                // Score in slot 1 leaves only slot 2, which takes stars if there are any,
                // otherwise the first collectible.
                SetScoresObjective(1);

                if (inStarsCollected > 0)
                {
                    mIsStarsObjective = true;

                    mObjective_3 = inStarsCollected;
                    mObjective_3_initialVal = inStarsCollected;

                    SetStarsCollectedObjective(numToggle, 2);
                }
                else if (inData != null && inData.Count > 0)
                {
                    mIsCollectibleObjective = true;

                    mObjective_3 = inData[0].collectCount;
                    mObjective_3_Type = inData[0].collectibleType;
                    mObjective_3_initialVal = inData[0].collectCount;

                    SetCollectablesObjective(numToggle, 2, inData[0].collectibleType);
                }
            }
            else
            {
                // Without a score objective, stars take slot 1 and a first collectible takes slot
                // 2. Without stars, up to two collectibles fill slots 1 and 2.
                if (inStarsCollected > 0)
                {
                    mIsStarsObjective = true;

                    mObjective_2 = inStarsCollected;
                    mObjective_2_initialVal = inStarsCollected;

                    SetStarsCollectedObjective(numToggle, 1);

                    if (inData != null && inData.Count > 0)
                    {
                        mIsCollectibleObjective = true;

                        mObjective_3 = inData[0].collectCount;
                        mObjective_3_Type = inData[0].collectibleType;
                        mObjective_3_initialVal = inData[0].collectCount;

                        SetCollectablesObjective(numToggle, 2, inData[0].collectibleType);
                    }
                }
                else if (inData != null && inData.Count > 0)
                {
                    mIsCollectibleObjective = true;

                    mObjective_2_Type = inData[0].collectibleType;
                    mObjective_2 = inData[0].collectCount;
                    mObjective_2_initialVal = inData[0].collectCount;

                    SetCollectablesObjective(numToggle, 1, inData[0].collectibleType);

                    if (inData.Count > 1)
                    {
                        mIsCollectibleObjective = true;

                        mObjective_3_Type = inData[1].collectibleType;
                        mObjective_3 = inData[1].collectCount;
                        mObjective_3_initialVal = inData[1].collectCount;

                        SetCollectablesObjective(numToggle, 2, inData[1].collectibleType);
                    }
                }
            }
        }
        else
        {
            // No goal objective: a score objective, if present, takes slot 0, and the same cascade
            // fills slots 1 and 2.
            if (inScores > 0)
            {
                mIsScoreObjective = true;

                mObjective_1 = inScores;
                mObjective_1_initialVal = inScores;

                SetScoresObjective(0);

                if (inStarsCollected > 0)
                {
                    mIsStarsObjective = true;

                    mObjective_2 = inStarsCollected;
                    mObjective_2_initialVal = inStarsCollected;

                    SetStarsCollectedObjective(numToggle, 1);

                    if (inData != null && inData.Count > 0)
                    {
                        mIsCollectibleObjective = true;

                        mObjective_3_Type = inData[0].collectibleType;
                        mObjective_3 = inData[0].collectCount;
                        mObjective_3_initialVal = inData[0].collectCount;

                        SetCollectablesObjective(numToggle, 2, inData[0].collectibleType);
                    }
                }
                else if (inData != null && inData.Count > 0)
                {
                    mIsCollectibleObjective = true;

                    mObjective_2_Type = inData[0].collectibleType;
                    mObjective_2 = inData[0].collectCount;
                    mObjective_2_initialVal = inData[0].collectCount;

                    SetCollectablesObjective(numToggle, 1, inData[0].collectibleType);

                    if (inData.Count > 1)
                    {
                        mObjective_3_Type = inData[1].collectibleType;
                        mObjective_3 = inData[1].collectCount;
                        mObjective_3_initialVal = inData[1].collectCount;

                        SetCollectablesObjective(numToggle, 2, inData[1].collectibleType);
                    }
                }
            }
            else
            {
                // Neither goals nor score: stars take slot 0. Otherwise up to three collectibles
                // fill all three slots.
                if (inStarsCollected > 0)
                {
                    mIsStarsObjective = true;

                    mObjective_1 = inStarsCollected;
                    mObjective_1_initialVal = inStarsCollected;

                    SetStarsCollectedObjective(numToggle, 0);

                    if (inData != null && inData.Count > 0)
                    {
                        mIsCollectibleObjective = true;

                        mObjective_2_Type = inData[0].collectibleType;
                        mObjective_2 = inData[0].collectCount;
                        mObjective_2_initialVal = inData[0].collectCount;

                        SetCollectablesObjective(numToggle, 1, inData[0].collectibleType);

                        if (inData.Count > 1)
                        {
                            mObjective_3_Type = inData[1].collectibleType;
                            mObjective_3 = inData[1].collectCount;
                            mObjective_3_initialVal = inData[1].collectCount;

                            SetCollectablesObjective(numToggle, 2, inData[1].collectibleType);
                        }
                    }
                }
                else if (inData != null && inData.Count > 0)
                {
                    // This branch sets no kind flag, so UpdateObjectives reaches its final
                    // collectible branch for every slot.
                    mObjective_1_Type = inData[0].collectibleType;
                    mObjective_1 = inData[0].collectCount;
                    mObjective_1_initialVal = inData[0].collectCount;

                    SetCollectablesObjective(numToggle, 0, inData[0].collectibleType);

                    if (inData.Count > 1)
                    {
                        mObjective_2_Type = inData[1].collectibleType;
                        mObjective_2 = inData[1].collectCount;
                        mObjective_2_initialVal = inData[1].collectCount;

                        SetCollectablesObjective(numToggle, 1, inData[1].collectibleType);
                    }

                    if (inData.Count > 2)
                    {
                        mObjective_3_Type = inData[2].collectibleType;
                        mObjective_3 = inData[2].collectCount;
                        mObjective_3_initialVal = inData[2].collectCount;

                        SetCollectablesObjective(numToggle, 2, inData[2].collectibleType);
                    }
                }
            }
        }

        // Lays out the grid again now that slots are active, then refreshes everything with
        // completion animations enabled.
        if (gameObject.activeSelf && gameObject.activeInHierarchy)
        {
            _GridObjective.DelayedReposition();
        }

        UpdateUI(true);
    }

    public override void Update()
    {
        base.Update();

        // For _ScoreTimer seconds after mDuration, the label lerps from mIncrementalScore to
        // mCurrentScore and is formatted to at least four digits. For example, going from 100 to
        // 300 with _ScoreTimer 1, half a second in gives 200 and shows "0200".
        if (Time.time < _ScoreTimer + mDuration)
        {
            float diff = Time.time - mDuration;
            float normalizedVal = diff / _ScoreTimer;

            _Score.text = Mathf.Lerp(mIncrementalScore, mCurrentScore, normalizedVal).ToString("0000");
        }
        else if (!mShowIncrementUI)
        {
            // Once the timer has run out, the label snaps to the final score a single time, and
            // the count-up is marked idle so the next UpdateUI starts a new one.
            mShowIncrementUI = true;
            mIncrementalScore = mCurrentScore;
            _Score.text = mIncrementalScore.ToString("0000");
        }

        // Pressing P runs OnStarCollected with _Stars.
        if (Input.GetKeyDown(KeyCode.P))
        {
            OnStarCollected(_Stars);
        }
    }

    void PlayCollectAnimation(int inObjIdx)
    {
        // Plays Collect on the sprite of slot 0, 1 or 2. Any other index, such as the -1 used when
        // there is no stars objective, plays nothing.
        switch (inObjIdx)
        {
            case 0:
                PlayAnimation(_TableObjectives._Objectives[0]._Sprite.gameObject, "Collect");
                break;

            case 1:
                PlayAnimation(_TableObjectives._Objectives[1]._Sprite.gameObject.gameObject, "Collect");
                break;

            case 2:
                PlayAnimation(_TableObjectives._Objectives[2]._Sprite.gameObject.gameObject, "Collect");
                break;
        }
    }

    protected override void OnAnimDone(UiAnim anim3D, string inAnimName)
    {
        base.OnAnimDone(anim3D, inAnimName);

        // When a Stars animation finishes, plays Collect on the stars slot. Its index is the
        // number of goal and score objectives ahead of it, so 0, 1 or 2; without a stars objective
        // it stays -1.
        if (inAnimName.Equals("Stars"))
        {
            int idx = -1;

            if (mIsStarsObjective)
            {
                if (mIsGoalObjective && mIsScoreObjective)
                {
                    idx = 2;
                }
                else if (mIsGoalObjective || mIsScoreObjective)
                {
                    idx = 1;
                }
                else
                {
                    idx = 0;
                }
            }

            PlayCollectAnimation(idx);
        }
    }

    void SetStreakBonusSprite()
    {
        if (_StreakBonusWidget != null && _ScenarioLogic != null)
        {
            // Maps the streak bonus to a sprite: 3 gives _2xSpriteName, each step up to 6 moves
            // one sprite along to _5xSpriteName, and anything above 6 gives the combo sprite.
            // Below 3 the current sprite is kept, but _ComboAnimName still plays.
            int bonus = _ScenarioLogic.GetStreakBonus();

            if (bonus == 3)
            {
                _StreakBonusWidget.SetSprite(_2xSpriteName);
            }
            else if (bonus == 4)
            {
                _StreakBonusWidget.SetSprite(_3xSpriteName);
            }
            else if (bonus == 5)
            {
                _StreakBonusWidget.SetSprite(_4xSpriteName);
            }
            else if (bonus == 6)
            {
                _StreakBonusWidget.SetSprite(_5xSpriteName);
            }
            else if (bonus > 6)
            {
                _StreakBonusWidget.SetSprite(_ComboSpritename);
            }

            _StreakBonusWidget.PlayAnim(_ComboAnimName);
        }
    }

    void UpdateObjectives(bool inPlayAnims = false)
    {
        // Recomputes each slot from live manager data, or disables it when its initial value is
        // zero. A count above zero gives a red partial filler and a visible count label; zero or
        // less gives a full green filler and the completed marker.
        bool showObj = false;

        if (mObjective_1_initialVal != 0)
        {
            // Slot 0's kind is found by testing the flags in slot-fill order, goal first.
            if (mIsGoalObjective)
            {
                // Goals left are QuestManager's target minus the goals in the match state,
                // replacing the value OnGoal decremented. For example, 5 to make with 2 scored
                // shows 3 and a filler of 0.4.
                mObjective_1 = QuestManager.Instance.GetGoalsToMake() - StageManager.matchStateData.goals;

                _TableObjectives._Objectives[0]._Label.text = mObjective_1.ToString();

                showObj = mObjective_1 > 0;

                if (!showObj)
                {
                    _ObjectiveFiller1.fillAmount = 1.0f;
                    _ObjectiveFiller1.color = Color.green;
                }
                else
                {
                    _ObjectiveFiller1.fillAmount = StageManager.matchStateData.goals / (float)QuestManager.Instance.GetGoalsToMake();
                    _ObjectiveFiller1.color = Color.red;
                }
            }
            else if (mIsScoreObjective)
            {
                // For a score objective mObjective_1 holds the target, so the label shows the
                // points still missing.
                int value = mObjective_1 - QuestManager.Instance.GetScore();

                _TableObjectives._Objectives[0]._Label.text = value.ToString();

                showObj = value > 0;

                if (!showObj)
                {
                    _ObjectiveFiller1.fillAmount = 1.0f;
                    _ObjectiveFiller1.color = Color.green;
                }
                else
                {
                    _ObjectiveFiller1.fillAmount = QuestManager.Instance.GetScore() / (float)mObjective_1;
                    _ObjectiveFiller1.color = Color.red;
                }
            }
            else if (mIsStarsObjective)
            {
                // The star target is read again from QuestManager each time, replacing the value
                // SetObjectives stored.
                mObjective_1 = QuestManager.Instance.GetStarsToCollectCount();

                int value = mObjective_1 - QuestManager.Instance.GetStarsCollectedCount();

                _TableObjectives._Objectives[0]._Label.text = value.ToString();

                showObj = value > 0;

                if (!showObj)
                {
                    _ObjectiveFiller1.fillAmount = 1.0f;
                    _ObjectiveFiller1.color = Color.green;
                }
                else
                {
                    _ObjectiveFiller1.fillAmount = QuestManager.Instance.GetStarsCollectedCount() / (float)mObjective_1;
                    _ObjectiveFiller1.color = Color.red;
                }
            }
            else
            {
                // Collectible slots take the count left from GetCollectibleInfo and the filler
                // fraction from GetTotalCollectibleInfo.
                mObjective_1 = GetCollectibleInfo(mObjective_1_Type);

                showObj = mObjective_1 > 0;

                _TableObjectives._Objectives[0]._Label.text = mObjective_1.ToString();

                if (!showObj)
                {
                    _ObjectiveFiller1.fillAmount = 1.0f;
                    _ObjectiveFiller1.color = Color.green;
                }
                else
                {
                    _ObjectiveFiller1.fillAmount = GetTotalCollectibleInfo(mObjective_1_Type);
                    _ObjectiveFiller1.color = Color.red;
                }
            }

            UpdateContainers(0, showObj);

            // With inPlayAnims, a newly finished slot pops once and is marked completed. Without
            // it, the flag stays clear, so a later animated refresh can still play the pop.
            if (!showObj)
            {
                if (!mObjective_1_Completed && inPlayAnims)
                {
                    mObjective_1_Completed = !showObj;
                    PlayAnimation(_TableObjectives._Objectives[0]._Sprite.gameObject, "pop");
                }
            }
        }
        else
        {
            DisableObjectiveContainer(0);
        }

        // Slot 1's kind depends on what took slot 0. After a goal it is score, stars or a
        // collectible; after score it is stars or a collectible; after stars only a collectible;
        // with none of those flags it is a collectible.
        if (mObjective_2_initialVal != 0)
        {
            if (mIsGoalObjective)
            {
                if (mIsScoreObjective)
                {
                    int value = mObjective_2 - QuestManager.Instance.GetScore();
                    _TableObjectives._Objectives[1]._Label.text = value.ToString();

                    showObj = value > 0;

                    if (!showObj)
                    {
                        _ObjectiveFiller2.fillAmount = 1.0f;
                        _ObjectiveFiller2.color = Color.green;
                    }
                    else
                    {
                        _ObjectiveFiller2.fillAmount = QuestManager.Instance.GetScore() / (float)mObjective_2;
                        _ObjectiveFiller2.color = Color.red;
                    }
                }
                else if (mIsStarsObjective)
                {
                    mObjective_2 = QuestManager.Instance.GetStarsToCollectCount();

                    int value = mObjective_2 - QuestManager.Instance.GetStarsCollectedCount();

                    _TableObjectives._Objectives[1]._Label.text = value.ToString();

                    showObj = value > 0;

                    if (!showObj)
                    {
                        _ObjectiveFiller2.fillAmount = 1.0f;
                        _ObjectiveFiller2.color = Color.green;
                    }
                    else
                    {
                        _ObjectiveFiller2.fillAmount = QuestManager.Instance.GetStarsCollectedCount() / (float)mObjective_2;
                        _ObjectiveFiller2.color = Color.red;
                    }
                }
                else if (mIsCollectibleObjective)
                {
                    mObjective_2 = GetCollectibleInfo(mObjective_2_Type);
                    _TableObjectives._Objectives[1]._Label.text = mObjective_2.ToString();

                    showObj = mObjective_2 > 0;

                    if (!showObj)
                    {
                        _ObjectiveFiller2.fillAmount = 1.0f;
                        _ObjectiveFiller2.color = Color.green;
                    }
                    else
                    {
                        _ObjectiveFiller2.fillAmount = GetTotalCollectibleInfo(mObjective_2_Type);
                        _ObjectiveFiller2.color = Color.red;
                    }
                }
            }
            else if (mIsScoreObjective)
            {
                if (mIsStarsObjective)
                {
                    mObjective_2 = QuestManager.Instance.GetStarsToCollectCount();

                    int value = mObjective_2 - QuestManager.Instance.GetStarsCollectedCount();

                    _TableObjectives._Objectives[1]._Label.text = value.ToString();
                    showObj = value > 0;

                    if (!showObj)
                    {
                        _ObjectiveFiller2.fillAmount = 1.0f;
                        _ObjectiveFiller2.color = Color.green;
                    }
                    else
                    {
                        _ObjectiveFiller2.fillAmount = QuestManager.Instance.GetStarsCollectedCount() / (float)mObjective_2;
                        _ObjectiveFiller2.color = Color.red;
                    }
                }
                else if (mIsCollectibleObjective)
                {
                    mObjective_2 = GetCollectibleInfo(mObjective_2_Type);
                    _TableObjectives._Objectives[1]._Label.text = mObjective_2.ToString();

                    showObj = mObjective_2 > 0;

                    if (!showObj)
                    {
                        _ObjectiveFiller2.fillAmount = 1.0f;
                        _ObjectiveFiller2.color = Color.green;
                    }
                    else
                    {
                        _ObjectiveFiller2.fillAmount = GetTotalCollectibleInfo(mObjective_2_Type);
                        _ObjectiveFiller2.color = Color.red;
                    }
                }
            }
            else if (mIsStarsObjective)
            {
                if (mIsCollectibleObjective)
                {
                    mObjective_2 = GetCollectibleInfo(mObjective_2_Type);
                    _TableObjectives._Objectives[1]._Label.text = mObjective_2.ToString();

                    showObj = mObjective_2 > 0;

                    if (!showObj)
                    {
                        _ObjectiveFiller2.fillAmount = 1.0f;
                        _ObjectiveFiller2.color = Color.green;
                    }
                    else
                    {
                        _ObjectiveFiller2.fillAmount = GetTotalCollectibleInfo(mObjective_2_Type);
                        _ObjectiveFiller2.color = Color.red;
                    }
                }
            }
            else
            {
                mObjective_2 = GetCollectibleInfo(mObjective_2_Type);
                _TableObjectives._Objectives[1]._Label.text = mObjective_2.ToString();

                showObj = mObjective_2 > 0;

                if (!showObj)
                {
                    _ObjectiveFiller2.fillAmount = 1.0f;
                    _ObjectiveFiller2.color = Color.green;
                }
                else
                {
                    _ObjectiveFiller2.fillAmount = GetTotalCollectibleInfo(mObjective_2_Type);
                    _ObjectiveFiller2.color = Color.red;
                }
            }

            if (!showObj)
            {
                if (!mObjective_2_Completed && inPlayAnims)
                {
                    mObjective_2_Completed = !showObj;
                    PlayAnimation(_TableObjectives._Objectives[1]._Sprite.gameObject, "pop");
                }
            }

            UpdateContainers(1, showObj);
        }
        else
        {
            DisableObjectiveContainer(1);
        }

        if (mObjective_3_initialVal != 0)
        {
            // Slot 2 holds stars only when goal, score and stars are all present, as SetObjectives
            // arranges; otherwise it is a collectible.
            if (mIsGoalObjective && mIsScoreObjective && mIsStarsObjective)
            {
                mObjective_3 = QuestManager.Instance.GetStarsToCollectCount();
                int value = mObjective_3 - QuestManager.Instance.GetStarsCollectedCount();

                _TableObjectives._Objectives[2]._Label.text = value.ToString();

                showObj = value > 0;

                if (!showObj)
                {
                    _ObjectiveFiller3.fillAmount = 1.0f;
                    _ObjectiveFiller3.color = Color.green;
                }
                else
                {
                    _ObjectiveFiller3.fillAmount = QuestManager.Instance.GetStarsCollectedCount() / (float)mObjective_3;
                    _ObjectiveFiller3.color = Color.red;
                }
            }
            else
            {
                mObjective_3 = GetCollectibleInfo(mObjective_3_Type);
                _TableObjectives._Objectives[2]._Label.text = mObjective_3.ToString();

                showObj = mObjective_3 > 0;

                if (!showObj)
                {
                    _ObjectiveFiller3.fillAmount = 1.0f;
                    _ObjectiveFiller3.color = Color.green;
                }
                else
                {
                    _ObjectiveFiller3.fillAmount = GetTotalCollectibleInfo(mObjective_3_Type);
                    _ObjectiveFiller3.color = Color.red;
                }
            }

            if (!showObj)
            {
                if (!mObjective_3_Completed && inPlayAnims)
                {
                    mObjective_3_Completed = !showObj;
                    PlayAnimation(_TableObjectives._Objectives[2]._Sprite.gameObject, "pop");
                }
            }

            UpdateContainers(2, showObj);
        }
        else
        {
            DisableObjectiveContainer(2);
        }
    }

    void UpdateUI(bool inPlayAnims = false)
    {
        // Moves the previous target into mIncrementalScore and takes the new total as the target.
        // The start time resets only when no count-up is running, so a score change mid-count
        // keeps the original start time.
        int currScore = QuestManager.Instance.GetTotalScenarioScore();

        mIncrementalScore = mCurrentScore;

        mCurrentScore = currScore;

        if (mShowIncrementUI)
        {
            mDuration = Time.time;
            mShowIncrementUI = false;
        }

        UpdateObjectives(inPlayAnims);

        // Maps the score onto a bar split into thirds of 0.33. Each band divides the score by that
        // band's upper threshold. For example, thresholds 1000, 2500 and 5000 with a score of 1800
        // fall in the second band: 1800 / 2500 = 0.72, so the bar is 0.33 + 0.72 × 0.33 ≈ 0.568.
        float normalizedValue = 0;

        if (mBallScoreRange != null)
        {
            if (mCurrentScore <= mBallScoreRange[0])
            {
                normalizedValue = mCurrentScore / (float)mBallScoreRange[0];
                _Bar.value = normalizedValue * 0.33f;
            }
            else if (mCurrentScore <= mBallScoreRange[1])
            {
                normalizedValue = mCurrentScore / (float)mBallScoreRange[1];
                _Bar.value = 0.33f + normalizedValue * 0.33f;
            }
            else
            {
                normalizedValue = mCurrentScore / (float)mBallScoreRange[2];
                _Bar.value = 0.66f + normalizedValue * 0.33f;
            }

            // Each threshold reached pops its completed ball once. mCompleted stops later updates
            // from replaying the pop until ResetShields clears it.
            if ((mCurrentScore >= mBallScoreRange[0]) && !mCompleted[0])
            {
                _FirstBallCompletedWidget.PlayAnim("popIn");
                mCompleted[0] = true;
            }

            if ((mCurrentScore >= mBallScoreRange[1]) && !mCompleted[1])
            {
                _SecondBallCompleted.PlayAnim("popIn");
                mCompleted[1] = true;
            }

            if ((mCurrentScore >= mBallScoreRange[2]) && !mCompleted[2])
            {
                _ThirdBallCompleted.PlayAnim("popIn");
                mCompleted[2] = true;
            }
        }
    }

    void UpdateContainers(int inObjectiveIndex, bool inStatus)
    {
        // Shows the count label while the slot is unfinished and the completed marker once it is
        // done; the slot object itself is always activated.
        _TableObjectives._Objectives[inObjectiveIndex]._Label.gameObject.SetActive(inStatus);
        _TableObjectives._ObjectiveComplete[inObjectiveIndex].gameObject.SetActive(!inStatus);
        _TableObjectives._Objectives[inObjectiveIndex].gameObject.SetActive(true);
    }

    void SetScoresObjective(int inObjeciveIndex)
    {
        // Gives the slot the score icon and activates it. The count and label are left to
        // SetObjectives and UpdateObjectives.
        _TableObjectives._Objectives[inObjeciveIndex].SetSprite(_ScoreSpriteName);
        _TableObjectives._Objectives[inObjeciveIndex].gameObject.SetActive(true);
    }

    void SetGoalObjetive(int inIndex, int inObjectiveIndex)
    {
        _TableObjectives._Objectives[inObjectiveIndex].SetSprite(_GoalSpriteName);
        _TableObjectives._Objectives[inObjectiveIndex].gameObject.SetActive(true);
    }

    void SetStarsCollectedObjective(int inIndex, int inObjeciveIndex)
    {
        _TableObjectives._Objectives[inObjeciveIndex].SetSprite(_StartsSpriteName);
        _TableObjectives._Objectives[inObjeciveIndex].gameObject.SetActive(true);
    }

    void SetCollectablesObjective(int inIndex, int inObjeciveIndex, CollectibleType inType)
    {
        // Collectible slots take their icon path from QuestManager by collectible type.
        _TableObjectives._Objectives[inObjeciveIndex].SetSprite(QuestManager.Instance.GetIconPath(inType));
        _TableObjectives._Objectives[inObjeciveIndex].gameObject.SetActive(true);
    }

    void DisableObjectiveContainer(int inIndex)
    {
        // Checks the index against the slot count, then deactivates the slot through SetEnabled so
        // the grid lays itself out again.
        if (_TableObjectives._Objectives.Count > inIndex)
        {
            SetEnabled(_TableObjectives._Objectives[inIndex].gameObject, false);
        }
    }

    int GetCollectibleInfo(CollectibleType inType)
    {
        // Returns the items of this type still to collect: the target collectCount minus
        // GetCollectCount, so 5 and 2 give 3. NONE, a missing list or no matching entry return 0,
        // which UpdateObjectives shows as complete.
        if (inType != CollectibleType.NONE)
        {
            List<QuestCollectData> collectedList = QuestManager.Instance.GetItemsCollectedCount();

            if (collectedList != null)
            {
                QuestCollectData obj = collectedList.Find(p => p.collectibleType == inType);

                if (obj != null)
                {
                    return obj.collectCount - obj.GetCollectCount();
                }
            }
        }

        return 0;
    }

    float GetTotalCollectibleInfo(CollectibleType inType)
    {
        // Returns the fraction collected for the filler, so 2 of 5 gives 0.4. The same missing
        // cases return 0.
        if (inType != CollectibleType.NONE)
        {
            List<QuestCollectData> collectedList = QuestManager.Instance.GetItemsCollectedCount();

            if (collectedList != null)
            {
                QuestCollectData obj = collectedList.Find(p => p.collectibleType == inType);

                if (obj != null)
                {
                    return obj.GetCollectCount() / (float)obj.collectCount;
                }
            }
        }

        return 0;
    }

    void PlayAnimation(GameObject inObj, string inAnimName = "pop")
    {
        // Does nothing when the object is null or has no Anim3D. The default animation is pop.
        if (inObj != null)
        {
            Anim3D anim = inObj.GetComponent<Anim3D>();

            if (anim != null)
            {
                anim.Play(inAnimName);
            }
        }
    }

    /// <summary>
    /// A miss changes nothing on this panel.
    /// </summary>
    void HandleMiss()
    {

    }

    void OnGoal(Rigidbody inRigidbody)
    {
        // Decrements the goal count and plays Collect on slot 0, which holds the goal objective
        // whenever there is one. UpdateUI then recomputes the count from the managers and plays
        // any completion pop.
        if (mObjective_1 > 0 && mIsGoalObjective)
        {
            mObjective_1--;
            PlayCollectAnimation(0);
        }

        UpdateUI(true);
    }

    public void OnMulliganDone(MatchChangeType inType)
    {
        // Only mulligan changes matter here. The refresh waits 0.2 seconds and is invoked by
        // method name, so renaming UpdateAfterMulligan would silently stop it.
        if(inType == MatchChangeType.Mulligan)
        {
            Invoke("UpdateAfterMulligan", 0.2f);
        }
    }

    void UpdateAfterMulligan()
    {
        // Refreshes after a mulligan without completion pops.
        UpdateUI();
    }

    public void OnStarCollected(int inValue)
    {
        if (QuestManager.Instance != null)
        {
            // Reacts only while stars remain to collect and inValue is positive. The stars slot
            // index is worked out as in OnAnimDone.
            if ((QuestManager.Instance.GetStarsToCollectCount() > QuestManager.Instance.GetStarsCollectedCount()) && inValue > 0)
            {
                int idx = -1;

                if (mIsStarsObjective)
                {
                    if (mIsGoalObjective && mIsScoreObjective)
                    {
                        idx = 2;
                    }
                    else if (mIsGoalObjective || mIsScoreObjective)
                    {
                        idx = 1;
                    }
                    else
                    {
                        idx = 0;
                    }
                }

                PlayCollectAnimation(idx);
            }
        }
    }

    IEnumerator OnStarsShown()
    {
        // Spawns one star copy per pending mStarsCollected, waiting _IncrementalStarsDelay between
        // copies. The template is the _ObjIncrementalStar entry at the stars slot index, so the
        // array needs an entry there. Nothing spawns without a stars objective.
        int idx = -1;

        if (mIsStarsObjective)
        {
            if (mIsGoalObjective && mIsScoreObjective)
            {
                idx = 2;
            }
            else if (mIsGoalObjective || mIsScoreObjective)
            {
                idx = 1;
            }
            else
            {
                idx = 0;
            }
        }

        if (idx >= 0)
        {
            while (mStarsCollected > 0)
            {
                if (_ObjIncrementalStar != null)
                {
                    Anim3D anim = Instantiate(_ObjIncrementalStar[idx]);

                    // Each copy is activated, plays Stars, and is placed under the template's
                    // parent.
                    if (anim != null)
                    {
                        anim.gameObject.SetActive(true);
                        anim.Play("Stars");
                        anim.transform.parent = _ObjIncrementalStar[idx].transform.parent;
                    }
                }

                yield return new WaitForSeconds(_IncrementalStarsDelay);

                mStarsCollected--;
            }
        }
    }

    void OnCollect(CollectibleType inTypeCollected)
    {
        // Every slot whose type matches and still has items left loses one and plays Collect, so a
        // type shared by several slots decrements all of them. UpdateObjectives then runs without
        // pops, but only if some slot changed.
        bool updateObj = false;

        if (mObjective_1_Type == inTypeCollected)
        {
            if (mObjective_1 > 0)
            {
                updateObj = true;

                mObjective_1--;
                PlayCollectAnimation(0);
            }
        }

        if (mObjective_2_Type == inTypeCollected)
        {
            if (mObjective_2 > 0)
            {
                updateObj = true;

                mObjective_2--;
                PlayCollectAnimation(1);
            }
        }

        if (mObjective_3_Type == inTypeCollected)
        {
            if (mObjective_3 > 0)
            {
                updateObj = true;

                mObjective_3--;
                PlayCollectAnimation(2);
            }
        }

        if (updateObj)
        {
            UpdateObjectives();
        }
    }

    public void ResetShields()
    {
        // Resets the reward balls only at the start of the first round with no score yet: it
        // clears the flags and plays popOut on all three balls.
        if (StageManager.pCurrentRound == 0 && mCurrentScore == 0)
        {
            for (int i = 0; i < mCompleted.Count; i++)
            {
                mCompleted[i] = false;
            }

            _FirstBallCompletedWidget.PlayAnim("popOut");
            _SecondBallCompleted.PlayAnim("popOut");
            _ThirdBallCompleted.PlayAnim("popOut");
        }
    }

    void HandleOnTutorialStarted(Tutorial inTutorial)
    {
        // Points the tutorial at a slot's BoxCollider. For TutorialObjective2 the index is the
        // first collectible slot, after goal, score and stars: goal plus collectible gives 1, and
        // goal, score and collectible gives 2. Without a collectible objective the index is 0.
        if (inTutorial.name == "TutorialObjective2")
        {
            int indx = 0;

            if (mIsCollectibleObjective)
            {
                if (mIsGoalObjective)
                {
                    indx = 1;
                    if (mIsScoreObjective || mIsStarsObjective)
                    {
                        indx = 2;
                    }
                }
                else if (mIsScoreObjective)
                {
                    indx = 1;
                    if (mIsStarsObjective)
                    {
                        indx = 2;
                    }
                }
                else if (mIsStarsObjective)
                {
                    indx = 1;
                }
            }

            inTutorial.target = _TableObjectives._Objectives[indx].GetComponent<BoxCollider>();
        }
        else if (inTutorial.name == "TutorialScore")
        {
            // For TutorialScore the score slot is 1 when a goal objective comes before it,
            // otherwise 0. The target is null if that slot has no BoxCollider.
            int indx = 0;

            if (mIsScoreObjective)
            {
                if (mIsGoalObjective)
                {
                    indx = 1;
                }
            }

            inTutorial.target = _TableObjectives._Objectives[indx].GetComponent<BoxCollider>();
        }
    }
}

/*
 * Runs an in-match HUD that shows either a kick counter or a countdown timer, plus a slide-out row
 * of life icons that tracks misses. Static and singleton events drive it. Kick and scenario events
 * change _KicksLeft, which Update copies into the score labels every frame. Timer updates recolour
 * and retext the timer widgets and refill the bar, and match-state changes compare the miss count
 * with previousMisses to play or reverse one icon. OnEnable picks the mode, subscribes to the
 * current match state and resets lives and kicks, while mClimaxActivated freezes the kick count
 * and the mode during a climax.
 */
using SelneRa;
using System;
using System.Collections.Generic;
using UnityEngine;

public class LifeCountPanel : MonoBehaviour
{
    //Animations.
    public Anim3D _LifeAnim;
    public Anim3D _TimerAnim;
    public UILabel _LifeLabel;
    public TimerBarColorInfo[] _TimerColorInfo;

    /// <summary>
    /// Miss count seen at the last match-state change. HandleShotTaken compares against it to pick
    /// the icon to animate, and OnEnable zeroes it together with the icons.
    /// </summary>
    public int previousMisses = 0;

    /// <summary>
    /// Set by ShowPanel and cleared by HidePanel; OnDisable reverses the slide only while it is
    /// set.
    /// </summary>
    [HideInInspector]
    public bool _isOpen = false;

    public bool _isPanelOpen = false;

    /// <summary>
    /// Tweens played forward to slide the lives panel in and reversed to slide it out.
    /// </summary>
    public UITweener[] slidePanelAnimation;
    public UITweener[] livesPanelAnimation;
    /// <summary>
    /// One tween per life icon, index 0 for the first miss; playing forward marks that life as
    /// lost.
    /// </summary>
    public UITweener[] lifeAnimations;

    public UILabel scoreLabel;

    public UILabel _BKGScoreLabel;

    public UILabel _TimerText;
    public UILabel _BKGTimerLabel;
    public UISprite scoreLabelBkg;
    public UIProgressBar _TimerBar;
    public CGWidget _Thumb;

    public Anim3D _TimerBarAnim;

    /// <summary>
    /// Starts true, and OnEnable sets it true again, so the first timer update at or above
    /// _WarningTime takes the leave-warning branch, which resets the colours to white and stops the
    /// loop sound.
    /// </summary>
    bool mIsInWarning = true;
    /// <summary>
    /// Seconds remaining at or below which the timer turns red and loops the warning sound.
    /// </summary>
    public float _WarningTime = 10f;

    public string _CollectTimerAnimName = "Timer";

    /// <summary>
    /// Remaining kicks shown in counter mode. Round data or extra kicks set it, kicks outside a
    /// climax lower it, and retakes and tutorial repeats raise it.
    /// </summary>
    [HideInInspector]
    public int _KicksLeft = 0;
    UILabel mTimerLabel;

    public string _SecondsText = " Sec";
    /// <summary>
    /// Full length of the current round's timer, read from round data in HandleLifeStatus; the bar
    /// fill is the remaining time divided by it.
    /// </summary>
    float mMaxTime;
    bool mClimaxActivated = false;

    public void Update()
    {
        // The labels are refreshed every frame instead of on each change, so any path that edits
        // _KicksLeft shows on the next frame; a negative count leaves the previous text in place.
        if (_BKGScoreLabel.gameObject.activeSelf && _KicksLeft >= 0)
        {
            scoreLabel.text = _KicksLeft.ToString();
            if (_BKGScoreLabel != null)
            {
                _BKGScoreLabel.text = _KicksLeft.ToString();
            }
        }
    }

    /// <summary>
    /// Every subscription here is static or singleton, and OnDestroy removes them along with the
    /// two Anim3D listeners.
    /// </summary>
    public void Awake()
    {
        if (_TimerAnim != null)
        {
            _TimerAnim.gameObject.SetActive(false);
        }

        _TimerAnim._OnAnimationDone.AddListener(HandleOnAnimationDone);
        _LifeAnim._OnAnimationDone.AddListener(HandleOnAnimationDone);

        MatchLogic.OnClimaxActivated += HandleOnClimaxActivated;

        PlayerIOManager.Instance.fsm.OnStateChange += HandelOnStateChange;

        MatchLogic.OnDeinit += HandleOnMatchEnded;

        QuestManager.OnLifeStatus += HandleLifeStatus;
        QuestTimer.OnTimerUpdate += OnTimerUpdate;

        ScenarioLogic.OnKick += HandleOnKick;
        ScenarioLogic.OnScenarioStart += HandleOnScenarioStart;
    }

    void HandleOnKick()
    {
        // During a climax, kicks are not taken from the budget.
        if (!mClimaxActivated)
            _KicksLeft--;
    }

    void HandleOnScenarioStart(string scenarioId, bool inClimaxShot)
    {
        // The refunds apply only in the first match and only while no goal is flagged.
        if (StageManager.currentMatch == 0 && !Goal.goal)
        {
            // A repeat of the first swipe-tutorial scenario after a miss gives the kick back, so
            // the retry costs nothing.
            if (!TutorialManager.Instance.IsTutorialComplete("TutorialSwipe_Saga") &&
                StageManager.matchStateData.currentScenario == 0 &&
                scenarioId == "Scenario_1_Flick" &&
                StageManager.matchStateData.misses > 0)
            {
                _KicksLeft++;
            }
            else if (!TutorialManager.Instance.IsTutorialComplete("TutorialBend") &&
                StageManager.matchStateData.currentScenario == 1 &&
                scenarioId == "Scenario_2_Curl")
            {
                _KicksLeft++;
            }
        }
    }

    void HandleOnAnimationDone(Anim3D inAnim3D, string inName)
    {
    }

    public void HandleOnMatchEnded()
    {
        mClimaxActivated = false;
        _LifeAnim.gameObject.SetActive(false);
    }
    public void HandleOnRetake()
    {
        _KicksLeft++;
    }

    public void OnEnable()
    {
        // Non-kick quests use timer mode, so HandleLifeStatus(true) shows the timer widgets and
        // hides the score labels; kick quests get the reverse.
        if (!QuestManager.Instance.IsKickQuest())
        {
            HandleLifeStatus(true);
        }
        else
        {
            HandleLifeStatus(false);
        }

        // Each match has its own state, so the panel listens to the one being played.
        StageManager.matchStateData.OnChange -= HandleShotTaken;
        StageManager.matchStateData.OnChange += HandleShotTaken;
        // Zeroing the baseline before ResetLives keeps the miss count in step with icons that are
        // all back in their not-lost pose.
        previousMisses = 0;
        ResetLives();
        mIsInWarning = true;
        SetKicksLeft();
    }

    /// <summary>
    /// Kicks are loaded only for career matches whose current round is SHOOT. In every other
    /// case _KicksLeft keeps its earlier value.
    /// </summary>
    void SetKicksLeft()
    {
        if (StageManager.CurrentMatchType == MatchData.Type.Career)
        {
            MatchData match = StageManager.GetMatch(StageManager.CurrentMatchType);
            if (match != null && match._QuestData != null && match._QuestData._RoundData != null)
            {
                List<RoundData> roundData = match._QuestData._RoundData;
                if (roundData.Count > StageManager.pCurrentRound)
                {
                    RoundData round = roundData[StageManager.pCurrentRound];

                    if (round._Type == Quest_Type.SHOOT)
                    {
                        // For example, a SHOOT round with _NumberOfShots 5 sets the counter to 5
                        // and replaces any earlier value.
                        _KicksLeft = round._NumberOfShots;
                    }
                }
            }
        }
    }

    void HandelOnStateChange()
    {
        // Entering the "Single Player" state reloads the kick budget and shows the life animation
        // with its "BaloonOn" clip.
        if (PlayerIOManager.Instance.fsm.current.name == "Single Player")
        {
            SetKicksLeft();

            PlayClimaxAnimations("BaloonOn");
        }
    }

    private void OnTimerUpdate(float inVal, int inCollectedTimer, bool inCollected, bool inWarning)
    {
        if (_TimerText != null)
        {
            // While paused, the looping sound stops and the flag clears, so after resuming, a
            // value at or below _WarningTime enters the warning branch again and restarts it.
            if (PauseManager.PauseCallCount > 0)
            {
                SelneRa.AudioController.Stop("BlitzTimer");
                mIsInWarning = false;
            }
            else if (inWarning && !QuestManager.Instance.IsQuestCompleted())
            {
                // The warning starts only on the transition, so the sound, the red colour and the
                // "LowTime" clip begin once and not on every update. With _WarningTime 10, updates
                // of 11 then 10 leave warning at 11 and enter it at 10.
                if (inVal <= _WarningTime && !mIsInWarning)
                {
                    SelneRa.AudioController.PlaySFX("BlitzTimer", true);
                    mIsInWarning = true;
                    _TimerText.color = Color.red;
                    _TimerBarAnim.Play("LowTime");
                    _BKGTimerLabel.color = Color.red;
                }
                else if (inVal >= _WarningTime && mIsInWarning)
                {
                    SelneRa.AudioController.Stop("BlitzTimer");
                    mIsInWarning = false;
                    _TimerText.color = Color.white;
                    _BKGTimerLabel.color = Color.white;
                }
                else if (inVal <= 0f)
                {
                    SelneRa.AudioController.Stop("BlitzTimer");
                }
            }
            else
            {
                mIsInWarning = false;
                _TimerText.color = Color.white;
                _BKGTimerLabel.color = Color.white;
                _TimerBarAnim.PlayDefaultAnim();
                SelneRa.AudioController.Stop("BlitzTimer");
            }

            if (inVal >= 0f)
            {
                if (!QuestManager.Instance.IsQuestCompleted() || mClimaxActivated)
                {
                    // Truncates to whole seconds padded to two digits, so 9.7 shows "09".
                    _TimerText.text = ((int)inVal).ToString("00");
                    _BKGTimerLabel.text = ((int)inVal).ToString("00");
                }
            }
        }

        if (!QuestManager.Instance.IsQuestCompleted() || mClimaxActivated)
        {
            if (_TimerBar != null)
            {
                _TimerBar.value = inVal / mMaxTime;
            }

            Color theColor = Color.green;
            // The first entry whose range holds inVal wins, with _FromTime as the upper bound and
            // _ToTime as the lower. Green is used when no entry matches, so an entry from 10 to 0
            // turns 7.5 seconds its colour.
            for (int index = 0; index < _TimerColorInfo.Length; index++)
            {
                if (inVal <= _TimerColorInfo[index]._FromTime && inVal >= _TimerColorInfo[index]._ToTime)
                {
                    theColor = _TimerColorInfo[index]._Color;
                    break;
                }
            }

            _TimerBar.foregroundWidget.color = theColor;

            // The thumb shows minutes and seconds, so 75.4 seconds reads "01:15".
            TimeSpan span = System.TimeSpan.FromSeconds(inVal);
            if (_Thumb != null)
            {
                _Thumb.SetText(string.Format("{0:00}:{1:00}", span.Minutes, span.Seconds), true);
            }
        }

        // A collected time bonus above zero is announced as "+N".
        if (inCollected && inCollectedTimer > 0)
        {
            PlayCollectAnim(inCollectedTimer);
        }
    }

    void PlayCollectAnim(int inValue)
    {
        if (mTimerLabel != null)
        {
            mTimerLabel.text = "+" + inValue.ToString();
        }
    }

    public void OnExtraKicks(int inShots)
    {
        PlayCollectAnim(inShots);
        // The shot count replaces the remaining kicks; it is not added to them.
        _KicksLeft = inShots;
    }

    void OnAnimDone(string inName)
    {
    }

    public void PlayClimaxAnimations(string inName = "Baloon")
    {
        if (_LifeAnim != null)
        {
            _LifeAnim.gameObject.SetActive(true);
            _LifeAnim.Play(inName);
        }
    }

    void HandleOnClimaxActivated(bool obj)
    {
        mClimaxActivated = obj;
    }

    void HandleLifeStatus(bool inStatus)
    {
        // During a climax the current mode is kept, and mMaxTime is not refreshed.
        if (mClimaxActivated) return;

        if (scoreLabel != null)
            scoreLabel.gameObject.SetActive(!inStatus);

        if (_BKGScoreLabel != null)
            _BKGScoreLabel.gameObject.SetActive(!inStatus);
        if (_TimerText != null)
            _TimerText.gameObject.SetActive(inStatus);

        if (_BKGTimerLabel != null)
        {
            _BKGTimerLabel.gameObject.SetActive(inStatus);
        }

        if (_TimerBar != null)
            _TimerBar.gameObject.SetActive(inStatus);

        // With no round data, mMaxTime keeps its previous value.
        RoundData roundData = QuestManager.Instance.GetRoundData();
        if (roundData != null)
        {
            mMaxTime = roundData._Timer;
        }
    }

    public void HideCounters()
    {
        if (scoreLabel != null)
            scoreLabel.gameObject.SetActive(false);

        if (_BKGScoreLabel != null)
            _BKGScoreLabel.gameObject.SetActive(false);
        if (_TimerText != null)
            _TimerText.gameObject.SetActive(false);

        if (_BKGTimerLabel != null)
        {
            _BKGTimerLabel.gameObject.SetActive(false);
        }

        if (_TimerBar != null)
            _TimerBar.gameObject.SetActive(false);
    }

    public void ShowingWorldTour(bool inStatus, bool inTimePurchased)
    {
        if (_LifeAnim != null)
        {
            _LifeAnim.gameObject.SetActive(inStatus);

            if (inStatus == true)
            {
                _LifeAnim.Play("Life");
            }
        }

        if (_LifeLabel != null)
        {
            // Copies the current timer text into the life label.
            _LifeLabel.text = _TimerText.text;
        }
    }

    public void OnDisable()
    {
        if (_isOpen)
        {
            HidePanel();
        }

        ToggleLivesPanelOpen(false);
    }

    public void ToggleLivesPanelOpen(bool direction)
    {
        if (direction == true)
        {
            _isPanelOpen = true;
        }
        if (direction == false)
        {
            _isPanelOpen = false;
        }
    }

    /// <summary>
    /// Every life icon back at its start, none lost.
    /// </summary>
    public void ResetLives()
    {
        for (int i = 0; i < lifeAnimations.Length; i++)
        {
            // Sampling at 0 applies the start pose at once, and disabling the tween keeps it from
            // advancing on its own.
            lifeAnimations[i].tweenFactor = 0f;
            lifeAnimations[i].Sample(0f, true);
            lifeAnimations[i].enabled = false;
        }
    }

    /// <summary>
    /// Life x (1 for the first miss) plays its lost animation; there is no icon past the last.
    /// </summary>
    public void ShowLife(int x)
    {
        if (x > 0 && x <= lifeAnimations.Length)
        {
            lifeAnimations[x - 1].PlayForward();
        }
    }

    public void HideLife(int x)
    {
        // Reverses icon x to give a life back, using the same 1-based range as ShowLife.
        if (x > 0 && x <= lifeAnimations.Length)
        {
            lifeAnimations[x - 1].PlayReverse();
        }
    }

    public void ShowPanel()
    {
        _isOpen = true;
        for (int i = 0; i < slidePanelAnimation.Length; i++)
        {
            slidePanelAnimation[i].PlayForward();
        }
    }

    public void HidePanel()
    {
        _isOpen = false;
        for (int i = 0; i < slidePanelAnimation.Length; i++)
        {
            slidePanelAnimation[i].PlayReverse();
        }
    }

    void HandleShotTaken(MatchChangeType type)
    {
        // The panel slides in only for one to three misses; with none, or four or more, it slides
        // out.
        if (StageManager.matchStateData.matchScoreRecord.Misses <= 0)
        {
            HidePanel();
        }
        else if (StageManager.matchStateData.matchScoreRecord.Misses >= 4)
        {
            HidePanel();
        }
        else
        {
            ShowPanel();
        }

        // When the miss count has not changed, no icon changes.
        if (previousMisses == StageManager.matchStateData.matchScoreRecord.Misses)
            return;

        if (previousMisses < StageManager.matchStateData.matchScoreRecord.Misses)
        {
            // A rise plays the icon for the new count; going from 1 to 2 misses plays icon 2
            // (index 1).
            ShowLife(StageManager.matchStateData.matchScoreRecord.Misses);
        }
        else if (previousMisses > StageManager.matchStateData.matchScoreRecord.Misses)
        {
            // A drop reverses the icon just above the new count; going from 2 to 1 reverses icon
            // 2.
            HideLife(StageManager.matchStateData.matchScoreRecord.Misses + 1);
        }

        previousMisses = StageManager.matchStateData.matchScoreRecord.Misses;
    }

    public void Deinit()
    {
    }

    void OnDestroy()
    {
        MatchLogic.OnClimaxActivated -= HandleOnClimaxActivated;

        // These unsubscriptions are skipped when the player manager, the stage manager or the
        // match state is null.
        if (PlayerIOManager.Instance != null)
            PlayerIOManager.Instance.fsm.OnStateChange -= HandelOnStateChange;

        MatchLogic.OnDeinit -= HandleOnMatchEnded;

        if (StageManager.Instance != null && StageManager.matchStateData != null)
            StageManager.matchStateData.OnChange -= HandleShotTaken;

        QuestManager.OnLifeStatus -= HandleLifeStatus;
        QuestTimer.OnTimerUpdate -= OnTimerUpdate;

        ScenarioLogic.OnKick -= HandleOnKick;
        ScenarioLogic.OnScenarioStart -= HandleOnScenarioStart;

        _TimerAnim._OnAnimationDone.RemoveListener(HandleOnAnimationDone);
        _LifeAnim._OnAnimationDone.RemoveListener(HandleOnAnimationDone);
    }
}

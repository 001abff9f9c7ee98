/*
 * Drives the in-match HUD for a turn-based shooting duel. It shows each side's name, level, flag
 * and picture, a row of shot slots that turn into goal or miss marks, a per-turn countdown ring
 * that changes colour, turn-change and match-tied transitions, goal, miss and time's-up banners,
 * chat and emoji bubbles, and the defender's direction choice. InitHud resets every widget and
 * subscribes to kick and mana events; DeInit stops coroutines and removes those subscriptions, so
 * the two are meant to run as a pair around each match. Update polls the ball-stat and wind
 * sliders and forwards changes to AimControlManager and WindManager. Several coroutines share the
 * panel Animator and the mIsBallKicked, mIsManaFull and mDefenderMoveWasDecided flags.
 */
using BRADADEX.WebService;
using TalmeVia.GamePlay.AimControlSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SelneRa;
using SelneRa.Gameplay;
using UnityEngine;

public class UITurnbased : GuiPanel
{
    /// <summary>
    /// Colour of a shot-feedback slot that has not been filled yet. WaitAndSetGoalStatus finds the
    /// next slot to fill by comparing against this colour, so no goal or miss colour should equal
    /// it.
    /// </summary>
    public Color _DefaultShotColor = Color.white;
    public Color _OnGoalColor = Color.white;
    public Color _MissedColor = Color.white;
    /// <summary>
    /// Seconds WaitAndSetGoalStatus waits after colouring a slot before it raises
    /// OnShotfeedbackAnimOut.
    /// </summary>
    public float _ShotfeedbackWaitDelay = 2f;
    /// <summary>
    /// Fill amount of the countdown ring at or above which the colour blends from the mid colour to
    /// the end colour in SetRemainingDuration.
    /// </summary>
    public float _ColorLerpThresold = .5f;
    /// <summary>
    /// Lower edge of the start-to-mid colour band in SetRemainingDuration. With the default 0.5 for
    /// both thresholds that band is empty, so the ring stays at the start colour until it is half
    /// full.
    /// </summary>
    public float _ColorMidLerpThresold = .5f;
    /// <summary>
    /// Scales the width of each colour blend. With thresholds of 0.5 and this at 0.75 the end
    /// colour is reached at fill 0.5 + 0.375 = 0.875, and Color.Lerp clamps anything beyond that.
    /// </summary>
    [Range(0, 1)] public float _ColorLerpThresoldCompletion = .75f;

    public Color _ShotDelayTimerStartColor = new Color(1, 1, 0, 1);
    public Color _ShotDelayTimerMidColor = new Color(1, 1, 0, 1);
    public Color _ShotDelayTimerEndColor = new Color(1, 0, 0, 1);
    public System.Action OnQuit;
    /// <summary>
    /// The four static events are shared by every instance of this panel, so their subscribers stay
    /// attached after a panel is destroyed. The bool passed is whether it is currently the local
    /// player's turn, or whether the local player won for OnMatchFinished.
    /// </summary>
    public static System.Action<bool> OnTransitionOutComplete;
    public static System.Action<bool> OnTransitionOutStart;
    public static System.Action<bool> OnTransitionInStart;
    public static System.Action<bool> OnMatchFinished;
    /// <summary>
    /// Raised once per InitHud, from OnDefenderMove, with the direction the local defender picked.
    /// </summary>
    public System.Action<ReactDirection> OnDefenderMoveChosen;
    /// <summary>
    /// Raised by WaitAndSetGoalStatus with the side whose feedback finished, but only when that
    /// coroutine ran with a non-zero delay.
    /// </summary>
    public System.Action<bool> OnShotfeedbackAnimOut;

    /// <summary>
    /// Seconds left at or below which SetRemainingDuration shows the numeric countdown label.
    /// </summary>
    [SerializeField] private float mRemainingDurationToShowTimer = 4;

	public UnityEngine.Animator _AnimatorHand;
    public UITurnbasedPlayerInfo _PlayerInfo;
    public UITurnbasedShotfeedBack _PlayerShotfeedBack;

    public UITurnbasedPlayerInfo _OpponentInfo;
    public UITurnbasedShotfeedBack _OpponentShotfeedBack;

    public Anim3D _TransitionPanel;
    public UiEmoji _UIEmoji;
    public GameObject _EmojiButton;
    public TalmeVia.UI.BallLoadOuts.UIBallLoadOuts _LoadOutsUI;
    public GameObject _ContainerTop;
    public GameObject _PauseButton;

    public CGWidget _PlayerChatMessage;
    public CGWidget _PlayerEmoji;
    public CGWidget _OpponentChatMessage;
    public CGWidget _OpponentEmoji;
    public GameObject _TimesupGo;
    public GameObject _PanelPlayerWinLoose;
    public GameObject _LabelLoose;
    public GameObject _LabelWin;
    public GameObject _ContainerMain;
    public GameObject _GoalObject;
    public GameObject _MissObject;

    public UISlider _SpeedStatSlider;
    public UISlider _CurveStatSlider;
    public UISlider _AccuracyStatSlider;
    public UISlider _WindForceSlider;
    public UISlider _WindAngleSlider;

    public UILabel _SpeedSliderValue;
    public UILabel _CurveSliderValue;
    public UILabel _AccuracySliderValue;

    public GameObject _EditStats;
    public GameObject _BallStatsAndPowerups;
    public GameObject _ProFlareCamera;
    public GameObject[] _FeedBackTimesUpChildren;
    public GameObject[] _FeedBackLooseChildren;
    public GameObject[] _FeedBackWinChildren;
    public GameObject[] _FeedBackGoalSuccessChildren;
    public GameObject[] _FeedBackGoalMissChildren;
    public UILabel _LblMissed;
    public UILabel _lblGoal;

    public string[] _GoalAlternateStrs;
    public string[] _MissAlternateStrs;
    public string[] _MissAlternateStrsForDefender;

    public UIHUDPlayerReachabilityIndicator _NoInternetConnectionIndicator;
    public UIHUDPlayerReachabilityIndicator _WaitingForOpponentIndicator;

    public string _PlayerTurnClip;

    [Range(0, 1)]
    public float _PlayerTurnClipVolume;

    public string _PlayerFinalClip;

    [Range(0, 1)]
    public float _PlayerFinalClipVolume;

    public GameObject _TurnTransitionContainer;
    public GameObject _MatchTiedContainer;

    /// <summary>
    /// Set from outside this class. It is read only for the opponent's misses, to show "saved"
    /// instead of "missed", and it is cleared at the end of a non-silent transition out.
    /// </summary>
    [HideInInspector] public bool _isBallStoppedByGoalie;

    /// <summary>
    /// Widgets for one side of the HUD. _TotalShots, _TotalShotsForTransition, _TransitionShotGlows
    /// and _TotalDefaultshotsForTransition are indexed together, so the last three need at least as
    /// many entries as _TotalShots.
    /// </summary>
    [System.Serializable]
    public class UITurnbasedPlayerInfo
    {
        public UILabel _PlayerName;
        public UILabel _PlayerLevel;
        public UILabel _PlayersTurn;
        public UITexture _ProfilePic;

        public UIHUDPlayerReachabilityIndicator _PlayerReachability;
        public UISprite _CurrentTurnGlow;
        public UITexture _ProfilePicTransition;

        public UITexture _FlagTexture;

        public UISprite _RemainingTurnDuration;
        public UILabel _RemainingTurnDurationLabel;
        public Animator _RemainingTurnDurationAnimator;
        /// <summary>
        /// One entry per shot slot. Each slot shows exactly one of its three sprites: unplayed,
        /// goal or miss.
        /// </summary>
        public PlayerShotInfo[] _TotalShots;
        public UISprite[] _TotalShotsForTransition;
        public UISprite[] _TransitionShotGlows;
        public UISprite[] _TotalDefaultshotsForTransition;
        public GameObject _PlayerTransitionParent;
    }

    /// <summary>
    /// The three sprites of one HUD shot slot. SetGoalStatus treats the slot whose unshot sprite is
    /// active as the next shot to fill.
    /// </summary>
    [System.Serializable]
    public class PlayerShotInfo
    {
        public UiAnim _GoalSprite;
        public UiAnim _MissSprite;
        public UiAnim _UnShotSprite;
    }

    /// <summary>
    /// The large shot row shown after a kick. Its arrays are indexed together using the length of
    /// _TotalShotsForSlowMoTransition, so the other arrays must be at least that long.
    /// </summary>
    [System.Serializable]
    public class UITurnbasedShotfeedBack
    {
        public GameObject _Parent;
        public UISprite[] _TotalShotsForSlowMoTransition;
        public UISprite[] _DefaultSprites;
        public Anim3D[] _OnGoalRays;
        public GameObject[] _OnGoalParticles;
    }

    /// <summary>
    /// Both players are cached lazily by pLocalPlayer and pOpponentPlayer.
    /// </summary>
    private KOTournamentPlayer mOpponentPlayer = null;
    private KOTournamentPlayer mLocalPlayer = null;
    /// <summary>
    /// Latches the first defender choice; InitHud clears it.
    /// </summary>
    private bool mDefenderMoveWasDecided = false;
    /// <summary>
    /// Full length of a turn in seconds, set by InitHud. SetRemainingDuration divides by it, so
    /// InitHud must run first.
    /// </summary>
    private float mTurnDuration = 0;
    /// <summary>
    /// Kept so that a new goal or miss can stop the slot-filling sequence still running from the
    /// previous one.
    /// </summary>
    private IEnumerator mGoalStatusCoroutine;
    /// <summary>
    /// Last coroutine started by the delayed ShowTransition. It is stopped only when a hide is
    /// requested.
    /// </summary>
    private Coroutine mTransitionHideCoroutine = null;

    /// <summary>
    /// Last seen slider values. Update compares the sliders against these to detect changes. They
    /// start at 0, so any non-zero slider value fires its handler on the first frame.
    /// </summary>
    private float mPreviousSpeedValue;
    private float mPreviousCurveValue;
    private float mPreviousAccuracyValue;
    private float mPreviousWindForceValue;
    private float mPreviousWindAngleValue;
    /// <summary>
    /// Last primary mana state. It is compared in OnManaFullOrLow to act only on changes.
    /// </summary>
    private bool mIsManaFull = false;
    private bool mIsManaFullSecondary = false;
    /// <summary>
    /// True from the kick until the next transition out completes. While it is set, no swipe-hand
    /// hint is shown.
    /// </summary>
    private bool mIsBallKicked = false;

    [SerializeField] private AudioClip barFillSFX = null;
    [SerializeField] private UIOpponentBall mUIOpponentBall = null;
    /// <summary>
    /// Resets the whole HUD for a match whose turns last the given number of seconds. Reset calls
    /// run before base.Show so the panel appears already cleared. The three event subscriptions
    /// here are removed in DeInit; calling InitHud twice without DeInit would attach each handler
    /// twice.
    /// </summary>
    public void InitHud(float duration)
    {
        mTurnDuration = duration;
        mDefenderMoveWasDecided = false;
        ResetPlayerInfo();
        ResetOpponentInfo();
        ResetShotfeedbackInfo();
        SetTimesUpObjectStatus(false);
        _UIEmoji.PopulateEmojis();
        DisableContainers();
        InitLoadOuts();
        _ContainerTop.SetActive(true);
        SetEditButtonState(true);
        _ContainerMain.SetActive(true);
        InitPlayersConnectionReachabilityUI();
        SetPlayerShots();
        ResetPlayerShotFeedback();
        ResetEmojis();
        ResetGoalAndMiss();
        DisableRemaningTimeLabels();
        ResetDurationLabelAnimation();
        UIAbilityProgressTracker.OnManaFullOrLow += OnManaFullOrLow;
        AimControlManager.Instance._MatchLogic.scenarioLogic.pKickHandler.OnKickImpactApplied += OnBallKick;
        // Starting as full means a first "full" report from the mana tracker plays no sound and
        // fires no animation. Only a drop followed by a refill does.
        mIsManaFull = true;
        ScenarioLogic.OnKick += OnKick;
        // Shows the panel once the widgets are reset, then hides the hand, which the base show may
        // have left visible.
        base.Show(true);
        _AnimatorHand.gameObject.SetActive(false);

        mUIOpponentBall.Init();
    }

    /// <summary>
    /// Tears down the HUD after a match. StopAllCoroutines cancels any pending hand hide,
    /// transition, tie timer or slot-filling sequence before the widgets are reset.
    /// </summary>
    public void DeInit()
    {
        StopAllCoroutines();
        _LoadOutsUI.DeInit();
        _PlayerInfo._PlayerReachability.DeInit();
        _OpponentInfo._PlayerReachability.DeInit();
		_AnimatorHand.gameObject.SetActive(false);

        if(_WaitingForOpponentIndicator)
        {
            _WaitingForOpponentIndicator.DeInit();
        }
        ScenarioLogic.OnKick -= OnKick;
        UIAbilityProgressTracker.OnManaFullOrLow -= OnManaFullOrLow;
        for (int i = 0; i < _FeedBackWinChildren.Length; i++)
        {
            _FeedBackWinChildren[i].SetActive(false);
        }

        for (int i = 0; i < _FeedBackTimesUpChildren.Length; i++)
        {
            _FeedBackTimesUpChildren[i].SetActive(false);
        }

        for (int i = 0; i < _FeedBackLooseChildren.Length; i++)
        {
            _FeedBackLooseChildren[i].SetActive(false);
        }

        for (int i = 0; i < _FeedBackGoalSuccessChildren.Length; i++)
        {
            _FeedBackGoalSuccessChildren[i].SetActive(false);
        }

        for (int i = 0; i < _FeedBackGoalMissChildren.Length; i++)
        {
            _FeedBackGoalMissChildren[i].SetActive(false);
        }

        // Puts back the "Circle" sprite on the feedback slots that SetGoalStatus and
        // RefreshGoalStatus switched to "Ball".
        for (int i = 0; i < _PlayerShotfeedBack._DefaultSprites.Length; i++)
        {
            _PlayerShotfeedBack._DefaultSprites[i].spriteName = "Circle";
        }
        for (int i = 0; i < _OpponentShotfeedBack._DefaultSprites.Length; i++)
        {
            _OpponentShotfeedBack._DefaultSprites[i].spriteName = "Circle";
        }
        AimControlManager.Instance._MatchLogic.scenarioLogic.pKickHandler.OnKickImpactApplied -= OnBallKick;
        mUIOpponentBall.DeInit();
    }

    /// <summary>
    /// Shows the swipe hint over the ghost ball. It only appears before the kick and after the
    /// explore tutorial is complete. The trigger picks the down or up swipe clip, and HideHand
    /// hides the hand one second later.
    /// </summary>
    public void ShowHandAnimation(bool isSwipeDownAnim, Vector3 ghostBallPosition)
    {
        if (!mIsBallKicked)
        {
            if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("Tutorial_Explore")) return;
			_AnimatorHand.gameObject.SetActive (true);
            SetHandPosition(ghostBallPosition);
            if (isSwipeDownAnim)
            {
                _AnimatorHand.SetTrigger("handDown");
            }
            else
            {
                _AnimatorHand.SetTrigger("handUp");
            }
            StopCoroutine(HideHand());
            StartCoroutine(HideHand());
        }
    }

    public void SetHandPosition(Vector3 ghostBallPosition)
    {
        // Projects the world point into screen space with the main gameplay camera, then back into
        // the UI camera's world space. If there is no main camera the hand is placed at the screen
        // point (0,0).
        Vector3 position_2D = Camera.main == null ? Vector3.zero : Camera.main.WorldToScreenPoint(ghostBallPosition);
        Vector3 position_3D = UICamera.mainCamera.ScreenToWorldPoint(position_2D);
		// z is forced to 0 so the hand sits on the UI plane whatever depth the UI camera returns.
		_AnimatorHand.transform.position = new Vector3(position_3D.x, position_3D.y, 0);
    }

    private IEnumerator HideHand()
    {
        yield return new WaitForSeconds(1f);
        _AnimatorHand.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs on ScenarioLogic.OnKick. It freezes the countdown number and hides the hint until the
    /// next transition out clears mIsBallKicked.
    /// </summary>
    void OnKick()
    {
        mIsBallKicked = true;
        ResetDurationLabelAnimation();
        _AnimatorHand.gameObject.SetActive(false);
    }

    /// <summary>
    /// Plays the turn-change overlay in or out and marks whose turn it is. When showing, it raises
    /// OnTransitionInStart and plays a sound only for the local player's turn. With turn 9 or
    /// higher the final clip plays; with turn 8 or lower the turn clip plays. Hiding starts
    /// DisableProFlareCam, which prepares the timer ring and raises OnTransitionOutComplete after
    /// the out clip.
    /// </summary>
    public void ShowTransition(bool playersTurn, bool enableTransition, int turn)
    {
        ToggleTurntransitionAndMatchTiedObjects(true);

        if (enableTransition)
        {
            if (OnTransitionInStart != null)
            {
                OnTransitionInStart(pLocalPlayer.pIsCurrentTurn);
            }
            // The opposite trigger is reset so that a trigger queued from an earlier call cannot
            // fire right after this one.
            _Animator.ResetTrigger("Trans_Out");
            _Animator.SetTrigger("Trans_In");

            if (playersTurn && turn >= 9)
            {
                SelneRa.AudioController.PlaySFX(_PlayerFinalClip, false, "SFX", _PlayerFinalClipVolume);
            }
            if (playersTurn && turn < 9)
            {
                SelneRa.AudioController.PlaySFX(_PlayerTurnClip, false, "SFX", _PlayerTurnClipVolume);
            }
            _ProFlareCamera.SetActive(true);
        }
        else
        {
            _Animator.ResetTrigger("Trans_In");
            _Animator.SetTrigger("Trans_Out");
            StartCoroutine(DisableProFlareCam(false));
        }

        // The glow always follows playersTurn. The side's transition portrait is shown only while
        // the overlay is being shown.
        if (playersTurn)
        {
            _PlayerInfo._ProfilePic.color = Color.white;
            _PlayerInfo._PlayerTransitionParent.SetActive(enableTransition);
            _OpponentInfo._PlayerTransitionParent.SetActive(false);
            _PlayerInfo._CurrentTurnGlow.enabled = true;
            _OpponentInfo._CurrentTurnGlow.enabled = false;
        }
        else
        {
            _OpponentInfo._ProfilePic.color = Color.white;
            _OpponentInfo._PlayerTransitionParent.SetActive(enableTransition);
            _PlayerInfo._PlayerTransitionParent.SetActive(false);
            _PlayerInfo._CurrentTurnGlow.enabled = false;
            _OpponentInfo._CurrentTurnGlow.enabled = true;
        }
    }

    /// <summary>
    /// Shows the match-tied overlay in place of the turn overlay. After hideAfter seconds it plays
    /// it out and then invokes the callback. The time's-up banner is hidden so it does not sit on
    /// top of the tie overlay.
    /// </summary>
    public void ShowMatchTied(bool enableTransition, float hideAfter, Action OnTransitionHideCallBack)
    {
        ToggleTurntransitionAndMatchTiedObjects(false);
        _Animator.SetTrigger("Trans_In");
        _ProFlareCamera.SetActive(true);
        _TimesupGo.SetActive(false);
        StartCoroutine(WaitAndHideTiedTransition(hideAfter, OnTransitionHideCallBack));
    }

    /// <summary>
    /// Exactly one of the two containers under the shared transition overlay is active at a time.
    /// </summary>
    private void ToggleTurntransitionAndMatchTiedObjects(bool enableTurnTransition)
    {
        _TurnTransitionContainer.SetActive(enableTurnTransition);
        _MatchTiedContainer.SetActive(!enableTurnTransition);
    }

    /// <summary>
    /// Waiting on DisableProFlareCam means the callback runs only after the full Transition_Out
    /// clip length. The silent flag skips the ability cue and OnTransitionOutComplete during a tie.
    /// </summary>
    private IEnumerator WaitAndHideTiedTransition(float delay, Action OnTransitionHideCallBack)
    {
        yield return new WaitForSeconds(delay);
        _Animator.SetTrigger("Trans_Out");
        yield return StartCoroutine(DisableProFlareCam(true));
        if (OnTransitionHideCallBack != null)
        {
            OnTransitionHideCallBack();
        }
    }

    /// <summary>
    /// Reduces both sides to a single shot for a tie-break. See ImplDoSetupForMatchTied.
    /// </summary>
    public void DoSetupForMatchTied()
    {
        ImplDoSetupForMatchTied(_PlayerInfo);
        ImplDoSetupForMatchTied(_OpponentInfo);
    }

    /// <summary>
    /// Delayed variant that runs the callback once the transition starts. A hide request stops the
    /// previous delayed coroutine whether it was showing or hiding, so that coroutine's callback
    /// never runs. A show request leaves any pending coroutine running.
    /// </summary>
    public void ShowTransition(float delay, bool enableTransition, System.Action callBack)
    {
        if (!enableTransition && mTransitionHideCoroutine != null)
        {
            StopCoroutine(mTransitionHideCoroutine);
        }

        ToggleTurntransitionAndMatchTiedObjects(true);

        mTransitionHideCoroutine = StartCoroutine(SetActiveTransitionWithDelay(delay, enableTransition, callBack));
    }

    public void OnTurnOver()
    {
        _LoadOutsUI.OnKick();
    }

    /// <summary>
    /// Marks the local or opponent HUD with the outcome of the shot just taken. The first loop
    /// takes the first slot still showing its unshot sprite. For example, after two shots slots 0
    /// and 1 are filled, so slot 2 gets the goal or miss mark and its feedback sprite becomes
    /// "Ball". If every slot is already filled, nothing changes.
    /// </summary>
    public void SetGoalStatus(bool goal, bool isLocal, int currentScore)
    {
        UITurnbasedPlayerInfo selectedPlayer;
        if (isLocal)
        {
            selectedPlayer = _PlayerInfo;
        }
        else
        {
            selectedPlayer = _OpponentInfo;
        }

        for (int i = 0; i < selectedPlayer._TotalShots.Length; i++)
        {
            if (selectedPlayer._TotalShots[i]._UnShotSprite.gameObject.activeSelf)
            {
                selectedPlayer._TotalShots[i]._UnShotSprite.gameObject.SetActive(false);
                if (goal)
                {
                    selectedPlayer._TotalShots[i]._GoalSprite.gameObject.SetActive(true);
                    selectedPlayer._TotalShots[i]._GoalSprite.PlayDefaultAnim();
                }
                else
                {
                    selectedPlayer._TotalShots[i]._MissSprite.gameObject.SetActive(true);
                    selectedPlayer._TotalShots[i]._MissSprite.PlayDefaultAnim();
                }

                if (isLocal)
                {
                    _PlayerShotfeedBack._DefaultSprites[i].spriteName = "Ball";
                }
                else
                {
                    _OpponentShotfeedBack._DefaultSprites[i].spriteName = "Ball";
                }
                break;
            }
        }

        // The transition row is filled the same way. The first slot whose default marker is still
        // active gets the goal or miss colour and its glow, and the default marker is hidden so
        // the next call moves on to the following slot.
        for (int i = 0; i < selectedPlayer._TotalShotsForTransition.Length; i++)
        {
            if (selectedPlayer._TotalDefaultshotsForTransition[i].gameObject.activeSelf)
            {
                Color goalOrMiss = goal ? _OnGoalColor : _MissedColor;
                selectedPlayer._TotalShotsForTransition[i].color = goalOrMiss;
                selectedPlayer._TransitionShotGlows[i].color = goalOrMiss;
                selectedPlayer._TransitionShotGlows[i].gameObject.SetActive(true);
                selectedPlayer._TotalDefaultshotsForTransition[i].gameObject.SetActive(false);
                break;
            }
        }
    }

    /// <summary>
    /// Shows the shooter's feedback row, hides the other side's, and plays the goal, miss or
    /// time's-up feedback.
    /// </summary>
    public void SetGoalTransitionStatus(bool goal, bool localPlayer, bool timerOver)
    {
        if (localPlayer)
        {
            _OpponentShotfeedBack._Parent.SetActive(false);
        }
        else
        {
            _PlayerShotfeedBack._Parent.SetActive(false);
        }
        SetTriggerForGoalOrMiss(goal, localPlayer, timerOver);
    }

    /// <summary>
    /// Redraws a side's marks from its recorded shots with no banner, for when the live animation
    /// is skipped.
    /// </summary>
    public void SetGoalTransitionStatusSilent(bool localPlayer)
    {
        RefreshGoalStatus(localPlayer);
    }

    public void SetPlayerPics(Texture playerPic, Texture opponentPic)
    {
        // The chained assignment gives the HUD portrait and the transition portrait the same
        // texture.
        _PlayerInfo._ProfilePicTransition.mainTexture = _PlayerInfo._ProfilePic.mainTexture = playerPic;
        _OpponentInfo._ProfilePicTransition.mainTexture = _OpponentInfo._ProfilePic.mainTexture = opponentPic;
    }

    /// <summary>
    /// Only the first space-separated word of the name is shown. The level comes from the opponent
    /// player object, so the opponent must already be registered with the player manager. Both
    /// flags are requested from here.
    /// </summary>
    public void SetOpponentName(string name)
    {
        _OpponentInfo._PlayerName.text = name.Split(' ')[0];
        _OpponentInfo._PlayerLevel.text = pOpponentPlayer.Level.ToString();
        _OpponentInfo._PlayersTurn.text = name.Split(' ')[0];
        LoadFlags();
    }

    /// <summary>
    /// Hides both countdown labels and sets their animators back to normal speed, so a later show
    /// is not frozen.
    /// </summary>
    public void DisableRemaningTimeLabels()
    {
        if (_PlayerInfo._RemainingTurnDurationLabel != null)
        {
            _PlayerInfo._RemainingTurnDurationLabel.gameObject.SetActive(false);
        }
        if (_PlayerInfo._RemainingTurnDurationAnimator != null)
        {
            _PlayerInfo._RemainingTurnDurationAnimator.speed = 1f;
        }

        if (_OpponentInfo._RemainingTurnDurationLabel != null)
        {
            _OpponentInfo._RemainingTurnDurationLabel.gameObject.SetActive(false);
        }
        if (_OpponentInfo._RemainingTurnDurationAnimator != null)
        {
            _OpponentInfo._RemainingTurnDurationAnimator.speed = 1f;
        }
    }

    /// <summary>
    /// Jumps the countdown number animation to its midpoint and freezes it there (speed 0).
    /// Inactive animators are skipped.
    /// </summary>
    public void ResetDurationLabelAnimation()
    {
        if (_PlayerInfo._RemainingTurnDurationAnimator != null && _PlayerInfo._RemainingTurnDurationAnimator.gameObject.activeInHierarchy)
        {
            _PlayerInfo._RemainingTurnDurationAnimator.Play("Number_anim", 0, .5f);
            _PlayerInfo._RemainingTurnDurationAnimator.speed = 0f;
        }

        if (_OpponentInfo._RemainingTurnDurationAnimator != null && _OpponentInfo._RemainingTurnDurationAnimator.gameObject.activeInHierarchy)
        {
            _OpponentInfo._RemainingTurnDurationAnimator.Play("Number_anim", 0, .5f);
            _OpponentInfo._RemainingTurnDurationAnimator.speed = 0f;
        }
    }

    /// <summary>
    /// Updates the countdown ring of the side taking its turn. Fill is 1 minus the remaining share:
    /// with a 10 s turn and 3 s left, fill is 0.7. Only the local player's animator is looked up
    /// here.
    /// </summary>
    public void SetRemainingDuration(bool forLocalPlayer, float remainingDuration)
    {
        UISprite remainingDurationSprite = _PlayerInfo._RemainingTurnDuration;
        UILabel remainingDurationLabel = _PlayerInfo._RemainingTurnDurationLabel;
        Animator durationLabelAnimator = _PlayerInfo._RemainingTurnDurationAnimator;
        if (!forLocalPlayer)
        {
            remainingDurationSprite = _OpponentInfo._RemainingTurnDuration;
            remainingDurationLabel = _OpponentInfo._RemainingTurnDurationLabel;
        }

        // The ring fills up as time runs out: 0 at the start of the turn and 1 at zero seconds.
        remainingDurationSprite.fillAmount = 1 - remainingDuration / mTurnDuration;

        if (remainingDurationLabel != null)
        {
            bool doesNeedToShow = remainingDuration <= mRemainingDurationToShowTimer;

            // The label is only switched on here, never off. Once shown it stays until
            // DisableRemaningTimeLabels or a transition out hides it. The "0" format rounds, so
            // 3.6 s reads "4".
            if (!remainingDurationLabel.gameObject.activeInHierarchy)
            {
                remainingDurationLabel.gameObject.SetActive(doesNeedToShow);
            }

            if (doesNeedToShow)
            {
                remainingDurationLabel.text = remainingDuration.ToString("0");
            }
        }

        if (durationLabelAnimator != null && durationLabelAnimator.gameObject.activeInHierarchy)
        {
            // At zero seconds the number animation is parked at its midpoint and frozen, unless it
            // is already at the start. Any later update with time left restarts it if it was
            // frozen.
            if (remainingDuration <= 0 && durationLabelAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime != 0)
            {
                durationLabelAnimator.Play("Number_anim", 0, .5f);
                durationLabelAnimator.speed = 0f;
            }
            else if (durationLabelAnimator.speed == 0)
            {
                durationLabelAnimator.speed = 1;
            }
        }

        // Picks the ring colour from its fill. With the defaults (0.5, 0.5, 0.75), fill 0.6 falls
        // in the second branch with t = (0.5 - 0.4) / 0.375 ≈ 0.27, fill 0.875 reaches the end
        // colour, and any fill below 0.5 stays at the start colour.
        if (remainingDurationSprite.fillAmount >= _ColorMidLerpThresold && remainingDurationSprite.fillAmount < _ColorLerpThresold)
        {
            remainingDurationSprite.color = Color.Lerp(_ShotDelayTimerStartColor, _ShotDelayTimerMidColor, ((remainingDurationSprite.fillAmount - _ColorMidLerpThresold) / (_ColorMidLerpThresold * _ColorLerpThresoldCompletion)));
        }
        else if (remainingDurationSprite.fillAmount >= _ColorLerpThresold)
        {
            remainingDurationSprite.color = Color.Lerp(_ShotDelayTimerMidColor, _ShotDelayTimerEndColor, ((_ColorLerpThresold - (1 - remainingDurationSprite.fillAmount)) / (_ColorLerpThresold * _ColorLerpThresoldCompletion)));
        }
        else
        {
            remainingDurationSprite.color = _ShotDelayTimerStartColor;
        }
    }

    public void SetTimesUpObjectStatus(bool status)
    {
        _TimesupGo.SetActive(status);
    }

    /// <summary>
    /// Opening the emoji window here only hides the loadout UI.
    /// </summary>
    public void ShowEmojiWindow()
    {
        _LoadOutsUI.Hide();
    }

    public void ShowBallsContainer()
    {
        _LoadOutsUI.Show();
        SetEditButtonState(true);
    }

    public void DoSetupForNextLoadout()
    {
        _LoadOutsUI.SetupLoadouts();
    }

    /// <summary>
    /// Loadouts stay visible while it is the local player's turn and are hidden while the opponent
    /// shoots.
    /// </summary>
    public void HideBallContainer()
    {
        SetEditButtonState(true);
        if (!pLocalPlayer.pIsCurrentTurn)
        {
            _LoadOutsUI.Hide();
        }
    }

    /// <summary>
    /// Until the explore tutorial is complete the pause button stays hidden whatever state is asked
    /// for.
    /// </summary>
    public void SetPauseButtonStatus(bool state)
    {
        if (Singleton<TutorialManager>.Instance.IsTutorialComplete("Tutorial_Explore"))
            _PauseButton.SetActive(state);
        else
            _PauseButton.SetActive(false);
    }

    /// <summary>
    /// Shows a chat bubble for the sender using the emoji data entry for the key. Unknown keys,
    /// missing emoji data and types other than Emoji or ChatText do nothing. Each side shows either
    /// the emoji or the text bubble, never both: an emoji sets the sprite to the entry's ID, and
    /// text shows the localized string for that ID.
    /// </summary>
    public void OnPlayerSentMessage(string chatMsgKey, bool isLocal)
    {
        if (SelneRa.EmojiData.pInstance == null)
        {
            return;
        }

        SelneRa.EmojiData.EmojiItem item = SelneRa.EmojiData.pInstance.GetEmojiData(chatMsgKey);

        if (item != null)
        {
            CGWidget messageWidget;
            CGWidget emojiWidget;

            if (isLocal)
            {
                messageWidget = _PlayerChatMessage;
                emojiWidget = _PlayerEmoji;
            }
            else
            {
                messageWidget = _OpponentChatMessage;
                emojiWidget = _OpponentEmoji;
            }

            if (item._Type == SelneRa.ChatType.Emoji)
            {
                messageWidget.gameObject.SetActive(false);
                emojiWidget.gameObject.SetActive(true);
                emojiWidget.PlayAnim("Show");
                emojiWidget._Sprite.spriteName = item._ID;
            }
            else if (item._Type == SelneRa.ChatType.ChatText)
            {
                emojiWidget.gameObject.SetActive(false);
                messageWidget.gameObject.SetActive(true);
                messageWidget.PlayAnim("Show");
                messageWidget.SetText(Localization.Get(item._ID), true);
            }
        }
    }

    /// <summary>
    /// Shows the end-of-match result. It hides the loadouts and top bar, clears every child of the
    /// win/lose panel, then enables the win or lose feedback objects and fires the matching
    /// animator trigger before raising OnMatchFinished.
    /// </summary>
    public void OnMatchEnd(bool isLocalPlayerWon)
    {
        _LoadOutsUI.Hide();
        _ContainerTop.SetActive(false);
        _PanelPlayerWinLoose.SetActive(true);

        for (int i = 0; i < _PanelPlayerWinLoose.transform.childCount; i++)
        {
            _PanelPlayerWinLoose.transform.GetChild(i).gameObject.SetActive(false);
        }

        if (isLocalPlayerWon)
        {
            _Animator.SetTrigger("YouWin");
            for (int i = 0; i < _FeedBackWinChildren.Length; i++)
            {
                _FeedBackWinChildren[i].SetActive(true);
            }
        }
        else
        {
            _Animator.SetTrigger("YouLose");
            for (int i = 0; i < _FeedBackLooseChildren.Length; i++)
            {
                _FeedBackLooseChildren[i].SetActive(true);
            }
        }

        if (OnMatchFinished != null)
        {
            OnMatchFinished(isLocalPlayerWon);
        }
    }

    /// <summary>
    /// Polls the five sliders each frame and reacts only when a value differs from the last one
    /// seen. The wind sliders run from 0 to 1: an angle of 0.25 becomes 90 degrees and keeps the
    /// current force, and a force of 0.5 becomes 18 and keeps the last angle.
    /// </summary>
    public override void Update()
    {
        base.Update();
        if (_SpeedStatSlider.value != mPreviousSpeedValue)
        {
            mPreviousSpeedValue = _SpeedStatSlider.value;
            OnSpeedSliderValueChange();
        }

        if (_CurveStatSlider.value != mPreviousCurveValue)
        {
            mPreviousCurveValue = _CurveStatSlider.value;
            OnCurveSliderValueChange();
        }

        if (_AccuracyStatSlider.value != mPreviousAccuracyValue)
        {
            mPreviousAccuracyValue = _AccuracyStatSlider.value;
            OnAccuracySliderValueChange();
        }

        if (_WindAngleSlider.value != mPreviousWindAngleValue)
        {
            mPreviousWindAngleValue = _WindAngleSlider.value;
            WindManager.Instance.SetWindDirectionAndForce(WindManager.Instance.pWindForce * 2.23694f, _WindAngleSlider.value * 360, WindManager.Instance.pMainCam);
        }

        if (_WindForceSlider.value != mPreviousWindForceValue)
        {
            mPreviousWindForceValue = _WindForceSlider.value;
            WindManager.Instance.SetWindDirectionAndForce(_WindForceSlider.value * 36, WindManager.Instance.pLastWindAngle, WindManager.Instance.pMainCam);
        }
    }

    /// <summary>
    /// Hides the emoji panel and asks for quit confirmation. OnQuit is raised only if the player
    /// confirms.
    /// </summary>
    public void OnBack()
    {
        GuiSingleton<UIEmojiPanel>.Instance.HidePanel();

        Singleton<GuiManager>.Instance.popupPanel.ShowPanel
        (
            Localization.Get("quit_confirmation"),
            HandleBackQuitConfirm,
            true
        );
    }

    public void SetWindPanelState(bool state)
    {
        WindManager.Instance.SetWindPanelState(state);
    }

    /// <summary>
    /// Loads the selected ball's stats at the current ball level into the sliders, scaled from
    /// 0–100 to 0–1 (speed 80 becomes 0.8). Update sees the change on the next frame and pushes it
    /// to AimControlManager. Null or empty IDs are ignored.
    /// </summary>
    public void OnNewBallSelect(string ballID)
    {
        if (!string.IsNullOrEmpty(ballID))
        {
            GameItem ball = SelneRa.SoccerHeroes.Gameplay.Ball.BallSystemManager.GetDataFor(ballID);
            _SpeedStatSlider.value = ball.levels[SelneRa.SoccerHeroes.Gameplay.Ball.BallSystemManager.pCurrentBallLevel].speed / 100f;
            _CurveStatSlider.value = ball.levels[SelneRa.SoccerHeroes.Gameplay.Ball.BallSystemManager.pCurrentBallLevel].curve / 100f;
            _AccuracyStatSlider.value = ball.levels[SelneRa.SoccerHeroes.Gameplay.Ball.BallSystemManager.pCurrentBallLevel].accuracy / 100f;
        }
    }

    /// <summary>
    /// Opens the stats and power-ups panel and notifies aiming. OnDoneEditing is the matching
    /// close.
    /// </summary>
    public void OnEditStatsClick()
    {
        _BallStatsAndPowerups.SetActive(true);
        AimControlManager.OnEditingStats();
    }

    public void OnDoneEditing()
    {
        _BallStatsAndPowerups.SetActive(false);
        AimControlManager.OnClosingStats();
    }

    /// <summary>
    /// The string must be a PowerupType member name; Enum.Parse throws for any other name.
    /// </summary>
    public void OnPowerupSelect(string powerUp)
    {
        PowerupType temp = (PowerupType)System.Enum.Parse(typeof(PowerupType), powerUp);
        PowerupManager.ActivatePowerup(temp, 0, true, false);
    }

    /// <summary>
    /// Hides the turn overlay immediately, but only if the animator's base layer is in the
    /// Transition_In state. Otherwise nothing happens and onHidden is never called.
    /// </summary>
    public void HideTransitionIfOpen(Action onHidden)
    {
        if (_Animator != null)
        {
            if (_Animator.GetCurrentAnimatorStateInfo(0).IsName("Transition_In"))
            {
                ShowTransition(0, false, onHidden);
            }
        }
    }

    /// <summary>
    /// Maps the button name to a defender reaction. Only the first call after InitHud counts. Any
    /// other string still latches and reports NONE.
    /// </summary>
    public void OnDefenderMove(string direction)
    {
        if (mDefenderMoveWasDecided)
        {
            return;
        }

        ReactDirection actionType = ReactDirection.NONE;
        switch (direction)
        {
            case "Right":
                actionType = ReactDirection.RIGHT;
                break;

            case "Left":
                actionType = ReactDirection.LEFT;
                break;

            case "Jump":
                actionType = ReactDirection.UP;
                break;

            case "Forward":
                actionType = ReactDirection.FORWARD;
                break;
        }

        mDefenderMoveWasDecided = true;
        if (OnDefenderMoveChosen != null)
        {
            OnDefenderMoveChosen(actionType);
        }
    }

    /// <summary>
    /// Shows only the first space-separated word of the local display name.
    /// </summary>
    public void SetPlayerName()
    {
        _PlayerInfo._PlayerName.text = UserData.pPlayer.displayName.Split(' ')[0];
        _PlayerInfo._PlayersTurn.text = UserData.pPlayer.displayName.Split(' ')[0];
    }

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Runs on both gaining and losing focus. It hides every goal, miss, time's-up and win/lose
    /// overlay and their children, so a banner interrupted by the pause is not left on screen.
    /// </summary>
    void OnApplicationFocus(bool hasFocus)
    {
        _PanelPlayerWinLoose.SetActive(false);
        _GoalObject.SetActive(false);
        _TimesupGo.SetActive(false);
        _MissObject.SetActive(false);
        for (int i = 0; i < _MissObject.transform.childCount; i++)
        {
            _MissObject.transform.GetChild(i).gameObject.SetActive(false);
        }
        for (int i = 0; i < _GoalObject.transform.childCount; i++)
        {
            _GoalObject.transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    private void InitLoadOuts()
    {
        _LoadOutsUI.Init();
        _LoadOutsUI.Hide();
    }

    /// <summary>
    /// Stops any animator playback and hides the goal and miss banners.
    /// </summary>
    private void ResetGoalAndMiss()
    {
        _Animator.StopPlayback();
        _GoalObject.SetActive(false);
        _MissObject.SetActive(false);
    }

    private void ResetEmojis()
    {
        if (_PlayerEmoji != null)
        {
            _PlayerEmoji.gameObject.SetActive(false);
        }
        if (_PlayerChatMessage != null)
        {
            _PlayerChatMessage.gameObject.SetActive(false);
        }

        if (_OpponentEmoji != null)
        {
            _OpponentEmoji.gameObject.SetActive(false);
        }
        if (_OpponentChatMessage != null)
        {
            _OpponentChatMessage.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hides both feedback rows and makes every slot blank again. The slot container becomes fully
    /// transparent and the default sprite goes back to _DefaultShotColor, which is what
    /// WaitAndSetGoalStatus looks for when choosing the next slot to fill.
    /// </summary>
    private void ResetPlayerShotFeedback()
    {
        _PlayerShotfeedBack._Parent.SetActive(false);
        _OpponentShotfeedBack._Parent.SetActive(false);

        for (int i = 0; i < _PlayerShotfeedBack._TotalShotsForSlowMoTransition.Length; i++)
        {
            _PlayerShotfeedBack._TotalShotsForSlowMoTransition[i].transform.parent.gameObject.SetActive(true);
            _PlayerShotfeedBack._TotalShotsForSlowMoTransition[i].color = new Color(0, 0, 0, 0);
            _PlayerShotfeedBack._DefaultSprites[i].color = _DefaultShotColor;
            _PlayerShotfeedBack._OnGoalRays[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < _OpponentShotfeedBack._TotalShotsForSlowMoTransition.Length; i++)
        {
            _OpponentShotfeedBack._TotalShotsForSlowMoTransition[i].transform.parent.gameObject.SetActive(true);
            _OpponentShotfeedBack._TotalShotsForSlowMoTransition[i].color = new Color(0, 0, 0, 0);
            _OpponentShotfeedBack._DefaultSprites[i].color = _DefaultShotColor;
            _OpponentShotfeedBack._OnGoalRays[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the shooter's feedback row and one banner, with precedence time's-up, then goal, then
    /// miss. The goal banner text is chosen at random from _GoalAlternateStrs, so that array needs
    /// at least one entry. It then restarts the slot-filling sequence with a 0.75 s delay, stopping
    /// any sequence still running.
    /// </summary>
    private void SetTriggerForGoalOrMiss(bool goal, bool localPlayer, bool timerOver)
    {
        UITurnbasedShotfeedBack shotfeedBack = localPlayer ? _PlayerShotfeedBack : _OpponentShotfeedBack;
        shotfeedBack._Parent.SetActive(true);
        _PanelPlayerWinLoose.SetActive(true);

        for (int i = 0; i < _PanelPlayerWinLoose.transform.childCount; i++)
        {
            _PanelPlayerWinLoose.transform.GetChild(i).gameObject.SetActive(false);
        }

        for (int i = 0; i < _FeedBackGoalSuccessChildren.Length; i++)
        {
            _FeedBackGoalSuccessChildren[i].SetActive(false);
        }

        for (int i = 0; i < _FeedBackTimesUpChildren.Length; i++)
        {
            _FeedBackTimesUpChildren[i].SetActive(false);
        }

        if (timerOver)
        {
            _Animator.SetTrigger("TimesUp");
            for (int i = 0; i < _FeedBackTimesUpChildren.Length; i++)
            {
                _FeedBackTimesUpChildren[i].SetActive(true);
            }
        }
        else if (goal)
        {
            _Animator.SetTrigger("Goal");

            for (int i = 0; i < _GoalObject.transform.childCount; i++)
            {
                _GoalObject.transform.GetChild(i).gameObject.SetActive(true);
            }

            int index = UnityEngine.Random.Range(0, _GoalAlternateStrs.Length);
            _lblGoal.text = Localization.Get(_GoalAlternateStrs[index]);

            for (int i = 0; i < _FeedBackGoalSuccessChildren.Length; i++)
            {
                _FeedBackGoalSuccessChildren[i].SetActive(true);
            }
        }
        else
        {
            // Local misses use a random miss string. Opponent misses read "saved" when the goalie
            // stopped the ball and "missed" otherwise.
            if (localPlayer)
            {
                int index = UnityEngine.Random.Range(0, _MissAlternateStrs.Length);
                _LblMissed.text = Localization.Get(_MissAlternateStrs[index]);
            }
            else
            {
                if (_isBallStoppedByGoalie)
                {
                    _LblMissed.text = Localization.Get("saved");
                }
                else
                {
                    _LblMissed.text = Localization.Get("missed");
                }
            }
            for (int i = 0; i < _MissObject.transform.childCount; i++)
            {
                _MissObject.transform.GetChild(i).gameObject.SetActive(true);
            }

            _Animator.SetTrigger("Miss");

            for (int i = 0; i < _FeedBackGoalMissChildren.Length; i++)
            {
                _FeedBackGoalMissChildren[i].SetActive(true);
            }
        }

        if (mGoalStatusCoroutine != null)
        {
            StopCoroutine(mGoalStatusCoroutine);
        }
        mGoalStatusCoroutine = WaitAndSetGoalStatus(goal, localPlayer, shotfeedBack, .75f);
        StartCoroutine(mGoalStatusCoroutine);
    }

    /// <summary>
    /// Plays the turn overlay out and gets the next turn ready. At once it raises
    /// OnTransitionOutStart, hides the emoji panel and resets the countdown ring of whoever now
    /// shoots. It then waits for the length of the "Transition_Out" clip; First throws if the
    /// controller has no clip with that name.
    /// </summary>
    private IEnumerator DisableProFlareCam(bool silent)
    {
        if (OnTransitionOutStart != null)
        {
            OnTransitionOutStart(pLocalPlayer.pIsCurrentTurn);
        }

        if (GuiSingleton<UIEmojiPanel>.HasInstance())
        {
            GuiSingleton<UIEmojiPanel>.Instance.HidePanel();
        }

        float duration = _Animator.runtimeAnimatorController.animationClips.First(x => x.name == "Transition_Out").length;
        if (pLocalPlayer.pIsCurrentTurn)
        {
            _PlayerInfo._RemainingTurnDuration.enabled = true;
            _PlayerInfo._RemainingTurnDuration.fillAmount = 0;
            _PlayerInfo._RemainingTurnDuration.color = _ShotDelayTimerStartColor;
            _OpponentInfo._RemainingTurnDuration.enabled = false;
            _OpponentInfo._RemainingTurnDurationLabel.gameObject.SetActive(false);
        }
        else
        {
            _PlayerInfo._RemainingTurnDurationLabel.gameObject.SetActive(false);
            _PlayerInfo._RemainingTurnDuration.enabled = false;
            _OpponentInfo._RemainingTurnDuration.enabled = true;
            _OpponentInfo._RemainingTurnDuration.fillAmount = 0;
            _OpponentInfo._RemainingTurnDuration.color = _ShotDelayTimerStartColor;
        }

        // After the clip the ball counts as not kicked again, so hand hints may show. Silent
        // calls, used for the tie overlay, stop here.
        yield return new WaitForSeconds(duration);
        _ProFlareCamera.SetActive(false);
        mIsBallKicked = false;

        if (!silent)
        {
            // The AbilityActive cue plays only if some loadout has an ability available and mana
            // is full.
            bool abilityTrigger = false;
            for (int i = 0; i < _LoadOutsUI.pLoadOuts.Length; i++)
            {
                if (_LoadOutsUI.pLoadOuts[i]._isAbilityAvailable)
                {
                    abilityTrigger = true;
                }
            }
            if (abilityTrigger && mIsManaFull)
            {
                _Animator.SetTrigger("AbilityActive");
            }

            if (OnTransitionOutComplete != null)
            {
                OnTransitionOutComplete(pLocalPlayer.pIsCurrentTurn);
            }

            // The emoji button is shown while the opponent takes its turn.
            if (!pLocalPlayer.pIsCurrentTurn)
            {
                _EmojiButton.SetActive(true);
            }

            _isBallStoppedByGoalie = false; // Reset the goalie stop check
        }
    }

    /// <summary>
    /// Looks up the local player once and keeps it for the panel's lifetime. Nothing in this class
    /// clears the cache.
    /// </summary>
    private KOTournamentPlayer pLocalPlayer
    {
        get
        {
            if (mLocalPlayer == null)
            {
                mLocalPlayer = SelneRa.Gameplay.PlayerManager.GetLocalPlayer<KOTournamentPlayer>();
            }

            return mLocalPlayer;
        }
    }

    /// <summary>
    /// First player that is not local. If none is registered yet, Find returns null and the next
    /// access tries again.
    /// </summary>
    private KOTournamentPlayer pOpponentPlayer
    {
        get
        {
            if (mOpponentPlayer == null)
            {
                mOpponentPlayer = SelneRa.Gameplay.PlayerManager.GetPlayersAs<KOTournamentPlayer>().Find(p => !p.IsLocal);
            }

            return mOpponentPlayer;
        }
    }

    /// <summary>
    /// Puts every HUD shot slot on both sides back to the unplayed sprite.
    /// </summary>
    private void SetPlayerShots()
    {
        for (int i = 0; i < _PlayerInfo._TotalShots.Length; i++)
        {
            _PlayerInfo._TotalShots[i]._GoalSprite.gameObject.SetActive(false);
            _PlayerInfo._TotalShots[i]._MissSprite.gameObject.SetActive(false);
            _PlayerInfo._TotalShots[i]._UnShotSprite.gameObject.SetActive(true);
        }
        for (int i = 0; i < _OpponentInfo._TotalShots.Length; i++)
        {
            _OpponentInfo._TotalShots[i]._GoalSprite.gameObject.SetActive(false);
            _OpponentInfo._TotalShots[i]._MissSprite.gameObject.SetActive(false);
            _OpponentInfo._TotalShots[i]._UnShotSprite.gameObject.SetActive(true);
        }
    }

    private void InitPlayersConnectionReachabilityUI()
    {
        _PlayerInfo._PlayerReachability.Init(pLocalPlayer);
        _OpponentInfo._PlayerReachability.Init(pOpponentPlayer);

        if (_NoInternetConnectionIndicator)
        {
            _NoInternetConnectionIndicator.Init(pLocalPlayer);
        }

        if (_WaitingForOpponentIndicator)
        {
            _WaitingForOpponentIndicator.Init(pOpponentPlayer);
        }
    }

    /// <summary>
    /// The local level comes from the user profile. The opponent's level is set later in
    /// SetOpponentName.
    /// </summary>
    private void ResetPlayerInfo()
    {
        _PlayerInfo._PlayerLevel.text = UserData.pPlayer.level.ToString();
        _PlayerInfo._RemainingTurnDuration.fillAmount = 0;
        ResetSelectedPlayersTotalShots(_PlayerInfo);
    }

    private void ResetOpponentInfo()
    {
        _OpponentInfo._RemainingTurnDuration.fillAmount = 0;
        ResetSelectedPlayersTotalShots(_OpponentInfo);
    }

    /// <summary>
    /// Puts every shot slot of one side back to unplayed and restarts its idle animation. It also
    /// re-shows slot parents that a tie-break setup hid and clears the transition row colours and
    /// glows.
    /// </summary>
    private void ResetSelectedPlayersTotalShots(UITurnbasedPlayerInfo selectedPlayer)
    {
        selectedPlayer._RemainingTurnDuration.fillAmount = 0;
        selectedPlayer._ProfilePic.color = Color.white;
        selectedPlayer._CurrentTurnGlow.enabled = false;
        for (int i = 0; i < selectedPlayer._TotalShots.Length; i++)
        {
            selectedPlayer._TotalShots[i]._GoalSprite.transform.parent.gameObject.SetActive(true);
            selectedPlayer._TotalShots[i]._GoalSprite.gameObject.SetActive(false);
            selectedPlayer._TotalShots[i]._MissSprite.gameObject.SetActive(false);
            selectedPlayer._TotalShots[i]._UnShotSprite.gameObject.SetActive(true);
            selectedPlayer._TotalShots[i]._UnShotSprite.PlayDefaultAnim();
            selectedPlayer._TotalShotsForTransition[i].gameObject.SetActive(true);
            selectedPlayer._TotalShotsForTransition[i].color = _DefaultShotColor;
            selectedPlayer._TransitionShotGlows[i].gameObject.SetActive(false);
            selectedPlayer._TotalDefaultshotsForTransition[i].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Shows each feedback slot's default sprite and hides its rays and particles.
    /// </summary>
    private void ResetShotfeedbackInfo()
    {
        for (int i = 0; i < _PlayerShotfeedBack._TotalShotsForSlowMoTransition.Length; i++)
        {
            _PlayerShotfeedBack._DefaultSprites[i].gameObject.SetActive(true);
            _PlayerShotfeedBack._OnGoalRays[i].gameObject.SetActive(false);
            _PlayerShotfeedBack._OnGoalParticles[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < _OpponentShotfeedBack._TotalShotsForSlowMoTransition.Length; i++)
        {
            _OpponentShotfeedBack._DefaultSprites[i].gameObject.SetActive(true);
            _OpponentShotfeedBack._OnGoalRays[i].gameObject.SetActive(false);
            _OpponentShotfeedBack._OnGoalParticles[i].gameObject.SetActive(false);
        }
    }

    private void HandleBackQuitConfirm()
    {
        if (OnQuit != null)
        {
            OnQuit();
        }
    }

    /// <summary>
    /// Waits the delay, then shows or hides the turn overlay and runs the callback. On hide the
    /// callback runs 0.3 s after the out trigger, without waiting for DisableProFlareCam, which
    /// keeps running for the full clip length.
    /// </summary>
    IEnumerator SetActiveTransitionWithDelay(float delay, bool enableTransition, System.Action callBack)
    {
        yield return new WaitForSeconds(delay);
        if (enableTransition)
        {
            if (OnTransitionInStart != null)
            {
                OnTransitionInStart(pLocalPlayer.pIsCurrentTurn);
            }
            _ProFlareCamera.SetActive(true);
            _Animator.SetTrigger("Trans_In");
        }
        else
        {
            _Animator.SetTrigger("Trans_Out");
            StartCoroutine(DisableProFlareCam(false));
            yield return new WaitForSeconds(.3f);
        }

        if (callBack != null)
        {
            callBack();
        }
    }

    /// <summary>
    /// The label shows the 0–1 slider value as a rounded percentage; 0.456 reads "46".
    /// </summary>
    private void OnSpeedSliderValueChange()
    {
        float value = _SpeedStatSlider.value;
        _SpeedSliderValue.text = (value * 100).ToString("0");
        AimControlManager.OnSpeedValueChanged(value);
    }
    private void OnCurveSliderValueChange()
    {
        float value = _CurveStatSlider.value;
        _CurveSliderValue.text = (value * 100).ToString("0");
        AimControlManager.OnCurveSliderValueChange(value);
    }

    /// <summary>
    /// Unlike speed and curve, accuracy is passed on as 0–100. Without a current ball nothing is
    /// updated, and because Update has already stored the value, nothing happens until the slider
    /// moves again.
    /// </summary>
    private void OnAccuracySliderValueChange()
    {
        if (AimControlManager.pCurrentBall != null)
        {
            float value = _AccuracyStatSlider.value;
            _AccuracySliderValue.text = (value * 100).ToString("0");
            float curr = 100f * value;
            AimControlManager.OnAccuracySliderValueChange(curr);
        }
    }

    /// <summary>
    /// Rebuilds a side's marks from the player's recorded sequence, where a value above 0 counts as
    /// a goal. Shots past the number of slots all land on slot 0: with 5 slots, the sixth and later
    /// shots overwrite slot 0. A point sound plays for each shot.
    /// </summary>
    private void RefreshGoalStatus(bool localPlayer)
    {
        UITurnbasedShotfeedBack shotfeedBack = localPlayer ? _PlayerShotfeedBack : _OpponentShotfeedBack;
        KOTournamentPlayer player = localPlayer ? pLocalPlayer : pOpponentPlayer;
        UITurnbasedPlayerInfo selectedPlayer = localPlayer ? _PlayerInfo : _OpponentInfo;

        _TimesupGo.SetActive(false);
        ResetGoalAndMiss();

        if (shotfeedBack != null)
        {
            for (int i = 0; i < player.TotalShots; i++)
            {
                bool goal = (player.ShotScoringSequence[i] > 0);
                int index = (i >= shotfeedBack._TotalShotsForSlowMoTransition.Length) ? 0 : i;

                UISprite shotContainer = shotfeedBack._TotalShotsForSlowMoTransition[index];
                Color goalOrMiss = goal ? _OnGoalColor : _MissedColor;
                shotfeedBack._DefaultSprites[index].color = goalOrMiss;
                shotContainer.color = goalOrMiss;

                AudioGameplayController.pInstance.PlayPointCounterLight(goal);

                shotfeedBack._OnGoalRays[index].gameObject.SetActive(false);
                selectedPlayer._TotalShots[index]._UnShotSprite.gameObject.SetActive(false);
                if (goal)
                {
                    shotfeedBack._OnGoalParticles[index].gameObject.SetActive(true);
                    selectedPlayer._TotalShots[index]._GoalSprite.gameObject.SetActive(true);
                    selectedPlayer._TotalShots[index]._GoalSprite.PlayDefaultAnim();
                }
                else //miss
                {
                    selectedPlayer._TotalShots[index]._MissSprite.gameObject.SetActive(true);
                    selectedPlayer._TotalShots[index]._MissSprite.PlayDefaultAnim();
                }

                Color goalOrMiss2 = goal ? _OnGoalColor : _MissedColor;
                selectedPlayer._TotalShotsForTransition[index].color = goalOrMiss2;
                selectedPlayer._TransitionShotGlows[index].color = goalOrMiss2;
                selectedPlayer._TransitionShotGlows[index].gameObject.SetActive(true);
                selectedPlayer._TotalDefaultshotsForTransition[index].gameObject.SetActive(false);

                shotfeedBack._DefaultSprites[index].spriteName = "Ball";
            }
        }
    }

    /// <summary>
    /// Fills the next feedback slot after a short pause. Slots no longer at the default colour are
    /// treated as already shown and their rays and particles are turned off. The first default slot
    /// is coloured after the delay and gets particles on a goal. For example, with slots 0 and 1
    /// filled, slot 2 is coloured 0.75 s later.
    /// </summary>
    private IEnumerator WaitAndSetGoalStatus(bool goal, bool localPlayer, UITurnbasedShotfeedBack shotfeedBack, float delay)
    {
        for (int i = 0; i < shotfeedBack._TotalShotsForSlowMoTransition.Length; i++)
        {
            if (shotfeedBack._DefaultSprites[i].color == _DefaultShotColor)
            {
                if (delay > 0)
                {
                    yield return new WaitForSeconds(delay);
                }

                UISprite shotContainer = shotfeedBack._TotalShotsForSlowMoTransition[i];
                Color goalOrMiss = goal ? _OnGoalColor : _MissedColor;
                shotfeedBack._DefaultSprites[i].color = goalOrMiss;
                shotContainer.color = goalOrMiss;

                AudioGameplayController.pInstance.PlayPointCounterLight(goal);

                shotfeedBack._OnGoalRays[i].gameObject.SetActive(false);
                if (goal)
                {
                    shotfeedBack._OnGoalParticles[i].gameObject.SetActive(true);
                }

                break;
            }
            else
            {
                shotfeedBack._OnGoalRays[i].gameObject.SetActive(false);
                shotfeedBack._OnGoalParticles[i].gameObject.SetActive(false);
            }
        }

        // The wait and OnShotfeedbackAnimOut happen even if every slot was already filled. A zero
        // delay skips both.
        if (delay > 0)
        {
            yield return new WaitForSeconds(_ShotfeedbackWaitDelay);

            if (OnShotfeedbackAnimOut != null)
            {
                OnShotfeedbackAnimOut(localPlayer);
            }
        }
    }

    private void DisableContainers()
    {
        _BallStatsAndPowerups.gameObject.SetActive(false);
    }

    /// <summary>
    /// Reacts to mana updates. The bar-fill sound plays only on a rising edge of either flag. The
    /// ability cue changes only when the primary flag flips. For example, from the initial full
    /// state, (false, false) plays no sound and fires AbilityClicked; a later (true, false) plays
    /// the sound and fires AbilityActive. Both cues need some loadout with an available ability.
    /// </summary>
    private void OnManaFullOrLow(bool isManaFull, bool isManaFullSecondary)
    {
        if (barFillSFX != null)
        {
            if ((isManaFull && mIsManaFull != isManaFull) || (isManaFullSecondary && mIsManaFullSecondary != isManaFullSecondary))
            {
                SelneRa.AudioController.PlaySFX(barFillSFX, "SFX", false, 1f);
            }
        }

        // The secondary flag is stored before the early return so its edge detection stays current
        // even when the primary flag did not change.
        mIsManaFullSecondary = isManaFullSecondary;
        if (mIsManaFull == isManaFull)
        {
            return;
        }

        mIsManaFull = isManaFull;
        bool abilityTrigger = false;
        for (int i = 0; i < _LoadOutsUI.pLoadOuts.Length; i++)
        {
            if (_LoadOutsUI.pLoadOuts[i]._isAbilityAvailable)
            {
                abilityTrigger = true;
            }
        }
        if (abilityTrigger)
        {
            if (isManaFull)
            {
                _Animator.SetTrigger("AbilityActive");
            }
            else
            {
                _Animator.SetTrigger("AbilityClicked");
            }
        }
    }

    private void SetEditButtonState(bool state)
    {
        state = state && (PlayerPrefs.GetInt("Show_Pvp_Stats", 0) > 0);
        _EditStats.SetActive(false);
    }

    /// <summary>
    /// Prepares one side for a tie-break. Only the first HUD slot stays, as unplayed, while the
    /// transition row and both feedback rows keep only their middle slot, at index ceil(n / 2) - 1;
    /// with 5 slots that is index 2. Both feedback rows are reset on each call, using the middle
    /// index of the side passed in.
    /// </summary>
    private void ImplDoSetupForMatchTied(UITurnbasedPlayerInfo selectedPlayer)
    {
        selectedPlayer._RemainingTurnDuration.fillAmount = 0;
        selectedPlayer._CurrentTurnGlow.enabled = false;

        for (int i = 0; i < selectedPlayer._TotalShots.Length; i++)
        {
            if (i == 0)
            {
                selectedPlayer._TotalShots[i]._GoalSprite.transform.parent.gameObject.SetActive(true);
                selectedPlayer._TotalShots[i]._GoalSprite.gameObject.SetActive(false);
                selectedPlayer._TotalShots[i]._MissSprite.gameObject.SetActive(false);
                selectedPlayer._TotalShots[i]._UnShotSprite.gameObject.SetActive(true);
                selectedPlayer._TotalShots[i]._UnShotSprite.PlayDefaultAnim();
            }
            else
            {
                selectedPlayer._TotalShots[i]._GoalSprite.transform.parent.gameObject.SetActive(false);
                selectedPlayer._TotalShots[i]._GoalSprite.gameObject.SetActive(false);
                selectedPlayer._TotalShots[i]._MissSprite.gameObject.SetActive(false);
                selectedPlayer._TotalShots[i]._UnShotSprite.gameObject.SetActive(false);
                selectedPlayer._TotalShots[i]._UnShotSprite.PlayDefaultAnim();
            }

            if (i == Mathf.CeilToInt(selectedPlayer._TotalShots.Length / 2f) - 1)
            {
                selectedPlayer._TotalShotsForTransition[i].gameObject.SetActive(true);
                selectedPlayer._TotalShotsForTransition[i].color = _DefaultShotColor;
                selectedPlayer._TransitionShotGlows[i].gameObject.SetActive(false);
                selectedPlayer._TotalDefaultshotsForTransition[i].gameObject.SetActive(true);
            }
            else
            {
                selectedPlayer._TotalShotsForTransition[i].gameObject.SetActive(false);
                selectedPlayer._TotalShotsForTransition[i].color = _DefaultShotColor;
                selectedPlayer._TransitionShotGlows[i].gameObject.SetActive(false);
                selectedPlayer._TotalDefaultshotsForTransition[i].gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < _PlayerShotfeedBack._TotalShotsForSlowMoTransition.Length; i++)
        {
            if (i == Mathf.CeilToInt(selectedPlayer._TotalShots.Length / 2f) - 1)
            {
                _PlayerShotfeedBack._TotalShotsForSlowMoTransition[i].transform.parent.gameObject.SetActive(true);
                _PlayerShotfeedBack._TotalShotsForSlowMoTransition[i].color = new Color(0, 0, 0, 0);
                _PlayerShotfeedBack._DefaultSprites[i].color = _DefaultShotColor;
                _PlayerShotfeedBack._OnGoalRays[i].gameObject.SetActive(false);
            }
            else
            {
                _PlayerShotfeedBack._TotalShotsForSlowMoTransition[i].transform.parent.gameObject.SetActive(false);
            }
        }
        for (int i = 0; i < _OpponentShotfeedBack._TotalShotsForSlowMoTransition.Length; i++)
        {
            if (i == Mathf.CeilToInt(selectedPlayer._TotalShots.Length / 2f) - 1)
            {
                _OpponentShotfeedBack._TotalShotsForSlowMoTransition[i].transform.parent.gameObject.SetActive(true);
                _OpponentShotfeedBack._TotalShotsForSlowMoTransition[i].color = new Color(0, 0, 0, 0);
                _OpponentShotfeedBack._DefaultSprites[i].color = _DefaultShotColor;
                _OpponentShotfeedBack._OnGoalRays[i].gameObject.SetActive(false);
            }
            else
            {
                _OpponentShotfeedBack._TotalShotsForSlowMoTransition[i].transform.parent.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Requests both flags by country ID. The user-data flag (true for local, false for opponent)
    /// tells OnFlagLoaded which texture to set.
    /// </summary>
    private void LoadFlags()
    {
        SelneRa.ResourceManager.Load("countryflags/" + UserData.GetCountryGS(), OnFlagLoaded, SelneRa.ResourceManager.ResourceType.Object, true);
        SelneRa.ResourceManager.Load("countryflags/" + pOpponentPlayer.CountryID, OnFlagLoaded, SelneRa.ResourceManager.ResourceType.Object, false);
    }

    /// <summary>
    /// Only successful loads are applied. Other events are ignored, and a loaded object that is not
    /// a Texture leaves the flag with no texture.
    /// </summary>
    private void OnFlagLoaded(ResourceEvent inEvent, string inPath, System.Object inObject, System.Object inUserData)
    {
        switch (inEvent)
        {
            case ResourceEvent.COMPLETE:
                if ((bool)inUserData)
                {
                    _PlayerInfo._FlagTexture.mainTexture = inObject as Texture;
                }
                else
                {
                    _OpponentInfo._FlagTexture.mainTexture = inObject as Texture;
                }
                break;
        }
    }

	/// <summary>
	/// Runs when the kick impact is applied. It shows the emoji button and deactivates the whole
	/// loadout object, rather than calling its Hide.
	/// </summary>
	private void OnBallKick(Vector3 pos)
	{
		if (_EmojiButton != null) 
		{
			_EmojiButton.SetActive (true);
		}
		if (_LoadOutsUI != null) 
		{
			_LoadOutsUI.gameObject.SetActive (false);
		} 
	}
}

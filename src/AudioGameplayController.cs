/*
 * Plays match sound effects and voice lines through AudioController in response to gameplay
 * events, and exposes a static instance so other code can call its public methods. Start hooks the
 * kick, bounce, goal, miss and card-selection events, and waits frame by frame for any manager
 * that does not exist yet. Rain and wind loops keep their AudioSource so that the end of a turn (a
 * goal or a miss) can fade them out by coroutine. mIsTurnOver links kicks to aiming: a kick
 * re-arms it and the next aim start uses it up, so the aim cue plays once per turn. Each sound's
 * volume comes from an inspector slider in the range 0 to 1.
 */
using UnityEngine;
using SelneRa;
using TalmeVia.GamePlay.AimControlSystem;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Handles playing of the audio during the match.
/// </summary>

public class AudioGameplayController : MonoBehaviour
{
    #region CONSTANTS

    public const string _BallFly = "SFX_Universal_Object_BallFlies_PlayerOrOpponent_01";
    public const string _OpponentScoreGoal = "SFX_Universal_Object_BallInGoal_OpponentScores_01";
    public const string _PlayerScoreGoal = "SFX_Universal_Object_BallInGoal_PlayerScores_01";
    public const string _BallKick = "SFX_Universal_Object_BallKick_PlayerOrOpponent_01";
    public const string _BallMiss = "SFX_Universal_Object_BallMiss_01";
    public const string _CameraPan = "SFX_Universal_UI_Camera_PanOutDuringPlayerShot_01";

    public const string _DeflateBall = "SFX_Universal_UI_DefendingPowerup_DeflateBall_01";
    public const string _Rain = "SFX_Universal_UI_DefendingPowerup_Rain_01";
    public const string _Defender = "SFX_Universal_UI_DefendingPowerup_Wall_01";
    public const string _Wind = "SFX_Universal_UI_DefendingPowerup_Wind_01";

    public const string _PlayerAimShot = "SFX_Universal_UI_LineUpShot_Player_01";

    public const string _MainScreenLoaded = "SFX_Universal_UI_MainMenu_EnterMenu_01";
    public const string _LightGreen = "SFX_Universal_UI_PointCounter_GreenPoint_01";
    public const string _LightRed = "SFX_Universal_UI_PointCounter_RedNoPoint_01";

    public const string _TimerCountDown = "SFX_Universal_UI_Timer_Countdown_01";
    public const string _TimeOut = "SFX_Universal_UI_Timer_TimesUp_01";
    public const string _PlayerTurnFinalRound = "SFX_Universal_Ambience_PlayersTurn_FinalRound_01";

    public const string _YouWin = "SFX_Universal_UI_MatchEnd_PlayerWins_01";

    public const string _YouWinStreet = "SFX_Street_UI_MatchEnd_PlayerWins_01";
    public const string _YouWinStadium = "SFX_NationalStadium_UI_MatchEnd_PlayerWins_01";
        
    public const string _YouLoose = "SFX_Universal_UI_MatchEnd_OpponentWins_01";

    public const string _HitGoalPost = "Hits-The-Bar-1";
    public const string _GetReady = "Get-Ready";
    #endregion

    #region EDITOR FIELDS

    /// <summary>
    /// Per-sound volumes set in the inspector and passed as the volume argument of each PlaySFX
    /// call. _BallBounceVolume applies to every clip in _BallBounce, and _OpponentAimShotVolume to
    /// every clip in _OpponentAimShot.
    /// </summary>
    [Range(0.0f, 1.0f)] public float _BallBounceVolume;
    [Range(0.0f, 1.0f)] public float _BallFlyVolume;
    [Range(0.0f, 1.0f)] public float _OpponentScoreGoalVolume;
    [Range(0.0f, 1.0f)] public float _PlayerScoreGoalVolume;
    [Range(0.0f, 1.0f)] public float _BallKickVolume;
    [Range(0.0f, 1.0f)] public float _BallMissVolume;
    [Range(0.0f, 1.0f)] public float _CameraPanVolume;

    [Range(0.0f, 1.0f)] public float _DeflateBallVolume;
    [Range(0.0f, 1.0f)] public float _RainVolume;
    [Range(0.0f, 1.0f)] public float _DefenderVolume;
    [Range(0.0f, 1.0f)] public float _WindVolume;

    [Range(0.0f, 1.0f)] public float _OpponentAimShotVolume;
    [Range(0.0f, 1.0f)] public float _PlayerAimShotVolume;

    [Range(0.0f, 1.0f)] public float _MainScreenLoadedVolume;
    [Range(0.0f, 1.0f)] public float _LightGreenVolume;
    [Range(0.0f, 1.0f)] public float _LightRedVolume;

    [Range(0.0f, 1.0f)] public float _TimerCountDownVolume;
    [Range(0.0f, 1.0f)] public float _TimeOutVolume;
    [Range(0.0f, 1.0f)] public float _PlayerTurnFinalRoundVolume;

    [Range(0.0f, 1.0f)] public float _YouWinVolume;
    [Range(0.0f, 1.0f)] public float _YouWinStreetVolume;
    [Range(0.0f, 1.0f)] public float _YouWinStadiumVolume;
    [Range(0.0f, 1.0f)] public float _YouLooseVolume;

    [Range(0.0f, 1.0f)] public float _HitGoalPostVolume;
    [Range(0.0f, 1.0f)] public float _GetReadyVolume;


    /// <summary>
    /// Variant pools from which OnBallBounce and OnAimShot pick at random. The index range comes
    /// from Length, so adding entries needs no code change.
    /// </summary>
    public static readonly string[] _BallBounce = new string[] { "SFX_Universal_Object_Ball_BounceOnGrass_01", "SFX_Universal_Object_Ball_BounceOnGrass_02", "SFX_Universal_Object_Ball_BounceOnGrass_03", "SFX_Universal_Object_Ball_BounceOnGrass_04", "SFX_Universal_Object_Ball_BounceOnGrass_05" };
    public static readonly string[] _OpponentAimShot = new string[] { "SFX_Universal_UI_LineUpShot_Opponent_01", "SFX_Universal_UI_LineUpShot_Opponent_02", "SFX_Universal_UI_LineUpShot_Opponent_03" };

    /// <summary>
    /// Holds the AudioSource that carries the background music. PlayBackGroundMusic and
    /// StopBackgroundMusic tween its volume rather than starting or stopping playback.
    /// </summary>
    public GameObject _BackGroundMusicObj;

    #endregion

    #region PRIVATE FIELDS

    /// <summary>
    /// Set in Awake; if several instances exist, pInstance returns the one that woke last.
    /// </summary>
    private static AudioGameplayController mInstance;

    /// <summary>
    /// Starts true so the first aim of the match can play its cue. OnBallKick sets it to true and
    /// OnAimShot clears it when a cue starts.
    /// </summary>
    private bool mIsTurnOver = true;
    /// <summary>
    /// Name of the opponent line-up clip chosen last, kept so that the stop branch of OnAimShot can
    /// stop that exact clip.
    /// </summary>
    private string mCurrentOpponentAimShotAudioClip;
    /// <summary>
    /// Sources returned by the looping PlaySFX calls; HandleTurnEnd fades whichever of them is
    /// non-null.
    /// </summary>
    private AudioSource mRainAudioSource;
    private AudioSource mWindAudioSource;

    /// <summary>
    /// Used by the rain fade, so starting a rain fade stops any earlier rain fade in progress.
    /// </summary>
    private IEnumerator mCurrentAudioSourceCouroutine;
    /// <summary>
    /// Wind fade coroutine, kept so that a new wind fade can stop the one before it.
    /// </summary>
    private IEnumerator mWindFadeCoroutine;

    #endregion

    #region GETTERS/SETTERS

    public static AudioGameplayController pInstance { get { return mInstance; } }

    #endregion

    #region MONOBEHAVIOUR FUNCTIONS

    /// <summary>
    /// Assigned in Awake so that other objects' Start methods in the same scene load can already
    /// reach it through pInstance.
    /// </summary>
    private void Awake()
    {
        mInstance = this;
    }

    private void Start()
    {
        // If the aim manager already exists, the kick handler events are hooked now; otherwise
        // InitializeAimController polls until it appears. OnKickImpactApplied gets two handlers,
        // so each kick plays both the fly sound and the kick sound.
        if (AimControlManager.Instance != null)
        {
            AimControlManager.Instance._MatchLogic.scenarioLogic.pKickHandler.OnBallBounce += OnBallBounce;
            AimControlManager.Instance._MatchLogic.scenarioLogic.pKickHandler.OnKickImpactApplied += OnBallFly;
            AimControlManager.Instance._MatchLogic.scenarioLogic.pKickHandler.OnKickImpactApplied += OnBallKick;
        }
        else
        {
            StartCoroutine(InitializeAimController());
        }

        // Same now-or-poll pattern for power-up card selection.
        if (AudibleManager.Instance != null)
        {
            AudibleManager.Instance.OnAudibleCardSelected += OnAudibleCardSelected;
        }
        else
        {
            StartCoroutine(InitializeAudibleManager());
        }

        // The goal outcome events are static, so no instance check is needed here.
        Goal.OnGoal += OnScoreGoal;
        Goal.OnMiss += OnBallMiss;

        UiMainMenu.AddListener(OnMainSceneLoaded);
    }

    #endregion

    #region PUBLIC FUNCTIONS

    /// <summary>
    /// Stops whichever of the four match-end stingers is still playing. Each one is checked first,
    /// so Stop is called only on sounds that are playing.
    /// </summary>
    public void OnMatchWinLose()
    {
        if (AudioController.IsPlayingSound(_YouWin))
        {
            AudioController.Stop(_YouWin);
        }

        if (AudioController.IsPlayingSound(_YouLoose))
        {
            AudioController.Stop(_YouLoose);
        }
        if (AudioController.IsPlayingSound(_YouWinStreet))
        {
            AudioController.Stop(_YouWinStreet);
        }
        if (AudioController.IsPlayingSound(_YouWinStadium))
        {
            AudioController.Stop(_YouWinStadium);
        }
    }

    public void PlayWinLooseSound(bool isWin)
    {
        // Clears every other effect in the SFX category first, so the end-of-match sounds are not
        // mixed with gameplay sounds. The stingers are then started in that same category.
        AudioController.StopCategory("SFX");
        if (isWin)
        {
            AudioController.PlaySFX(_YouWin, false, "SFX", _YouWinVolume, 1f, 0f);
            // A win layers the universal stinger with a stage-specific one: Street and
            // CityPlayground get the street variant, and every other stage gets the stadium
            // variant.
            if(StageManager.currentStage== Stage.Street || StageManager.currentStage == Stage.CityPlayground)
            {
                AudioController.PlaySFX(_YouWinStreet, false, "SFX", _YouWinStreetVolume, 1f, 0f);
            }
            else
            {
                AudioController.PlaySFX(_YouWinStadium, false, "SFX", _YouWinStadiumVolume, 1f, 0f);
            }
            // The voice line goes to the VO category, which the StopCategory call above does not
            // touch.
            AudioController.PlayVO(Sounds.MatchWonVOs, false, "VO", 1f, 1f);            
        }
        else
        {
            AudioController.PlayVO(Sounds.MatchLoseVOs, false, "VO", 1f, 1f);
        }
    }

    #endregion

    #region PRIVATE FUNCTIONS

    private void OnMainSceneLoaded()
    {
        GuiSingleton<UiMainMenu>.Instance.OnScreenLoaded += OnScreenLoaded;
    }


    /// <summary>
    /// Shared end-of-turn cleanup for goals and misses. It fades out any stored rain or wind loop
    /// and stops the countdown tick.
    /// </summary>
    private void HandleTurnEnd()
    {
        if (mRainAudioSource != null) { OnRainEnd(); }
        if (mWindAudioSource != null) { OnWindEnd(); }

        if (AudioController.IsPlayingSound(_TimerCountDown))
        {
            AudioController.Stop(_TimerCountDown);
        }
    }

    /// <summary>
    /// A null card type plays nothing. Both wind cards share one loop, and all five defender cards
    /// share one sound. Card types not listed here play nothing.
    /// </summary>
    private void OnAudibleCardSelected(AudibleManager.AudibleType? audibleType)
    {
        if (audibleType != null)
        {
            switch (audibleType.Value)
            {
                case AudibleManager.AudibleType.Rain:
                    OnRainStart();
                    break;
                case AudibleManager.AudibleType.DeflateBall:
                    OnDeflateBall();
                    break;
                case AudibleManager.AudibleType.ReverseWind:
                    OnWindStart();
                    break;
                case AudibleManager.AudibleType.StrongerWind:
                    OnWindStart();
                    break;
                    
                case AudibleManager.AudibleType.Approach:
                    OnDefenderStart();
                    break;
                case AudibleManager.AudibleType.Wall:
                    OnDefenderStart();
                    break;
                case AudibleManager.AudibleType.Guard:
                    OnDefenderStart();
                    break;
                case AudibleManager.AudibleType.Runner:
                    OnDefenderStart();
                    break;
                case AudibleManager.AudibleType.Goalie:
                    OnDefenderStart();
                    break;
            }
        }
    }

    private void OnBallBounce()
    {
        // Random.Range with int arguments leaves out the upper bound, so with five clips the index
        // runs from 0 to 4.
        AudioController.PlaySFX(_BallBounce[UnityEngine.Random.Range(0, _BallBounce.Length)], false, "SFX", _BallBounceVolume, 1f, 0f);
    }

    private void OnBallFly(Vector3 pos)
    {
        AudioController.PlaySFX(_BallFly, false, "SFX", _BallFlyVolume, 1f, 0f);
    }

    private void OnScoreGoal(Rigidbody rb)
    {
        // IsMyTurn is always true outside the two turn-based match types, so in those other
        // matches every goal plays the player-score sound.
        if(!IsMyTurn())
        {
            AudioController.PlaySFX(_OpponentScoreGoal, false, "SFX", _OpponentScoreGoalVolume, 1f, 0f);
        }
        else
        {
            AudioController.PlaySFX(_PlayerScoreGoal, false, "SFX", _PlayerScoreGoalVolume, 1f, 0f);
        }

        HandleTurnEnd();
    }

    private void OnBallKick(Vector3 pos)
    {
        // The plain kick sound is skipped while a power-up is active.
        if(!PowerupManager.Instance.IsPowerActive())
        {
            AudioController.PlaySFX(_BallKick, false, "SFX", _BallKickVolume, 1f, 0f);
        }

        // A kick ends the final-round ambience and re-arms the aim cue for the next turn.
        if (AudioController.IsPlayingSound(_PlayerTurnFinalRound))
        {
            AudioController.Stop(_PlayerTurnFinalRound);
        }
        mIsTurnOver = true;
    }

    private void OnBallMiss()
    {
        AudioController.PlaySFX(_BallMiss, false, "SFX", _BallMissVolume, 1f, 0f);

        HandleTurnEnd();
    }

    private void OnDeflateBall()
    {
        // Not restarted if it is already playing, so repeated selections do not stack.
        if (!AudioController.IsPlayingSound(_DeflateBall))
        {
            AudioController.PlaySFX(_DeflateBall, false, "SFX", _DeflateBallVolume, 1f, 0f);
        }
    }

    private void OnRainStart()
    {
        if (!AudioController.IsPlayingSound(_Rain))
        {
            // Loops until OnRainEnd fades it out. If rain is already playing, the source stored
            // earlier stays in place.
            mRainAudioSource = AudioController.PlaySFX(_Rain, true, "SFX", _RainVolume, 1f, 0f);
        }
    }

    private void OnRainEnd()
    {
        // Stops an earlier rain fade first, so two coroutines do not write the same volume each
        // frame.
        if (mCurrentAudioSourceCouroutine != null)
            StopCoroutine(mCurrentAudioSourceCouroutine);

        if (mRainAudioSource != null)
        {
            // Fades over one second. StopAudioSourceSmoothly also stops the clip in
            // AudioController when the fade finishes.
            mCurrentAudioSourceCouroutine = StopAudioSourceSmoothly(mRainAudioSource, 1.0f);
            StartCoroutine(mCurrentAudioSourceCouroutine);
        }
    }

    private void OnWindStart()
    {
        if (!AudioController.IsPlayingSound(_Wind))
        {
            // Loops like rain, and is stored so OnWindEnd can fade it.
            mWindAudioSource = AudioController.PlaySFX(_Wind, true, "SFX", _WindVolume, 1f, 0f);
        }
    }

    private void OnWindEnd()
    {
        // Uses its own fade slot, so a running rain fade is not cancelled here.
        if (mWindFadeCoroutine != null)
            StopCoroutine(mWindFadeCoroutine);

        if (mWindAudioSource != null)
        {
            mWindFadeCoroutine = StopAudioSourceSmoothly(mWindAudioSource, 1.0f);
            StartCoroutine(mWindFadeCoroutine);
        }
    }

    private void OnDefenderStart()
    {
        // The overlap guard means several defender cards in a row play the sound only once while
        // it lasts.
        if (!AudioController.IsPlayingSound(_Defender))
        {
            AudioController.PlaySFX(_Defender, false, "SFX", _DefenderVolume, 1f, 0f);
        }
    }

    private void OnScreenLoaded(UiMainMenu.MainScreenType type)
    {
    }

    public void PlayPointCounterLight(bool isGoal)
    {
        if(isGoal)
        {
            AudioController.PlaySFX(_LightGreen, false, "SFX", _LightGreenVolume, 1f, 0f);
        }
        else
        {
            AudioController.PlaySFX(_LightRed, false, "SFX", _LightRedVolume, 1f, 0f);
        }
    }

    public void OnAimShot(bool isAiming)
    {
        // A false argument stops both the player and the opponent line-up cues.
        if (!isAiming)
        {
            // Stop
            if (AudioController.IsPlayingSound(_PlayerAimShot))
            {
                AudioController.Stop(_PlayerAimShot);
            }
            if(mCurrentOpponentAimShotAudioClip != null && AudioController.IsPlayingSound(mCurrentOpponentAimShotAudioClip))
            {
                AudioController.Stop(mCurrentOpponentAimShotAudioClip);
            }
        }
        else
        {
            // Start
            if (IsMyTurn())
            {
                // The player cue also needs mIsTurnOver, so it plays at most once between kicks,
                // even if aiming starts again.
                if (!AudioController.IsPlayingSound(_PlayerAimShot) && mIsTurnOver)
                {
                    mIsTurnOver = false;
                    AudioController.PlaySFX(_PlayerAimShot, false, "SFX", _PlayerAimShotVolume, 1f, 0f);
                }
            }
            else
            {
                // A clip name must exist before IsPlayingSound can be checked below. The clip that
                // actually plays is picked again just before PlaySFX.
                if (mCurrentOpponentAimShotAudioClip == null)
                {
                    mCurrentOpponentAimShotAudioClip = _OpponentAimShot[UnityEngine.Random.Range(0, _OpponentAimShot.Length)];
                }
                // Same once-per-turn gate as the player cue.
                if(!AudioController.IsPlayingSound(mCurrentOpponentAimShotAudioClip) && mIsTurnOver)
                {
                    mIsTurnOver = false;
                    mCurrentOpponentAimShotAudioClip = _OpponentAimShot[UnityEngine.Random.Range(0, _OpponentAimShot.Length)];
                    AudioController.PlaySFX(mCurrentOpponentAimShotAudioClip, false, "SFX", _OpponentAimShotVolume, 1f, 0f);
                }
            }
        }
    }

    /// <summary>
    /// The countdown starts once percentAmount is 0.5 or below, and the times-up sound once it is
    /// 0.01 or below; zero and negative values play nothing. For example, 0.3 starts only the
    /// countdown, while 0.005 falls in both ranges. Neither sound restarts if it is already
    /// playing.
    /// </summary>
    public void OnTimerShot(float percentAmount, bool mSetDuration)
    {
        if (!mSetDuration)
        {
            // Stop
            if (AudioController.IsPlayingSound(_TimerCountDown))
            {
                AudioController.Stop(_TimerCountDown);
            }
        }
        else
        {
            // Start
            if (percentAmount <= 0.50f && percentAmount > 0.00f)
            {
                if(!AudioController.IsPlayingSound(_TimerCountDown))
                    AudioController.PlaySFX(_TimerCountDown, false, "SFX", _TimerCountDownVolume, 1f, 0f);
            }
            if (percentAmount <= 0.01f && percentAmount > 0.00f)
            {
                if(!AudioController.IsPlayingSound(_TimeOut))
                    AudioController.PlaySFX(_TimeOut, false, "SFX", _TimeOutVolume, 1f, 0f);
            }
        }
    }

    public void OnCameraPan()
    {
        AudioController.PlaySFX(_CameraPan, false, "SFX", _CameraPanVolume, 1f, 0f);
    }

    public void PlayGetReady()
    {
        AudioController.PlaySFX(_GetReady, false, "SFX", _GetReadyVolume, 1f, 0f);
    }

    public void OnCameraAnimComplete(int turnNo)
    {
        // Only turns numbered 8 and above play the final-round ambience; turn 7 or lower returns
        // early.
        if (turnNo < 8) { return; }
        AudioController.PlaySFX(_PlayerTurnFinalRound, false, "SFX", _PlayerTurnFinalRoundVolume, 1f, 0f);
    }



    private bool IsMyTurn()
    {
        bool isMyTurn = false;
        // Only the two turn-based match types check the local player's turn flag. Every other
        // match type counts as the local player's turn.
        if (StageManager.CurrentMatchType == MatchData.Type.TurnBasedMultiplayer || StageManager.CurrentMatchType == MatchData.Type.TurnbasedTargetShooting)
            isMyTurn = SelneRa.Gameplay.PlayerManager.GetLocalPlayer<KOTournamentPlayer>().pIsCurrentTurn;
        else isMyTurn = true;

        return isMyTurn;
    }



    public void PlayBackGroundMusic()
    {
        if (_BackGroundMusicObj == null || _BackGroundMusicObj.GetComponent<AudioSource>() == null)
            return;

        // Fades in only from a volume of exactly zero. It does nothing while music is audible, or
        // while a StopBackgroundMusic fade has not yet reached zero.
        if (_BackGroundMusicObj.GetComponent<AudioSource>().volume != 0.0f)
            return;

        if (AudioController.MusicMuted)
            return;

        // Tweens the source volume to 0.25 over one second.
        TweenVolume.Begin(_BackGroundMusicObj, 1f, 0.25f);
    }

    public void StopBackgroundMusic()
    {
        if (_BackGroundMusicObj != null)
        {
            // Fades to zero over 0.3 seconds, which lets a later PlayBackGroundMusic pass its
            // zero-volume check.
            TweenVolume.Begin(_BackGroundMusicObj, 0.3f, 0f);
        }
    }
    #endregion

    #region COROUTINES

    /// <summary>
    /// Polls once per frame until the aim manager exists, then hooks the same three handlers as
    /// Start. It has no timeout, so it keeps running for as long as the manager is absent.
    /// </summary>
    private IEnumerator InitializeAimController()
    {
        while (true)
        {
            if (AimControlManager.Instance != null) { break; }
            yield return null;
        }

        AimControlManager.Instance._MatchLogic.scenarioLogic.pKickHandler.OnBallBounce += OnBallBounce;
        AimControlManager.Instance._MatchLogic.scenarioLogic.pKickHandler.OnKickImpactApplied += OnBallFly;
        AimControlManager.Instance._MatchLogic.scenarioLogic.pKickHandler.OnKickImpactApplied += OnBallKick;
    }

    /// <summary>
    /// Same polling as InitializeAimController, this time for the card-selection event.
    /// </summary>
    IEnumerator InitializeAudibleManager()
    {
        while (true)
        {
            if (AudibleManager.Instance != null) { break; }
            yield return null;
        }

        AudibleManager.Instance.OnAudibleCardSelected += OnAudibleCardSelected;
    }

    IEnumerator StartAudioSourceSmoothly(AudioSource aS, float fadeTime)
    {
        float speed = 1 / fadeTime;
        float currentTime = 0;
        float currentVolume = aS.volume;
        while (currentTime <= fadeTime && aS != null)
        {
            currentTime += Time.deltaTime;
            aS.volume = Mathf.Lerp(currentVolume, 1f, currentTime * speed);
            yield return null;
        }

        aS = null;
    }
    /// <summary>
    /// Lerps the volume from its starting value to 0 over fadeTime seconds. The speed value turns
    /// elapsed time into a factor that Mathf.Lerp clamps to 0..1. Example: with fadeTime 1 and a
    /// start volume of 0.8, the volume is 0.6 after 0.25 s and 0 once a second has passed.
    /// </summary>
    IEnumerator StopAudioSourceSmoothly(AudioSource aS, float fadeTime)
    {
        float speed = 1 / fadeTime;
        float currentTime = 0;
        float currentVolume = aS.volume;
        while (currentTime <= fadeTime && aS != null)
        {
            currentTime += Time.deltaTime;
            aS.volume = Mathf.Lerp(currentVolume, 0.0f, currentTime * speed);
            yield return null;
        }

        // After the fade, stops the clip by name in AudioController, so the silent loop does not
        // keep playing.
        if(aS.clip != null)
        {
            SelneRa.AudioController.Stop(aS.clip.name);
        }
        
        aS = null;
        // Clears the rain fade slot so the next OnRainEnd does not stop a finished coroutine; a
        // wind fade ending clears it as well.
        mCurrentAudioSourceCouroutine = null;
    }
    #endregion
}

/*
 * Runs a two-player, turn-based penalty-kick match over Photon room properties, with a bot
 * opponent driven entirely on the local client. After matchmaking, OnMatchCreated subscribes the
 * players and has the master client allocate a block of scene view IDs. Every client caches that
 * block from a room property, and once both players hold IDs the first turn is decided. Each turn
 * then runs through WaitAndRequestForControl (ownership, scenario load, waiting for defenders),
 * the scenario start, the approach, the kick and the shot end, while room property keys tell the
 * passive side what the kicker did. OnFinishedTurn runs once per turn and either decides the next
 * turn, shows a tie, or ends the match. The kicker's follow shot is a small camera state machine
 * over a Cinemachine virtual camera, advanced in LateUpdate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SelneRa;
using SelneRa.Gameplay;
using SelneRa.Gameplay.SpectatorCamera;
using SelneRa.Networking;
using Cinemachine;
using ExitGames.Client.Photon;
using BRADADEX;
using BRADADEX.Webservice;
using BRADADEX.WebService;
using TalmeVia.GamePlay.AimControlSystem;
using TalmeVia.GamePlay.BotLogic.KickData;
using TalmeVia.GamePlay.RecapCapture;
using TalmeVia.GamePlay.Transition;
using UnityEngine;

namespace TalmeVia.GamePlay.TurnBased
{
    /// <summary>
    /// Handles entire logic for turn based match, since turn based requires a lot of data transfer between the 2 players and its complicated when local player can be owner depending on turn.
    /// This class handles entire complicated logic and has hooks to keep it simpler for other classes like <seealso cref="MatchLogic"/>
    /// </summary>
    public class TurnbasedPunListener : BradaDexPunTurnManagerBase
    {
        /// <summary>
        /// Invoked when match is about to start, before delay for starting match begins.
        /// </summary>
        public static System.Action OnMatchStart = null;

        /// <summary>
        /// Invoked when entire match is over.
        /// </summary>
        public System.Action OnMatchOver;

        /// <summary>
        /// Invoked when current turn is over and timer expired without kicking the ball.
        /// </summary>
        public static System.Action<bool> OnTimesUp;

        /// <summary>
        /// Invoked when new turn is decided.
        /// </summary>
        public static System.Action<bool> OnTurnDecided;

        /// <summary>
        /// Invoked when opponent kicks the ball.
        /// </summary>
        public static System.Action OnOpponentKicked;

        /// <summary>
        /// Invoked on DeInit.
        /// </summary>
        public static System.Action OnDeinit;

        /// <summary>
        /// Catalog keys read by SetGameStats from the common configuration. Each value is a string
        /// parsed as int or float. When a key is absent the defaults are 5 shots, 2 extra shots and
        /// 10 seconds.
        /// </summary>
        public const string TURNS_KEY = "PvpTurns";
        public const string EXTRA_TURNS_ON_TIE = "PvpExtraTurnsOnTie";
        public const string TURN_DURATION = "PvpTurnDuration";
        /// <summary>
        /// PlayerPrefs key that OnMatchCreated resets to 0 before players are set up.
        /// </summary>
        public const string PREVIOUS_MATCH_STATUS = "PreviousMatchStatusKey";

        /// <summary>
        /// camera that player sees, follows the ball
        /// </summary>
        public CinemachineBrain _PlayerCinemachineBrain = null;
        /// <summary>
        /// Virtual camera that trails the ball after the local player's kick.
        /// EnableCineMachineForPlayer points it at the ball, and LateUpdate then moves and turns it
        /// according to currentVirtualCameraState.
        /// </summary>
        public CinemachineVirtualCamera _PlayerVirtualCamera = null;

        /// <summary>
        /// Referencing objects that are required for execution of a match.
        /// </summary>
        protected PlayerPerspectiveSpectatorCamera mPlayerSpecCam = null;
        /// <summary>
        /// Defenders spawned for the current scenario. OnDefenderReady adds them, OnFinishedTurn
        /// clears them, and CacheViewIds replaces the list with a new empty one.
        /// WaitAndRequestForControl waits until this count equals the scenario's obstacle count.
        /// </summary>
        protected List<Defender> mDefenders = null;

//-----------------------------------------------------------------------------------------------------------------------
//- Private Variables -----------------------------------------------------------------------------------------------
        private const string mLogPrefix = "[TurnbasedPunListener]";

        //keys for accessing distributed data over network
        private const string BALL_KICKED = "BallKicked_Key";
        /// <summary>
        /// Room property carrying the kicker's ghost ball position. On receipt the waiting side
        /// places its ball there, and both sides begin the next turn after a short wait.
        /// </summary>
        private const string PLAYER_APPROACH_COMPLETE = "ApproachComplete_Key";
        /// <summary>
        /// Room property set to true by the kicker once both players are available. The non-kicking
        /// side sets it back to false after handling it, so the next true is seen as a change
        /// again.
        /// </summary>
        private const string PLAYER_SCENARIO_STARTED = "ScenarioStarted_Key";
        /// <summary>
        /// Room property holding the kicker's defender view IDs in the order of its defender list.
        /// The other side applies them by index in RedistributeViewIds.
        /// </summary>
        private const string DEFENDER_VIEW_IDS = "DefenderViewIds";
        /// <summary>
        /// Room property holding the block of scene view IDs that the master client allocated in
        /// PreallocateGamePlayViewIds.
        /// </summary>
        private const string CACHED_VIEWIDS = "CachedViewIds_Key";
        /// <summary>
        /// Room property carrying the kicker's aim point, published by OnAimUpdate only when the
        /// opponent is human.
        /// </summary>
        public const string OPPONENT_AIM = "OpponentAimPoint_Key";

        /// <summary>
        /// Scene references passed as the first argument of Init. Most protected properties below
        /// read through this field, so none of them can be used before Init has run.
        /// </summary>
        private TurnBasedReferences mReferences = null;
        /// <summary>
        /// Photon views that this client transfers, revokes and unallocates as a group. After
        /// CacheViewIds the ball's view sits at index 0. Defender, collectible and goalie views are
        /// appended as those objects appear.
        /// </summary>
        private List<PhotonView> mNetworkViews = new List<PhotonView>();
        /// <summary>
        /// Unused defender IDs from the preallocated block. PopulateViewsForDefender takes IDs from
        /// the end and removes each one it assigns, and DeInit returns whatever is left to Photon.
        /// </summary>
        private List<int> mCachedDefenderViewIDs = null;
        /// <summary>
        /// Unused collectible IDs from the preallocated block. They are consumed from the end in
        /// the same way as the defender pool.
        /// </summary>
        private List<int> mCachedCollectibleViewIds = null;
        /// <summary>
        /// Goalie view ID taken from index 2 of the preallocated block. The value -1 means it has
        /// not been cached yet, and OnGoalieReplaced does nothing in that state.
        /// </summary>
        private int mGoalieViewID = -1;
        /// <summary>
        /// Enumerator of the WaitAndRequestForControl sequence, rebuilt each time a turn is
        /// decided.
        /// </summary>
        private IEnumerator mRequestOwnershipCoroutine = null;
        /// <summary>
        /// Transposer of the player virtual camera, fetched on the first kick. UpdateCameraPosition
        /// lowers its Z damping frame by frame.
        /// </summary>
        private CinemachineTransposer mCinemachineTransposerPlayerVirtualCamera = null;
        private CameraState currentVirtualCameraState = CameraState.NONE;
        /// <summary>
        /// Camera position recorded at the end of every LateUpdate pass. UpdateCameraPosition
        /// divides the distance moved since then by the frame time to get mVirtualCameraSpeed, and
        /// the push states then scale that speed.
        /// </summary>
        private Vector3 mLastVirtaulCamPosition;
        /// <summary>
        /// Cleared on a goal or a miss so the camera stops turning toward the ball during the push
        /// sequence. Each kick sets it back to true.
        /// </summary>
        private bool mCanVirtualCamLookAtBall = true;
        private float mVirtualCameraSpeed;
        /// <summary>
        /// Multiplier applied to the Z damping every frame. It starts at the initial damp setting
        /// on each kick and is lerped toward the high or the decreasing damp value, depending on
        /// the camera state.
        /// </summary>
        private float mCinemachineTransposerZDampRatio;
        /// <summary>
        /// Distance from the world origin to the ball at kick time. LateUpdate uses it as the
        /// reference for switching from FOLLOW to FOLLOWSLOW.
        /// </summary>
        private float mInitialDistance;
        /// <summary>
        /// Side the shot curls to, chosen once per kick on the first follow frame. NONE means no
        /// side has been chosen yet.
        /// </summary>
        private BallDirection mBallDirection = BallDirection.NONE;
        /// <summary>
        /// Accumulated camera roll in degrees, added on top of the look-at rotation for curling
        /// shots.
        /// </summary>
        private float mBallZRot;
        /// <summary>
        /// Set when the aim is completed and cleared on re-aim. HandAnimationTimer reads it to
        /// choose which hand hint to show.
        /// </summary>
        private bool mIsAimDone;
        /// <summary>
        /// Handle of the pending resync coroutine, kept so that a newer app-status change can stop
        /// it.
        /// </summary>
        private Coroutine mJoinedRoomCoroutine;
        private CollisionAnnouncer mBallCollisionAnnouncer;
        /// <summary>
        /// Full preallocated ID block. Index 0 is the ball, 1 the goal, 2 the goalie, 3 to 22 the
        /// defenders, and 23 onward the collectibles.
        /// </summary>
        private int[] mPreallocatedViewIds;
        /// <summary>
        /// Bot shot chosen in SetupAimForBot. WaitAndDoSetupForBotKick reads its idle position as
        /// the kick target.
        /// </summary>
        private BotKickData.ShotData shotData;

        /// <summary>
        /// States of the follow camera driven in LateUpdate. FOLLOW trails the ball with high
        /// damping. FOLLOWSLOW uses decreasing damping once the ball is within 35 percent of its
        /// starting distance from the origin. PUSHFORWARD and PUSHBACKWARD dolly the camera along
        /// its forward axis after a goal or miss. NONE leaves it still.
        /// </summary>
        private enum CameraState
        {
            NONE,
            FOLLOW,
            PUSHFORWARD,
            PUSHBACKWARD,
            FOLLOWSLOW
        }

        /// <summary>
        /// Curl side taken from the sign of the kick's curl X. Values above 0.1 give LEFT, values
        /// below -0.1 give RIGHT, and anything in between gives STRAIGHT.
        /// </summary>
        private enum BallDirection
        {
            STRAIGHT,
            LEFT,
            RIGHT,
            NONE
        }

        /// <summary>
        /// Regulation shots per player. Regulation lasts twice this many turns, since each round is
        /// one kick per player.
        /// </summary>
        protected int mTotalShots { get; set; }
        /// <summary>
        /// Shots per player in each extra round played while the score is tied, so an extra round
        /// lasts twice this many turns.
        /// </summary>
        protected int mExtraShots { get; set; }
        /// <summary>
        /// Turn length in seconds from the catalog. The base timer is set one second longer, while
        /// kick and audible timings are measured against this value.
        /// </summary>
        protected float mTurnDuration { get; set; }
        /// <summary>
        /// Chooses the match data by the lower-cased stage name. "national" and any unknown name
        /// give the default match. The other three names give their own match only when it is set,
        /// and fall back to the default otherwise. For example, a stage named Street with no street
        /// match uses the default.
        /// </summary>
        protected MatchData mTempMatch
        {
            get
            {
                string stageLower = MatchLogic._StageName.ToLower();

                if (stageLower == "national")
                    return this.mReferences._TempMatch;
                else if(stageLower == "international" && this.mReferences._TempMatchInternational != null)
                    return this.mReferences._TempMatchInternational;
                else if (stageLower == "street" && this.mReferences._TempMatchStreet != null)
                    return this.mReferences._TempMatchStreet;
                else if (stageLower == "cityground" && this.mReferences._TempMatchCityGround != null)
                    return this.mReferences._TempMatchCityGround;
                else
                    return this.mReferences._TempMatch;
            }
        }
        protected MatchLogic mMatchLogic { get { return this.mReferences._MatchLogic; } }
        /// <summary>
        /// Null when there is no match logic. Every member that goes through mPlayer or mBall
        /// depends on this being set.
        /// </summary>
        protected ScenarioLogic mScenarioLogic { get => mMatchLogic ? mMatchLogic.scenarioLogic : null; }
        protected UITurnbased mHud { get { return this.mReferences._Hud; } }
        protected PrototypePlayer mPlayer { get { return this.mScenarioLogic.player; } }
        /// <summary>
        /// kick object thats moves according to touch
        /// </summary>
        protected Transform mBall { get { return this.mPlayer.ballRigidbody.transform; } }
        protected TurnbasedTransition mTransition{ get { return this.mReferences._TurnbasedTransition; } }
        protected GoalRecap mGoalRecap { get { return this.mReferences._GoalRecap; } }

        /// <summary>
        /// Camera tuning values, read live from the shared Cinemachine settings on every access.
        /// </summary>
        protected float mCameraTurnSpeed { get { return mReferences._CinemachineCamSettings._CameraTurnSpeed;} }
        protected float mHighSpeedDamp { get { return mReferences._CinemachineCamSettings._HighSpeedDamp;} }
        protected float mInitialSpeedDamp { get { return mReferences._CinemachineCamSettings._InitialSpeedDamp;} }
        protected float mDecreaseSpeedDamp { get { return mReferences._CinemachineCamSettings._DecreaseSpeedDamp;} }
        protected float mBallRoatationPerSec { get { return mReferences._CinemachineCamSettings._BallRoatationPerSec;} }
        //check if timer set
        protected bool mSetDurtaion;
//-----------------------------------------------------------------------------------------------------------------------
//- Virtual Methods -------------------------------------------------------------------------------------------------

        /// <summary>
        /// Invoked when the match starts, note match is different from match making, this function will be called when both players are assigned ownership.
        /// </summary>
        public override void Init(params object[] inObjects)
        {
            base.Init();

            // Flags that a match was played in this session.
            LNotificationNoMatchPlayedLastSession._IsMatchPlayedInCurrentSession = true;

            this.Log(mLogPrefix, "Initing turnbased match with pings " + PhotonNetwork.GetPing());

            // The first argument must be the TurnBasedReferences. An empty call throws an index
            // error and any other type throws a cast error. Every reference property depends on
            // this assignment, so it has to come before the camera and ball setup below.
            this.mReferences = (TurnBasedReferences)inObjects[0];

            // Finds the spectator camera among the field camera parent's children, inactive ones
            // included, and leaves it disabled until the opponent's turn.
            this.InitSpectatorCameras();

            this.mTransition.DeInitApproachCam();
            this.mTransition.DeInitSlowMotionCams();

            this.mBall.gameObject.SetActive(true);

            // Reads the shot counts and turn length and sets the base timer before any turn can
            // start.
            this.SetGameStats();

            // The follow camera output stays off until the local player kicks. The brain's object
            // is activated here so that its output can be switched on later.
            this.DisableCineMachineForPlayer();
            this._PlayerCinemachineBrain.gameObject.SetActive(true);

            // The collision listener is attached once per match, and DeInit removes it.
            if(mBallCollisionAnnouncer == null)
            {
                this.mBallCollisionAnnouncer = this.mScenarioLogic.player.ballRigidbody.GetComponent<CollisionAnnouncer>();
                this.mBallCollisionAnnouncer.OnTrigger += this.OnTrigger;
            }

            if (OnMatchStart != null)
                OnMatchStart();
        }

        /// <summary>
        /// Called on exit from TurnbasedPunListener.
        /// </summary>
        public override void DeInit()
        {
            // Coroutines are stopped first so that no turn step runs against the objects being
            // torn down below.
            base.StopAllCoroutines();

            // Disables observed components, revokes ownership, unsubscribes the scene events and
            // stops coroutines again.
            this.DeInitNetworkTransferAndGameElements();

            this.mScenarioLogic.CleanUpDefenders();

            this.pPlayers.ForEach((SelneRa.Gameplay.Player p) => { this.UnsubscribePlayerEvents(p); });

            this.mScenarioLogic.cam.enabled = true;
            this.mScenarioLogic.cam.HandleOnMatchEnded();

            // View IDs are returned to Photon before the list is cleared. Clearing first would
            // leave the registered views' IDs allocated, because the unallocation loops over this
            // list.
            this.UnAllocateViewIDsForViews();
            this.mNetworkViews.Clear();
            this.SetCullingMaskForMainCamera(true);

            this.mScenarioLogic.goalieController.gameObject.SetActive(false);

            WindManager.Instance.SetWindPanelState(false);

            // Puts the local player's own outfit back on the shared mannequin, which may have been
            // showing the opponent's.
            if (this.pLocalPlayer != null)
                this.ApplyOutfit((KOTournamentPlayer)this.pLocalPlayer);

            this._PlayerCinemachineBrain.gameObject.SetActive(false);

            AimControlManager.DisableControlsAndCurveCone();

            this.mGoalRecap.Reset();
            this.mTransition.DeInitApproachCam();

            if(this.mHud != null)
                this.mHud.DeInit();
            // The HUD is hidden at once when the room is gone, when no turn was played, or when
            // the local player is marked disconnected. Otherwise hiding is left to
            // OnPostMatchCutSceneEnd or OnPostMatch.
            if (!CGMultiplayerManager.pIsInRoom || this.pTurn == 0 || (this.pLocalPlayer != null && this.pLocalPlayer.pAppStatus == SelneRa.Gameplay.Player.AppStatus.Disconnected))
                this.mHud.Hide(true);

            this.DisableSpectatorCameras();

            this.mTransition.DeInitSlowMotionCams();

            this.mScenarioLogic.cam.pCamera.enabled = false;

            if(AudibleManager.Instance != null)
                AudibleManager.Instance.DeInit();

            if (OnDeinit != null)
                OnDeinit();

            // The trigger handler is detached last and the reference cleared. Init only attaches a
            // handler when this reference is null, so the next match can attach it again.
            if (this.mBallCollisionAnnouncer != null)
            {
                mBallCollisionAnnouncer.OnTrigger -= this.OnTrigger;
                this.mBallCollisionAnnouncer = null;
            }

            base.DeInit();
        }

        /// <summary>
        /// Called when a new match between the two players is created at the end of matchmaking.
        /// </summary>
        /// <param name="match">Match.</param>
        public void OnMatchCreated(CGMatch match)
        {
            PlayerPrefs.SetInt(PREVIOUS_MATCH_STATUS, 0);
            // Subscribes the players, starts view ID allocation and prepares cameras and HUD for
            // the new match.
            this.OnPlayersEnteringGamePlay(match);
        }
       
        public void SetCustomMatch(CGMatch match)
        {
            // Casts to KOTournamentStageMatch, so only that match type is accepted. It receives
            // the match data chosen from the stage name.
            var tmatch = (KOTournamentStageMatch)match;
            tmatch.SetCustomMatch(this.mTempMatch);
        }

        /// <summary>
        /// Called at the end of CountDown, start initializing in game execution.
        /// </summary>
        public void OnCountDownDone()
        {
            GuiManager.ShowFadingTransition(false, null);
            this.mHud.SetPauseButtonStatus(true);
            // Set to -1 so that the first LoadNewScenario, on turn 0, increments it to scenario 0.
            StageManager.matchStateData.currentScenario = -1;
            this.mHud.InitHud(this.GetTurnDuration());

            // The first turn is decided only after both players hold view IDs from the cached
            // block.
            this.StartCoroutine(this.WaitForViewIdsAssignment());
            
        }

        /// <summary>
        /// Invoked at the end of last scenario of match.
        /// </summary>
        /// <param name="winnerIsLocal">
        /// if true and no draw, winner is local player
        /// if false and no draw, winner is opponent
        /// if null, its match draw, winner is null
        /// </param>
        public void OnCutScenePostMatchStarted(bool? winnerIsLocal)
        {
            // Tears the networked match down at once. The winner argument is not used here.
            this.DeInit();
        }

        /// <summary>
        /// Called with a delay after OnCutScenePostMatchStarted is invoked
        /// </summary>
        public void OnPostMatchCutSceneEnd()
        {
            this.mHud.Hide(true);
        }

//-----------------------------------------------------------------------------------------------------------------------
//- Override Methods ------------------------------------------------------------------------------------------------
        /// <summary>
        /// Invoked when room properties are changed for the current match by any player on the network.
        /// </summary>
        /// <param name="propertiesThatChanged">propertieesThatChange. </param>
        public override void OnCustomRoomPropertiesChanged(Dictionary<string, object> propertiesThatChanged)
        {
            this.Log(mLogPrefix, "OnCustomRoomPropertiesChanged: " + propertiesThatChanged.ToStringFull());

            base.OnCustomRoomPropertiesChanged(propertiesThatChanged);

            // Kick, approach and defender-ID messages come from a human opponent. They are handled
            // only after the first turn is decided, while it is neither this client's turn nor a
            // bot's turn.
            if (this.mFirstTurnWasDecided && !this.pMyTurn && !this.pIsBotsTurn)
            {
                // opponent player finished his turn
                if (propertiesThatChanged.ContainsKey(BALL_KICKED))
                {
                    this.Log(mLogPrefix, "Other player kicked the ball!!");
                    // The value is the kicker's kick clip name, cast back from the property
                    // object.
                    this.OnOpponentKickedTheBall((string)propertiesThatChanged[BALL_KICKED]);
                }//end if BALL_KICKED

                if (propertiesThatChanged.ContainsKey(PLAYER_APPROACH_COMPLETE))
                {
                    this.Log(mLogPrefix, "Other players approach complete");
                    this.OnOpponentApproachComplete((Vector3)propertiesThatChanged[PLAYER_APPROACH_COMPLETE]);
                }//end if PLAYER_APPROACH_COMPLETE

                if (propertiesThatChanged.ContainsKey(DEFENDER_VIEW_IDS))
                {
                    this.RedistributeViewIds((int[])propertiesThatChanged[DEFENDER_VIEW_IDS]);
                }//end if DEFENDER_VIEW_IDS
            }//end if 

            // Handled on both sides: each starts the scenario, and only the non-kicker clears the
            // flag back to false.
            if (propertiesThatChanged.ContainsKey(PLAYER_SCENARIO_STARTED))
            {
                if ((bool)propertiesThatChanged[PLAYER_SCENARIO_STARTED])
                {
                    this.OnScenarioStartedOverNetwork();

                    if (!this.pMyTurn) CGMultiplayerManager.SetRoomProperty(PLAYER_SCENARIO_STARTED, false);
                }//end if == true
            }//end if PLAYER_SCENARIO_STARTED

            // Both sides, the kicker included, begin the next turn shortly after the approach is
            // reported, so their turn timers start close together.
            if (propertiesThatChanged.ContainsKey(PLAYER_APPROACH_COMPLETE))
            {
                this.StartCoroutine(this.WaitAndStartNextTurn(0.1f));
            }//end if PLAYER_APPROACH_COMPLETE

            // Every client stores the block the master allocated, whatever the current turn state.
            if (propertiesThatChanged.ContainsKey(CACHED_VIEWIDS))
            {
                this.CacheViewIds((int[])propertiesThatChanged[CACHED_VIEWIDS]);
            }//end if CACHED_VIEWIDS
        }//end OnCustomRoomPropertiesChanged

        /// <summary>
        /// Called when a player application changes state for eg player disconnects for longer duration than timeout specified OR player pauses application.
        /// </summary>
        /// <param name="player">player</param>
        protected virtual void OnPlayerAppStatusChanged(SelneRa.Gameplay.Player player)
        {
            // Only a status change of the local player after the first turn triggers a resync. Any
            // resync still pending is stopped first, so at most one runs at a time.
            if (player != null && player.IsLocal && this.mFirstTurnWasDecided && this.mFirstTurnWasDecided)
            {
                if (this.mJoinedRoomCoroutine != null)
                    this.StopCoroutine(this.mJoinedRoomCoroutine);

                this.mJoinedRoomCoroutine = this.StartCoroutine(this.OnJoinedRoomWithSync(0.5f));
            }
        }

        /// <summary>
        /// Notifies instance of TurnbasedPunListener that both players have been granted ownership of views from player that creates the match.
        /// </summary>
        protected override void OnLocalPlayersOwnershipGranted()
        {
            // The flag makes this run once per grant. RequestOwnershipAndDoSetupForMyTurn sets it
            // and calls straight in, and the flag is cleared here after the scenario is reset and
            // started.
            if (this.mOwnershipWereGranted)
            {
                this.Log(mLogPrefix, "All views owner ship are granted!");
                this.ReInitializeScenarioElements();
                // Swipes stay off until the approach finishes and the next turn begins.
                this.mScenarioLogic.AcceptingSwipes = false;
                this.OnLocalPlayerScenarioStart();
                this.mOwnershipWereGranted = false;
            }
        }
        
        /// <summary>
        /// Invoked when local player can decide the results of who's turn it is.
        /// </summary>
        /// <param name="myTurn">if true its local players turn, otherwise its opponents turn.</param>
        protected override void OnLocalPlayersTurnDecided(bool myTurn)
        {
            base.OnLocalPlayersTurnDecided(myTurn);
            this.Log(mLogPrefix, "Turn decided, my turn : " + myTurn);
            AudibleManager.Instance.Reset();
            // Each decided turn builds a fresh ownership-and-load sequence and starts it.
            this.mRequestOwnershipCoroutine = this.WaitAndRequestForControl(myTurn);
            this.StopCoroutine(this.mRequestOwnershipCoroutine);
            this.StartCoroutine(this.mRequestOwnershipCoroutine);

            if (OnTurnDecided != null)
            {
                OnTurnDecided(myTurn);
            }
        }//end OnLocalPlayersTurnDecided

        /// <summary>
        /// PunTurnListener is requesting to start a new turn.
        /// </summary>
        protected override void OnNextTurnBegins(int turn)
        {
            this.Log(mLogPrefix, "New turn started, my turn " + this.pMyTurn);

            // Lets Update feed the remaining time to the HUD, the audio and the kick delay. Kicks
            // and turn ends clear it again.
            this.mSetDurtaion = true;

            if(!this.pMyTurn)
            {
                CrowdAudioController.pInstance.StartAimToGoalCrowdAudio();
            }

            // If the player has already reached the kick animation state when the timer begins,
            // swipes are switched on here.
            if (this.pMyTurn && !this.mScenarioLogic.AcceptingSwipes && this.mPlayer.pCurrentKickState == PrototypePlayer.KickAnimState.Kick)
            {
                this.mScenarioLogic.AcceptingSwipes = true;
            }
        }//end OnNextTurnBegins

        protected override void OnPlayerFinishedTurn(SelneRa.Gameplay.Player player, int turn, object move)
        {
            if (player)
                this.Log(mLogPrefix, "Player finished a move " + player.NickName + " is local " + player.IsLocal + ", was my turn " + this.pMyTurn);

            // The normal path and the timer path both reach OnFinishedTurn. Its own guard makes
            // the second call return without doing anything.
            AimControlManager.DisableControlsAndCurveCone();
            AimControlManager.DisableTrajectory();
            this.mHud.DisableRemaningTimeLabels();

            this.OnFinishedTurn(false);
        }

        /// <summary>
        /// Called when the turn timer ends.
        /// </summary>
        protected override void OnCurrentTurnTimerOver(int turn)
        {
            // A timer expiry is ignored once a goal or miss has been recorded, or once the ball is
            // no longer kinematic, which means it has been kicked.
            if (this.mScenarioLogic.GoalMissHappened || !this.mPlayer.ballRigidbody.isKinematic)
                return;

            this.Log(mLogPrefix, "Turn time finished for turn " + turn + ", was my turn " + this.pMyTurn);

            if(OnTimesUp != null)
            {
                // Listeners receive whether the local player held the turn, and a miss is added to
                // the crowd audio.
                OnTimesUp(this.pLocalPlayer.pIsCurrentTurn);
                CrowdAudioController.pInstance.AddMiss();
            }

            CGMatchEvents.RecordGoalStatusEvent(false);

            this.mScenarioLogic.AcceptingSwipes = false;
            // A timed-out turn still counts as a shot for the local player or the bot.
            this.AddTotalPlayerShotsOnTimerOver();
            this.mHud.SetGoalStatus(false, this.pMyTurn, 0); //need to show it even if times up before scenario
            this.mHud.SetGoalTransitionStatus(false, this.pMyTurn, true);

            this.SetCullingMaskForMainCamera(false);

            // Times-up is shown for the feedback delay plus 0.6 seconds, while the turn itself is
            // finished after 0.5 seconds.
            this.StartCoroutine(this.ShowTimesUpAndHideWithDelayForTurn(this.pMyTurn, this.mHud._ShotfeedbackWaitDelay));

            AimControlManager.DisableControlsAndCurveCone();
            AimControlManager.DisableTrajectory();
            this.mHud.DisableRemaningTimeLabels();

            this.StartCoroutine(this.WaitAndFinishTurnOnTimerOver());
        }

        protected override void ReDecideFirstTurn()
        {
            // If both sides already hold view IDs, the first turn is decided again. Otherwise the
            // countdown path runs again, and it waits for the IDs before deciding.
            if(this.pLocalPlayer != null && this.pOpponentPlayer != null)
            {
                if(this.GetPlayerAs<KOTournamentPlayer>(this.pLocalPlayer).pIsViewIdsAssigned && this.GetPlayerAs<KOTournamentPlayer>(this.pOpponentPlayer).pIsViewIdsAssigned)
                {
                    this.DecideFirstTurn();
                }
                else
                {
                    this.OnCountDownDone();
                }
            }
        }

        protected override void Update()
        {
            base.Update();

            if (CGMultiplayerManager.pIsConnected && CGMultiplayerManager.pIsInRoom)
            {
                // Audio receives the remaining fraction of the timer, for example 5.5 of 11
                // seconds gives 0.5, together with whether the timer is live.
                AudioGameplayController.pInstance.OnTimerShot(this.pRemainingSecondsInTurn / this.GetTurnDuration(), this.mSetDurtaion);

                if (this.mSetDurtaion)
                {
                    this.mHud.SetRemainingDuration(this.pMyTurn, this.pRemainingSecondsInTurn);

                    // Only the kicker's aim control gets the kick delay derived from the timer.
                    if(this.pMyTurn)
                        AimControlManager.SetKickDelay(this.pRemainingSecondsInTurn, this.GetTurnDuration());
                }//end if mSetDurtaion
            }

            // While the hand hint is visible, it tracks the ghost ball's position every frame.
            if (this.mHud._AnimatorHand.gameObject.activeSelf)
            {
                this.mHud.SetHandPosition(this.mMatchLogic.scenarioLogic.player.GhostBallPosition);
            } 
        }

        protected virtual void LateUpdate()
        {
            // Runs only while the follow camera's output is on, which lasts from a local kick
            // until DisableCineMachineForPlayer.
            if (_PlayerCinemachineBrain.OutputCamera.enabled)
            {
                switch (currentVirtualCameraState)
                {
                    case CameraState.FOLLOW:
                    {
                        this.UpdateCameraPosition(mHighSpeedDamp);

                        // Example: a ball that starts 40 units from the origin switches to slow
                        // following once it is closer than 14 units.
                        if (Vector3.Distance(mBall.position, Vector3.zero) < mInitialDistance * 0.35f)
                        {
                            currentVirtualCameraState = CameraState.FOLLOWSLOW;
                        }

                        break;
                    }

                    case CameraState.PUSHFORWARD:
                    {
                        // Speed falls by 30 percent per frame with a floor of 0.6. A camera moving
                        // at 20 units per second slows to 14, then 9.8, and so on until it creeps
                        // at 0.6.
                        mVirtualCameraSpeed *= 0.7f;
                        mVirtualCameraSpeed = Mathf.Clamp(mVirtualCameraSpeed, 0.6f, 99999f);
                        _PlayerVirtualCamera.transform.position += _PlayerVirtualCamera.transform.forward * mVirtualCameraSpeed * Time.deltaTime;
                        break;
                    }

                    case CameraState.PUSHBACKWARD:
                    {
                        // Speed grows by 6 percent per frame, starting from wherever PUSHFORWARD
                        // left it, so the pull-back accelerates. Both rates are applied per frame,
                        // not per second.
                        mVirtualCameraSpeed *= 1.06f;
                        _PlayerVirtualCamera.transform.position -= _PlayerVirtualCamera.transform.forward * mVirtualCameraSpeed * Time.deltaTime;
                        break;
                    }

                    case CameraState.FOLLOWSLOW:
                    {
                        this.UpdateCameraPosition(mDecreaseSpeedDamp);
                        break;
                    }
                }

                // Recorded every frame, even in NONE, so the next speed measurement starts from
                // the current position.
                mLastVirtaulCamPosition = _PlayerVirtualCamera.transform.position;
            }
        }

        protected virtual IEnumerator OnJoinedRoomWithSync(float syncDelay)
        {
            yield return new WaitForSeconds(syncDelay);

            // After the delay the kicker revokes its views again, so that ownership matches the
            // turn after a pause or reconnect.
            if (this.pMyTurn)
            {
                this.RevokeOwnershipForViews(this.mNetworkViews);
            }
        }

        /// <summary>
        /// Subscribes the players and prepares the scene when both players enter game play.
        /// </summary>
        protected virtual void OnPlayersEnteringGamePlay(CGMatch match)
        {
            this.pPlayers.ForEach((SelneRa.Gameplay.Player p) => { this.SubscribePlayerEvents(p); });

            AudibleManager.Instance.Init();

            // Only the master client allocates. The IDs reach the clients through the room
            // property and CacheViewIds.
            this.PreallocateGamePlayViewIds();

            this.mMatchLogic.pScenarioComplete = false;
            this.mScenarioLogic.Cancel();
            this.mScenarioLogic.cam.pCamera.enabled = true;

            // The goalpost stays opaque for now. It is made transparent only on the passive side
            // once a scenario starts.
            this.BeginSetupForGoalPost(false);

            if (PhotonNetwork.room != null)
            {
                // The stage comes from a room custom property cast to Stage. With no room, the
                // camera keeps its current setup.
                this.mScenarioLogic.cam.SetupCamera((Stage)PhotonNetwork.room.CustomProperties["SI"]);
            }

            // The player, defender and ball layers stay hidden from the field camera until a
            // scenario starts.
            this.SetCullingMaskForMainCamera(false);
            this.SubscribeForPlayerPropertiesChanged();

            // Both players are cast to KOTournamentPlayer for their avatar pictures.
            this.mHud.SetPlayerPics(((KOTournamentPlayer)this.pLocalPlayer).pAvatarPicture, ((KOTournamentPlayer)this.pOpponentPlayer).pAvatarPicture);
            this.mHud.SetOpponentName(this.pOpponentPlayer.Name);
            this.mHud.SetPlayerName();
        }

        protected virtual void OnBothPlayersViewIdsAssigned()
        {
            // Scene events are subscribed only now, after the IDs exist, because handlers such as
            // OnDefenderReady and OnCollectiblesReady assign IDs from the cached pools.
            this.SubscribeEvents();
            this.DecideFirstTurn();
        }

        protected virtual IEnumerator WaitAndDecideNextTurn(float delay)
        {
            yield return new WaitForSeconds(delay);

            this.DecideNextTurn();
        }

        protected virtual IEnumerator WaitAndStartNextTurn(float delay)
        {
            yield return new WaitForSeconds(0.1f);

            // Starts the base turn timer on this client.
            this.BeginNextTurn();
        }

        protected virtual void OnAllDefendersLoaded()
        {
        }

        protected virtual void OnLocalPlayerScenarioStart()
        {
            this.Log(mLogPrefix, "Scenario started  is my my turn " + this.pMyTurn);

            if (this.pMyTurn)
            {
                // The kicker shows the player, defender and ball layers on its field camera.
                this.SetCullingMaskForMainCamera(true);

                // The start is published once both players are reachable, which makes both sides
                // run OnScenarioStartedOverNetwork.
                this.StartCoroutine(this.WaitTillPlayersAvailabilityAndTriggerCallback(() => {
                    CGMultiplayerManager.SetRoomProperty(PLAYER_SCENARIO_STARTED, true);
                }));

                // Sends this client's defender IDs so that the opponent can bind its own copies to
                // them.
                this.RedistributeViewIds(null);

                this.mHud.ShowBallsContainer();

                if (this.mHud._EmojiButton != null)
                    this.mHud._EmojiButton.SetActive(false);

                if (this.mHud._LoadOutsUI != null)
                    this.mHud._LoadOutsUI.gameObject.SetActive(true);
            }
            else
            {
                // The passive side hides the real ball. On a bot's turn this client runs the bot's
                // whole kick, started by name so that OnFinishedTurn can stop it by name.
                this.mPlayer.SetBallRendererState(false);

                if (this.pIsBotsTurn)
                {
                    this.StartCoroutine("WaitAndDoSetupForBotKick");
                }
            }

            this.mScenarioLogic.goal.HideHitPointSprite();
        }

        protected virtual void OnCollectiblesReady(Collectibles collectible)
        {
            // Binds the collectible's view to an ID from the collectible pool.
            CGPhotonView view = collectible.GetComponent<CGPhotonView>();
            this.PopulateViewsForCollectibles(view);
        }

        protected virtual void OnScenarioStartedOverNetwork()
        {
            // Passing false re-enables the observed components, so the views stream state during
            // the turn.
            this.SetNetworkInformationTransferForTransferedOwnership(false);

            // The field camera script runs only for the kicker.
            this.mScenarioLogic.cam.enabled = this.pMyTurn;

            this.mGoalRecap.Reset();

            // The goalpost is made transparent on the passive side only.
            this.BeginSetupForGoalPost(!this.pMyTurn);

            if (!this.pMyTurn)
            {
                if (!this.pIsBotsTurn)
                {
                    // Against a human, the passive side hands its views over to the kicker.
                    this.TransferOwnershipForViews(this.mNetworkViews);
                }

                this.SetupSpectatorCameraPosition();
                this.OnTransitionHidden();

                // The transition lasts 1.5 seconds against a human and none against a bot. When it
                // closes, the player model is reset and started with the scenario's kick type.
                this.mHud.ShowTransition(this.pOpponentPlayer.IsBot ? 0f : 1.5f, false, () =>
                {
                    this.mHud.HideTransitionIfOpen(null);
                    this.mPlayer.ResetAndStart(this.mScenarioLogic.pScenarioData.kickType, false);
                });
            }
            else
            {
                // The kicker revokes its views and then starts the approach for its own shot.
                this.RevokeOwnershipForViews(this.mNetworkViews);

                if (StageManager.Instance != null)
                {
                    ScenarioData scenarioData = StageManager.Instance.GetScenarioData();
                    if (scenarioData != null)
                    {
                        CGMatchEvents.RecordScenarioChosenEvent(scenarioData.name);
                    }
                }

                // Clears the local player's score for the shot about to be played.
                this.GetPlayerAs<KOTournamentPlayer>(this.pLocalPlayer).ResetCurrentShotScore();

                this.StartBallApproachTransition();
                this.DisableSpectatorCameras();
            }

            this.mTransition.DeInitSlowMotionCams();
            this.DisableCineMachineForPlayer();
        }

        protected virtual void OnOpponentApproachComplete(Vector3 ghostBallPosition)
        {
            // Uses the kicker's ghost ball position from the network, so both screens place the
            // ball at the same spot before the kick.
            this.mScenarioLogic.player.UpdateGhostBallPosition(ghostBallPosition);
            this.mScenarioLogic.pKickHandler.pBallInitialPosition = this.mPlayer.GhostBallPosition;
            this.mScenarioLogic.player.TranstionFromApproachToKick(false);
            this.mHud.ShowEmojiWindow();
        }

        protected virtual void OnOpponentKickedTheBall(string kickAnimName)
        {
            // Clearing both flags stops the timer-over path and the HUD countdown once the
            // opponent has kicked.
            this.mTriggerTimerOverCall = false;
            this.mSetDurtaion = false;

            // Plays the kick with the kicker's clip name so that the animation matches on both
            // screens.
            this.mScenarioLogic.player.FlickKickTakeover(false, kickAnimName);
            SelneRa.AudioController.PlaySFX(this.mScenarioLogic.pKickHandler.kickSFX, false, "SFX", 1f, 1f, 0f);

            AimControlManager.DisableTrajectory();

            this.SetLookAtBallForSpectatorCamera();

            if (OnOpponentKicked != null)
            {
                OnOpponentKicked();
            }

            PowerupManager.HandleOnKick();
        }

        protected void SetLookAtBallForSpectatorCamera()
        {
            // The spectator camera looks at the real ball when it is moving or when the timer-over
            // flag is already clear, and at the ghost ball otherwise. OnOpponentKickedTheBall
            // clears the flag before calling, so on that path the target is the real ball.
            if (!this.mPlayer.ballRigidbody.isKinematic || !this.mTriggerTimerOverCall)
            {
                this.mPlayerSpecCam.SetLookAtTarget(this.mBall);
            }
            else
            {
                this.mPlayerSpecCam.SetLookAtTarget(this.mPlayer.ghostBall.transform);
            }

            // Marks the ball as kicked, shows the gameplay layers and restarts the spectator
            // camera's timer.
            this.mPlayerSpecCam.pBallKicked = true;
            this.SetCullingMaskForMainCamera(true);
            this.mPlayerSpecCam.ResetElapsedTimer();
        }

        protected virtual void OnPlayerHitGoal()
        {
            // Only the kicker's follow camera runs the push sequence. It stops looking at the ball
            // and starts a push with a 0.9 second delay.
            if (this.pMyTurn)
            {
                this.StartCoroutine(this.PushVirtualCamFwdAndBack(0.9f));
                this.mCanVirtualCamLookAtBall = false;
            }
        }

        protected virtual void OnLocalPlayerScenarioComplete()
        {
        }

        protected virtual void OnShotfeedbackAnimEnds(bool myTurn)
        {
            // The transition is shown only when more turns remain and the next turn can be
            // decided. The kicker hides player and defender layers from the follow camera, while
            // the passive side resets its spectator camera.
            if (!this.AreRoundsOver() && this.CanDecideNextTurn())
            {
                if (myTurn)
                {
                    this.SetCinemachineCullMaskForPlayersAndDefenders(false);
                }
                else
                {
                    this.mPlayerSpecCam.ResetParent();
                    this.mPlayerSpecCam.RemoveCullingMaskForPlayerAndDefender();
                }

                this.mScenarioLogic.matchCrowdAudio.StartBulletTimeAudio();
                this.mHud.ShowTransition(!myTurn, true, this.pTurn);
            }
        }

        protected virtual IEnumerator WaitAndFinishTurnOnTimerOver()
        {
            yield return new WaitForSeconds(0.5f);

            // Half a second after a timeout, the turn is finished with the timer flag set, once
            // the local player is available.
            this.StartCoroutine(this.WaitTillLocalPlayerAvailabilityAndTriggerCallback(() => {
                this.OnFinishedTurn(true);
            }));
        }

        protected virtual void OnTimesUpObjHidden(bool myTurn)
        {
        }

        protected virtual void OnPlayerShotEnd(KOTournamentPlayer player, int score)
        {
            // Score, multiplier and progress are reported once both players are reachable.
            this.StartCoroutine(this.WaitTillPlayersAvailabilityAndTriggerCallback(() => {
                player.OnShotEnd(score, this.mScenarioLogic.pMultiplier, this.mMatchLogic.scenarioLogic.GetMultiplierProgressValue());
            }));

            // For the local player this records analytics, updates the HUD, starts the replay
            // after 0.1 seconds and sets the goal transition.
            if (player.IsLocal)
            {
                CGMatchEvents.RecordGoaliePositionOnMissOrGoal(this.mScenarioLogic.goalieController.transform.position);
                CGMatchEvents.RecordGoalStatusEvent(score > 0);

                this.mHud.SetGoalStatus(score > 0, player.IsLocal, score);
                this.mHud.HideBallContainer();

                this.StartCoroutine(this.WaitAndStartShotReplay(0.1f));
                this.SetGoalTransitionStatus();
            }
            else if (this.pIsBotsTurn)
            {
                AimControlManager.DisableTrajectory();
            }

            // Clears the timer-over flag, so a late timer expiry does not count as a miss.
            this.mTriggerTimerOverCall = false;
        }

        protected virtual void OnShotEnd(SelneRa.Gameplay.Player inPlayer, int currentScore)
        {
            // Results of a remote player update the HUD here.
            if (!inPlayer.IsLocal)
            {
                this.mHud.SetGoalTransitionStatus(currentScore > 0, false, false);
                this.mHud.SetGoalStatus(currentScore > 0, inPlayer.IsLocal, currentScore);
            }

            // Only the local client marks the move as made and sends it, three seconds later. On a
            // bot's turn the local client does this for the bot, because it runs the bot.
            if (inPlayer.IsLocal || inPlayer.IsBot)
            {
                (inPlayer as KOTournamentPlayer).MoveWasMade = true;
                this.StartCoroutine(this.WaitAndSendMove(3f));
            }
        }

        protected virtual IEnumerator WaitAndSendMove(float waitDelay)
        {
            yield return new WaitForSeconds(waitDelay);

            this.Log(mLogPrefix, "Sending move!");
            // Ends the move through the base turn manager.
            this.SendMove(null, true);
        }

        protected virtual Defender GetDefenderForViewId(int viewId)
        {
            Defender defender = null;

            // Searches the registered views by ID. It logs an error and returns null when no view
            // with that ID has a Defender component.
            PhotonView view = this.mNetworkViews.Find((PhotonView p) => p.viewID == viewId);
            if (view != null)
            {
                defender = view.GetComponent<Defender>();
            }

            if (defender == null)
            {
                this.LogError(mLogPrefix, "No defender was found with view id " + viewId);
            }

            return defender;
        }

        protected virtual bool AreRoundsOver()
        {
            // Both shot counts are used as modulo divisors, so they must be positive. With 5
            // regular and 2 extra shots: regulation ends at turn 10 unless tied. From turn 11, an
            // even turn ends the match if not tied, and a tied match ends only when an extra round
            // of 4 turns completes. For example, turn 12 tied gives 2 % 4, not over, and turn 14
            // tied gives 4 % 4, over. An odd turn ends it only when its extra-round count divides
            // exactly.
            int regularTurns = this.mTotalShots * 2;

            if (this.pTurn <= regularTurns)
            {
                return this.mFirstTurnWasDecided && this.pTurn % regularTurns == 0 && !this.Tied();
            }

            int extraTurns = this.mExtraShots * 2;
            bool extraRoundOver = (this.pTurn - regularTurns) % extraTurns == 0;

            if (this.pTurn % 2 == 0)
            {
                if (this.Tied())
                    return extraRoundOver;

                return true;
            }

            return extraRoundOver;
        }

        protected virtual void OnNetworkEvent(CGNetworkEventCode eventCode, params object[] cause)
        {
            // After reconnecting or rejoining, swipes are restored once the local player is
            // available. This happens only if the match has started, this client is kicking with a
            // live timer, and swipes are off.
            if (eventCode == CGNetworkEventCode.ConnectedToServer || eventCode == CGNetworkEventCode.JoinedRoom)
            {
                this.StartCoroutine(this.WaitTillLocalPlayerAvailabilityAndTriggerCallback(() => {
                    if (this.mFirstTurnWasDecided && this.pMyTurn && this.mSetDurtaion && CGMatch.pCurrentMatch != null && CGMatch.pCurrentMatch.GetStatus() == CGMatch.Status.Started
                        && !this.mMatchLogic.scenarioLogic.AcceptingSwipes && this.mScenarioLogic != null)
                    {
                        this.mScenarioLogic.AcceptingSwipes = true;
                    }
                }));
            }
        }

        protected internal void OnPostMatch()
        {
            // Tears down and hides the HUD together, for an exit that skips the post-match cut
            // scene.
            this.DeInit();
            this.mHud.Hide(true);
        }

        private void OnTrigger(Collider other, Collider collidedWith)
        {
            // Sets the HUD flag when the ball's trigger touches an object under a transform named
            // Goalie. The walk tests the collider's own transform and every ancestor that still
            // has a parent, so the topmost transform's name is never tested.
            if (collidedWith.transform.name == "Ball")
            {
                for (Transform currentTransform = other.transform; currentTransform.parent != null; currentTransform = currentTransform.parent)
                {
                    if (currentTransform.name == "Goalie")
                    {
                        this.mHud._isBallStoppedByGoalie = true;
                        break;
                    }
                }
            }
        }

        private void SetGameStats()
        {
            if (GSConfiguration.mCatalog != null && GSConfiguration.mCatalog.common != null)
            {
                // Any parse failure resets all three values to their defaults, even ones that had
                // already parsed successfully.
                try
                {
                    if (GSConfiguration.mCatalog.common.ContainsKey(TurnbasedPunListener.TURNS_KEY))
                    {
                        this.mTotalShots = int.Parse(GSConfiguration.mCatalog.common[TurnbasedPunListener.TURNS_KEY].attribute);                    
                    }
                    else
                    {
                        this.mTotalShots = 5;
                    }
                    
                    if (GSConfiguration.mCatalog.common.ContainsKey(TurnbasedPunListener.EXTRA_TURNS_ON_TIE))
                    {
                        this.mExtraShots = int.Parse(GSConfiguration.mCatalog.common[TurnbasedPunListener.EXTRA_TURNS_ON_TIE].attribute);
                    }
                    else
                    {
                        this.mExtraShots = 2;
                    }

                    if (GSConfiguration.mCatalog.common.ContainsKey(TurnbasedPunListener.TURN_DURATION))
                    {
                        this.mTurnDuration = float.Parse(GSConfiguration.mCatalog.common[TurnbasedPunListener.TURN_DURATION].attribute);
                    }
                    else
                    {
                        this.mTurnDuration = 10f;
                    }
                }
                catch (Exception)
                {
                    this.mTotalShots = 5;
                    this.mExtraShots = 2;
                    this.mTurnDuration = 10f;
                }
            }
            else
            {
                this.mTotalShots = 5;
                this.mExtraShots = 2;
                this.mTurnDuration = 10f;
            }

            // The base timer gets one extra second, so a configured 10 seconds gives 11.
            this.SetTurnDuration(this.mTurnDuration + 1);
        }

        private void ReInitializeScenarioElements()
        {
            if (this.mDefenders != null)
            {
                for (int i = 0; i < this.mDefenders.Count; i++)
                {
                    Transform t = this.mDefenders[i]._PlayerModel;

                    if (t != null)
                    {
                        // Returns each defender model to its parent's origin and identity rotation
                        // before animations are updated for the obstacle type.
                        t.transform.localPosition = Vector3.zero;
                        t.transform.localRotation = Quaternion.Euler(Vector3.zero);
                    }

                    this.mDefenders[i].UpdateAnimationsWrtObstacleType();
                }
            }

            var scenarioData = this.mScenarioLogic.pScenarioData;
            if (scenarioData)
            {
                // Scenarios without a fixed position shift the goalie 53 units back along Z. The
                // player's SetPosition still receives the raw scenario positions.
                float zOffset = scenarioData.positionFixed ? 0 : -53f;

                var posOffset = new Vector3(0, 0, zOffset);

                // The goalie looks along the direction from the player to the goalie, and the
                // offset cancels out of that direction. Example: goalie at z 10 and player at z
                // -10 gives a forward of +Z, with the goalie placed at z -43.
                this.mScenarioLogic.goalieController.SetGoaliePosition(scenarioData.goaliePos + posOffset,
                    Quaternion.LookRotation(
                        scenarioData.goaliePos + posOffset - (scenarioData.playerPosition + posOffset),
                        Vector3.up));
                this.mScenarioLogic.goalieController.Init(this.mScenarioLogic.pKickHandler);
                this.mPlayer.SetPosition(scenarioData.playerPosition, scenarioData.lookAt, scenarioData.goaliePos);
            }
        }//end ReInitializeScenarioElements

        private void RedistributeViewIds(int[] distributedIds)
        {
            // Nothing happens without defenders, and that also skips the ball and goalie IDs
            // below.
            if (this.mDefenders != null && this.mDefenders.Count > 0)
            {
                if (this.pMyTurn)
                {
                    //send defender's ids
                    int[] defender_view_ids = new int[this.mDefenders.Count]; //defender's view ids
                    // A defender without a view leaves 0 in its slot of the published array.
                    for (int i = 0; i < defender_view_ids.Length; i++)
                    {
                        if (this.mDefenders[i].pPhotonView != null)
                            defender_view_ids[i] = this.mDefenders[i].pPhotonView.viewID;
                    }

                    this.StartCoroutine(this.WaitTillPlayersAvailabilityAndTriggerCallback(() => {
                        CGMultiplayerManager.SetRoomProperty(DEFENDER_VIEW_IDS, defender_view_ids);
                    }));
                }
                else if (this.pOpponentPlayer != null && !this.pOpponentPlayer.IsBot)
                {
                    //receive defenders ids
                    if(distributedIds != null && distributedIds.Length > 0 && distributedIds.Length == this.mDefenders.Count)
                    {
                        // IDs are applied only when the array length equals the local defender
                        // count, and defenders are paired by list index.
                        for (int i = 0; i < distributedIds.Length; i++)
                        {
                            if (this.mDefenders[i].pPhotonView != null)
                            {
                                if (this.mDefenders[i].pPhotonView.viewID != distributedIds[i])
                                {
                                    // A view that has awoken with a nonzero ID is set to 0 before
                                    // it takes the new ID.
                                    if (this.mDefenders[i].pPhotonView.didAwake && this.mDefenders[i].pPhotonView.viewID != 0)
                                        this.mDefenders[i].pPhotonView.viewID = 0;

                                    this.mDefenders[i].pPhotonView.viewID = distributedIds[i];
                                }
                            }
                        }
                    }

                    //give ids to other objects
                    if(this.mPreallocatedViewIds != null && this.mPreallocatedViewIds.Length > 0)
                    {
                        //ball
                        if (this.mBall)
                        {
                            // The ball takes index 0 of the preallocated block, and only when its
                            // current ID differs.
                            var ballPhotonView = this.mBall.GetComponent<PhotonView>();
                            if (ballPhotonView != null && ballPhotonView.viewID != this.mPreallocatedViewIds[0])
                            {
                                if (ballPhotonView.didAwake && ballPhotonView.viewID != 0)
                                    ballPhotonView.viewID = 0;

                                ballPhotonView.viewID = this.mPreallocatedViewIds[0];
                            }
                        }

                        //keeper
                        if (this.mScenarioLogic.goalieController.goalieBody)
                        {
                            // The goalie body takes index 2 of the block, with the same
                            // reset-then-assign step as the ball.
                            var goaliePhotonView = this.mScenarioLogic.goalieController.goalieBody.GetComponent<PhotonView>();
                            if (goaliePhotonView != null && goaliePhotonView.viewID != this.mPreallocatedViewIds[2])
                            {
                                if (goaliePhotonView.didAwake && goaliePhotonView.viewID != 0)
                                    goaliePhotonView.viewID = 0;

                                goaliePhotonView.viewID = this.mPreallocatedViewIds[2];
                            }
                        }
                    }
                }
            }
        }

        private void StartBallApproachTransition()
        {
            // The real ball is hidden and the ghost ball stays inactive until the approach
            // transition ends.
            this.mPlayer.SetBallRendererState(false);

            ScenarioData scenarioData = StageManager.Instance.GetScenarioData();
            if (scenarioData != null)
            {
                this.mPlayer.SetKickAnimStateForKickType(scenarioData.kickType);
            }

            this.mPlayer.UpdateGhostBallPosition();
            this.mPlayer.ghostBall.SetActive(false);
            this.mTransition.InitApproachTransition(this.mPlayer.GhostBallPosition, this.mPlayer.state, this.mPlayer._BallRenderer.materials);
            // The transition is shown with no delay, and OnTransitionHidden runs when it closes.
            this.mHud.ShowTransition(0f, false, new System.Action(this.OnTransitionHidden));         
        }

        private void UpdateCameraPosition(float dampNum)
        {
            // Eases the damp ratio toward the state's target at a rate of one per second of frame
            // time.
            mCinemachineTransposerZDampRatio = Mathf.Lerp(mCinemachineTransposerZDampRatio, dampNum, Time.deltaTime);

            // A zero last position is treated as unset and replaced by the current one, so the
            // first speed reading is 0 instead of a jump measured from the origin.
            if (mLastVirtaulCamPosition == Vector3.zero)
            {
                mLastVirtaulCamPosition = _PlayerVirtualCamera.transform.position;
            }

            if (mCanVirtualCamLookAtBall)
            {
                Quaternion rot = Quaternion.LookRotation(mBall.position - _PlayerVirtualCamera.transform.position);
                _PlayerVirtualCamera.transform.rotation = Quaternion.Slerp(_PlayerVirtualCamera.transform.rotation, rot, mCameraTurnSpeed * Time.deltaTime);

                // The curl side is chosen on the first follow frame. Roll is applied from the next
                // frame on.
                if (mBallDirection == BallDirection.NONE)
                {
                    mBallZRot = 0f;

                    if (this.mScenarioLogic.pKickHandler.pCurrentCurlData.x > 0.1)
                    {
                        mBallDirection = BallDirection.LEFT;
                    }
                    else if (this.mScenarioLogic.pKickHandler.pCurrentCurlData.x < -0.1)
                    {
                        mBallDirection = BallDirection.RIGHT;
                    }
                    else
                    {
                        mBallDirection = BallDirection.STRAIGHT;
                    }
                }
                else if (mBallDirection != BallDirection.NONE)
                {
                    float mult = 1;
                    // The roll runs one way while in FOLLOW and reverses in the other states, so
                    // in FOLLOWSLOW it unwinds.
                    if (currentVirtualCameraState != CameraState.FOLLOW)
                    {
                        mult = -1;
                    }

                    if (mBallDirection == BallDirection.LEFT)
                    {
                        // Per-second rate times frame time. For example, 30 degrees per second at
                        // 60 frames per second changes the roll by 0.5 each frame.
                        mBallZRot -= mBallRoatationPerSec * mult * Time.deltaTime;
                    }
                    else if (mBallDirection == BallDirection.RIGHT)
                    {
                        mBallZRot += mBallRoatationPerSec * mult * Time.deltaTime;
                    }

                    Vector3 rotation = _PlayerVirtualCamera.transform.eulerAngles + new Vector3(0, 0, mBallZRot);
                    _PlayerVirtualCamera.transform.rotation = Quaternion.Slerp(_PlayerVirtualCamera.transform.rotation, Quaternion.Euler(rotation), mCameraTurnSpeed * Time.deltaTime);
                }
            }

            // The speed measured here is the starting point for the push states, which scale it
            // from frame to frame.
            mVirtualCameraSpeed = ((_PlayerVirtualCamera.transform.position - mLastVirtaulCamPosition).magnitude) / Time.deltaTime;
            // The damping is multiplied by the ratio every frame with a floor of 1.5. With a ratio
            // of 0.9 it goes from 10 to 9, then 8.1, down to 1.5.
            mCinemachineTransposerPlayerVirtualCamera.m_ZDamping = Mathf.Clamp(mCinemachineTransposerPlayerVirtualCamera.m_ZDamping * mCinemachineTransposerZDampRatio, 1.5f, 99999f);
        }

        private void OnAudibleConsumed(AudibleManager.AudibleType consumedAudibleType)
        {
            if(this.pMyTurn)
            {
                // Records the time into the turn at which the audible was used. For example, 10
                // seconds minus 7 remaining gives 3.
                CGMatchEvents.RecordAudiblesChosenTimeEvent(this.mTurnDuration - this.pRemainingSecondsInTurn);
            }
        }

        #region Pre-Allocation

        private void PreallocateGamePlayViewIds()
        {
            this.StartCoroutine(this.WaitTillPlayersAvailabilityAndTriggerCallback(()=> {
                this.Log(mLogPrefix, "Pre-allocating game play view ids!");

                if (CGMultiplayerManager.pIsMaster)
                {
                    // 28 IDs in all: ball, goal, goalie, 20 defenders and 5 collectibles.
                    // CacheViewIds reads them back by these positions.
                    int stageViewCount = 1; //ball
                    stageViewCount += 1;    //goal
                    stageViewCount += 1;    //goalie
                    stageViewCount += 20;   //defenders
                    stageViewCount += 5;    //collectibles

                    int[] viewIds = new int[stageViewCount];
                    
                    for (int i = 0; i < viewIds.Length; i++)
                    {
                        // Photon allocates each scene view ID, and the room property below shares
                        // the whole block with the clients.
                        viewIds[i] = PhotonNetwork.AllocateSceneViewID();
                    }

                    CGMultiplayerManager.SetRoomProperty(CACHED_VIEWIDS, viewIds);
                }
            }));
        }

        private void CacheViewIds(int[] viewIds)
        {
            this.Log(mLogPrefix, "Caching game play view ids!");

            if (this.mPreallocatedViewIds == null)
                this.mPreallocatedViewIds = new int[viewIds.Length];

            this.mPreallocatedViewIds = viewIds;

            //ball
            CGPhotonView ballView = this.mBall.GetComponent<CGPhotonView>();
            // The ball's view is moved to the front of the list and given the ID at index 0.
            this.mNetworkViews.Remove(ballView);
            this.mNetworkViews.Insert(0, ballView);
            this.mNetworkViews[0].viewID = viewIds[0];

            //goalie
            this.mGoalieViewID = viewIds[2];

            int start = 3;
            int end = start + 20;
            //defender
            this.mCachedDefenderViewIDs = new List<int>(20);
            this.mCachedCollectibleViewIds = new List<int>(5);

            // The defender list restarts empty alongside the new pools.
            this.mDefenders = new List<Defender>();

            for (int i = start; i < end; i++)
            {
                this.mCachedDefenderViewIDs.Add(viewIds[i]);
            }

            //ignore goal post

            start += this.mCachedDefenderViewIDs.Count;
            end = start + 5;
            //collectibles
            
            for (int i = start; i < viewIds.Length; i++)
            {
                // Collectible IDs run from index 23 to the end of the block, which is five IDs
                // with the master's layout.
                this.mCachedCollectibleViewIds.Add(viewIds[i]);
            }

            (this.pLocalPlayer as KOTournamentPlayer).pIsViewIdsAssigned = true;

            // A bot has no client of its own, so its flag is set here.
            if (this.pOpponentPlayer.IsBot)
                this.GetPlayerAs<KOTournamentPlayer>(this.pOpponentPlayer).pIsViewIdsAssigned = true;

            // Every ID in the block is registered with Photon as manually allocated.
            for (int i = 0; i < viewIds.Length; i++)
            {
                PhotonNetwork.manuallyAllocatedViewIds.Add(viewIds[i]);
            }
        }

        private IEnumerator WaitForViewIdsAssignment()
        {
            // The player references are captured once. The wait ends when both flags are true, and
            // CacheViewIds sets the flag for the local player and for a bot.
            var localPlayer = this.GetPlayerAs<KOTournamentPlayer>(this.pLocalPlayer);
            var opponentPlayer = this.GetPlayerAs<KOTournamentPlayer>(this.pOpponentPlayer);

            yield return new WaitUntil(() => {
                return localPlayer.pIsViewIdsAssigned && opponentPlayer.pIsViewIdsAssigned;
            });

            this.OnBothPlayersViewIdsAssigned();
        }

        #endregion

        #region Events

//-----------------------------------------------------------------------------------------------------------------------
//- Events ----------------------------------------------------------------------------------------------------------
        private void SubscribeEvents()
        {
            ScenarioLogic.OnScenarioStart += this.OnScenarioStart;
            this.mScenarioLogic.OnScenarioComplete += this.OnScenarioComplete;
            this.mScenarioLogic.player.OnApproachAnimationComplete += this.OnApproachComplete;
            this.mScenarioLogic.OnDefenderReady += this.OnDefenderReady;
            this.mScenarioLogic.goalieController.OnGoalieReplaced += this.OnGoalieReplaced;
            this.mHud.OnQuit += this.OnQuitMatch;
            this.mHud.OnShotfeedbackAnimOut += this.OnShotfeedbackAnimEnds;
            this.mTransition.OnApproachTransitionEnd += this.OnBallApproachTransitionEnd;
            // The aim-done event has two handlers: OnAimDone re-enables swipes, and OnBallAimDone
            // marks the aim done for the hand hint.
            AimControlManager.OnBallAimDone += this.OnAimDone;
            ScenarioLogic.OnProcessCollectible += this.OnCollectiblesReady;
            PrototypePlayer.OnKickImpactTrigger += this.OnKick;
            ConnectivityMonitor.AddListener(this.OnInternetStateChange);
            CGMultiplayerManager.OnNetworkEventCall += this.OnNetworkEvent;
			AimControlManager.OnBallAimDone += this.OnBallAimDone;

			Goal.OnGoal += this.OnGoal;
            Goal.OnMiss += this.OnMiss;

            AudibleManager.OnAudibleConsumed += this.OnAudibleConsumed;
        }

        private void UnSubscribeEvents()
        {
            // Mirrors SubscribeEvents and removes the same handlers.
            ScenarioLogic.OnScenarioStart -= this.OnScenarioStart;
            this.mScenarioLogic.OnScenarioComplete -= this.OnScenarioComplete;
            this.mScenarioLogic.player.OnApproachAnimationComplete -= this.OnApproachComplete;
            this.mScenarioLogic.OnDefenderReady -= this.OnDefenderReady;
            this.mScenarioLogic.goalieController.OnGoalieReplaced -= this.OnGoalieReplaced;
            this.mHud.OnQuit -= this.OnQuitMatch;
            this.mTransition.OnApproachTransitionEnd -= this.OnBallApproachTransitionEnd;
            AimControlManager.OnBallAimDone -= this.OnBallAimDone;
            this.mHud.OnShotfeedbackAnimOut -= this.OnShotfeedbackAnimEnds;
            ScenarioLogic.OnProcessCollectible -= this.OnCollectiblesReady;
            CGMultiplayerManager.OnNetworkEventCall -= this.OnNetworkEvent;
            AimControlManager.OnBallAimDone -= this.OnAimDone;
            PrototypePlayer.OnKickImpactTrigger -= this.OnKick;
            ConnectivityMonitor.RemoveListener(this.OnInternetStateChange);
            Goal.OnGoal -= this.OnGoal;
            Goal.OnMiss -= this.OnMiss;
            AudibleManager.OnAudibleConsumed -= this.OnAudibleConsumed;
        }

//------------------------------------------------------------------------------------------------------------------
//- Spectator Cameras -----------------------------------------------------------------------------------------------
        private void InitSpectatorCameras()
        {
            // Finds the spectator camera among the field camera parent's children, inactive ones
            // included.
            this.mPlayerSpecCam = this.mScenarioLogic.cam.transform.parent.GetComponentInChildren<PlayerPerspectiveSpectatorCamera>(true);
            
            this.DisableSpectatorCameras();
        }

        private void DisableSpectatorCameras()
        {
            // Deactivates the camera, drops its look target and restores its parent.
            this.mPlayerSpecCam.gameObject.SetActive(false);
            
            this.mPlayerSpecCam.SetLookAtTarget(null);
            
            this.mPlayerSpecCam.ResetParent();
        }

        private void EnableSpectatorCameras()
        {
            this.mPlayerSpecCam.gameObject.SetActive(true);
        }

        private void SetupSpectatorCameraPosition()
        {
            this.mPlayerSpecCam.SetLookAtTarget(this.mPlayer.transform);
            this.mPlayerSpecCam.Init();
            this.mPlayerSpecCam.SetGoaliePosition(this.mScenarioLogic.goalieController.transform);
        }

        private void StartInitialSpectatorCameraMovement()
        {
            this.mPlayerSpecCam.pStartInitialMovement = false;
        }

        #endregion

        private void PopulateViewsForDefender(CGPhotonView view)
        {
            if (view != null)
            {
                if (!this.mNetworkViews.Contains(view))
                {
                    // Takes the last unused defender ID. It is assigned and removed from the pool
                    // only when Photon has no view registered under that ID yet.
                    int viewIdToSet = this.mCachedDefenderViewIDs[this.mCachedDefenderViewIDs.Count - 1];
                    if (!PhotonNetwork.networkingPeer.photonViewList.ContainsKey(viewIdToSet))
                    {
                        view.viewID = viewIdToSet;
                        this.mNetworkViews.Add(view);
                        this.mCachedDefenderViewIDs.Remove(viewIdToSet);
                    }
                }

                //disable observed components that might be sending wrong data be default
                for (int i = 0; i < view.ObservedComponents.Count; i++)
                {
                    (view.ObservedComponents[i] as MonoBehaviour).enabled = false;
                }
            }
        }

        /// <summary>
        /// Same scheme as for defenders, using the collectible pool. Here the view must not be
        /// null.
        /// </summary>
        private void PopulateViewsForCollectibles(CGPhotonView view)
        {
            if (!this.mNetworkViews.Contains(view))
            {
                int viewIdToSet = this.mCachedCollectibleViewIds[this.mCachedCollectibleViewIds.Count - 1];

                if (!PhotonNetwork.networkingPeer.photonViewList.ContainsKey(viewIdToSet))
                {
                    view.viewID = this.mCachedCollectibleViewIds[this.mCachedCollectibleViewIds.Count - 1];
                    this.mNetworkViews.Add(view);
                    this.mCachedCollectibleViewIds.RemoveAt(this.mCachedCollectibleViewIds.Count - 1);
                }
            }

            //disable observed components that might be sending wrong data be default
            for (int i = 0; i < view.ObservedComponents.Count; i++)
            {
                (view.ObservedComponents[i] as MonoBehaviour).enabled = false;
            }
        }

        #region Approach Transition

        private void OnBallApproachTransitionEnd(Camera transitionCamera, Quaternion transitionBallRotation)
        {
            // Starts the run-up, then shows the ghost ball with the rotation the transition ball
            // ended on.
            if (this.mScenarioLogic != null)
                this.mScenarioLogic.StartApproach();

            if (this.mPlayer != null && this.mPlayer.ghostBall != null)
            {
                this.mPlayer.UpdateGhostBallPosition(this.mPlayer.GhostBallPosition);
                this.mPlayer.ghostBall.SetActive(true);
                this.mPlayer.ghostBall.transform.Find("BallCore").rotation = transitionBallRotation;
            }

            // Pans the transition camera onto the field camera over the length of the approach
            // clip.
            this.StartCoroutine(this.MoveTransitionCameraTowardsFieldCamera(transitionCamera));

            AudioGameplayController.pInstance.OnCameraPan();
        }

        private IEnumerator MoveTransitionCameraTowardsFieldCamera(Camera transitionCamera)
        {
            float elapsedTime = 0;
            float time = this.mPlayer.ApproachClip.length;

            // The player layer is added to the transition camera for the pan and removed again
            // afterwards.
            transitionCamera.cullingMask |= (1 << this.mPlayer.gameObject.layer);

            Vector3 initialPos = transitionCamera.transform.position;
            Quaternion initialRotation = transitionCamera.transform.rotation;
            float initialFov = transitionCamera.fieldOfView;

            while (elapsedTime < time)
            {
                // Example: 0.6 seconds into a 1.2 second clip, position, rotation and field of
                // view are halfway between the start and the field camera.
                transitionCamera.transform.position = Vector3.Lerp(initialPos, this.mScenarioLogic.cam.transform.position, elapsedTime / time);
                transitionCamera.transform.rotation = Quaternion.Lerp(initialRotation, this.mScenarioLogic.cam.transform.rotation, elapsedTime / time);
                transitionCamera.fieldOfView = Mathf.Lerp(initialFov, this.mScenarioLogic.cam.pCamera.fieldOfView, elapsedTime / time);

                elapsedTime += Time.deltaTime;
                yield return null;
            }

            // The field camera takes over, and the transition camera and its parent are switched
            // off.
            this.mScenarioLogic.cam.pCamera.enabled = true;

            transitionCamera.gameObject.SetActive(false);
            transitionCamera.cullingMask &= ~(1 << this.mPlayer.gameObject.layer);
            transitionCamera.transform.parent.gameObject.SetActive(false);

            AudioGameplayController.pInstance.OnCameraAnimComplete(this.pTurn);

            this.mHud.HideTransitionIfOpen(new System.Action(OnTransitionHidden));
        }

        #endregion

        private void AddTotalPlayerShotsOnTimerOver()
        {
            KOTournamentPlayer inPlayer = null;

            if (!this.pMyTurn)
            {
                inPlayer = this.GetPlayerAs<KOTournamentPlayer>(this.pOpponentPlayer);
            }
            else
            {
                inPlayer = this.GetPlayerAs<KOTournamentPlayer>(this.pLocalPlayer);
            }

            if (inPlayer != null)
            {
                // The shot is counted only on the client that owns that count, meaning the local
                // player or a bot.
                if (inPlayer.IsLocal || inPlayer.IsBot)
                {
                    inPlayer.TotalShots++;
                }
            }
        }

        private void OnAimDone()
        {
            if (this.pMyTurn && this.mScenarioLogic != null)
            {
                // Swipes follow the connection state and stay on only while connected and in the
                // room.
                this.mScenarioLogic.AcceptingSwipes = CGMultiplayerManager.pIsConnected && CGMultiplayerManager.pIsInRoom;
            }
        }

        private void OnInternetStateChange(ConnectivityMonitor.Status status)
        {
            if (this.mFirstTurnWasDecided && this.pMyTurn && this.mSetDurtaion && CGMatch.pCurrentMatch != null && CGMatch.pCurrentMatch.GetStatus() == CGMatch.Status.Started)
            {
                // During a live kicking turn, swipes are allowed while online or still connected,
                // and blocked otherwise.
                if (status == ConnectivityMonitor.Status.Online || CGMultiplayerManager.pIsConnected)
                {
                    if (this.mScenarioLogic != null)
                    {
                        this.mScenarioLogic.AcceptingSwipes = true;
                    }
                }
                else
                {
                    if (this.mScenarioLogic != null)
                    {
                        this.mScenarioLogic.AcceptingSwipes = false;
                    }
                }
            }
        }

        private void OnTransitionHidden()
        {
            if (this.pMyTurn)
            {
                // The kicker gets a thin aim line and fresh ball stats. The passive side gets a
                // wider line and starts the spectator camera.
                AimControlManager.SetLineRendererWidth(0.05f);
                AimControlManager.RefreshBallStats();

                AudioGameplayController.pInstance.PlayGetReady();
            }
            else
            {
                AimControlManager.SetLineRendererWidth(0.12f);
                this.EnableSpectatorCameras();
                this.StartInitialSpectatorCameraMovement();
            }
        }

        private void OnFinishedTurn(bool timerOver)
        {
            // Guards against a second call in the same turn, from the timer path or from the move
            // path.
            if (this.mTurnFinished)
            {
                return;
            }

            this.Log(mLogPrefix,"Turn finished, starting next turn if rounds aren't over!");

            this.RevokeOwnershipForViews(this.mNetworkViews);
            // Defenders are cleared so that WaitAndRequestForControl counts the next scenario's
            // defenders afresh.
            this.mDefenders.Clear();

            this.mSetDurtaion = false;
           
            this.mTurnFinished = true;
            this.mNewTurnDecided = false;

            // The turn owner is captured before any state changes, for the tie transition's
            // direction.
            bool myTurn = this.pMyTurn;

            if (this.pIsBotsTurn)
            {
                this.StopCoroutine("WaitAndDoSetupForBotKick");
            }
            else if (myTurn)
            {
                this.mScenarioLogic.AcceptingSwipes = false;
                this.mHud.OnTurnOver();
                
                if(this.pOpponentPlayer.IsBot)
                {
                    this.GetPlayerAs<KOTournamentBotPlayer>(this.pOpponentPlayer).StopChatMessages();
                }
            }

            float? timerOverDelay = null;

            // A timeout waits for the times-up feedback before moving on.
            if (timerOver)
                timerOverDelay = this.mHud._ShotfeedbackWaitDelay;

            if (!this.AreRoundsOver())
            {
                this.mScenarioLogic.Cancel();

                if (this.CanDecideNextTurn())
                {
                    if (timerOver)
                    {
                        // For example, a feedback delay of 1.5 seconds gives 2.3 seconds before
                        // the next turn is decided.
                        this.StartCoroutine(this.WaitAndDecideNextTurn(timerOverDelay.Value + 0.8f));
                    }
                    else
                    {
                        this.DecideNextTurn();
                    }
                }
                else if (this.Tied())
                {
                    // A tie after regulation shows a tie banner for 1.7 seconds, then decides the
                    // next turn after 1 second and shows the transition.
                    this.mHud.ShowMatchTied(true, 1.7f, () =>
                    {
                        this.StartCoroutine(this.WaitAndDecideNextTurn(1));
                        this.mHud.ShowTransition(!myTurn, true, this.pTurn);
                    });
                    
                    this.mHud.DoSetupForMatchTied();
                }
            }
            else
            {
                // The match ends after 1 second following a timeout, and after 0.1 seconds
                // otherwise.
                this.StartCoroutine(this.WaitAndDecideGame(timerOver ? 1 : 0.1f));
            }
        }

        private bool CanDecideNextTurn()
        {
            // With 5 shots, turns below 10 always continue, and an untied score always continues.
            // A tie continues only on an odd turn past 10. So turn 10 tied returns false and leads
            // to the tie banner, turn 11 tied returns true, and turn 12 tied returns false.
            return (this.pTurn < this.mTotalShots * 2 || !this.Tied() || (this.pTurn > (this.mTotalShots * 2) && (this.pTurn % 2 != 0)));
        }

        /// <summary>
        /// Shows the times up and hides after specified delay for given turn.
        /// </summary>
        /// <returns>The times up and hide with delay for turn.</returns>
        private IEnumerator ShowTimesUpAndHideWithDelayForTurn(bool previousTurn, float delay)
        {
            this.mHud.SetTimesUpObjectStatus(true);

            // The emoji panel is hidden when the turn that timed out was not the local player's.
            if (GuiSingleton<UIEmojiPanel>.HasInstance() && !previousTurn)
            {
                GuiSingleton<UIEmojiPanel>.Instance.HidePanel();
            }

            yield return new WaitForSeconds(delay + 0.6f);

            this.mHud.SetTimesUpObjectStatus(false);

            // The hook receives the inverted flag, which is the side of the coming turn.
            this.OnTimesUpObjHidden(!previousTurn);
        }

        private IEnumerator WaitAndRequestForControl(bool myTurn)
        {
            // Against a human with registered views, ownership is revoked first. The loop below
            // then waits for the views to come back.
            if (!this.pOpponentPlayer.IsBot && this.mNetworkViews.Count > 0)
            {
                this.RevokeOwnershipForViews(this.mNetworkViews);

                int total_views = 0;

                // This waits until the local player owns all the views again after revoking them;
                // the owned views are counted afresh on every pass.
                while (total_views < this.mNetworkViews.Count)
                {
                    total_views = 0;
                    for (int i = 0; i < this.mNetworkViews.Count; i++)
                    {
                        if (this.mNetworkViews[i].ownerId == PhotonNetwork.player.ID)
                        {
                            total_views++;
                        }
                    }

                    yield return null;
                }
            }

            if (myTurn)
            {
                this.mHud.DoSetupForNextLoadout();
            }

            // Passing true turns the observed components off while the scenario loads.
            this.SetNetworkInformationTransferForTransferedOwnership(true);

            while (!CGMultiplayerManager.pIsConnected || !CGMultiplayerManager.pIsInRoom)
            {
                yield return null;
            }

            this.mMatchLogic.pScenarioComplete = false;

            // Even turns load a new scenario and odd turns repeat it. Turn 0 gives scenario 0,
            // turn 1 repeats it, and turn 2 gives scenario 1, so both players shoot the same
            // scenario in each round.
            this.LoadScenarioForOwnerRequest();

            // On the first turn the transition is shown here.
            if (this.pTurn == 0)
            {
                this.mHud.ShowTransition(this.pMyTurn, true, this.pTurn);
            }

            yield return new WaitForSeconds(this.mMatchLogic.nextSequenceDelay);

            ScenarioData data = this.mScenarioLogic.pScenarioData;

            // When the scenario has obstacles, this waits until OnDefenderReady has collected one
            // defender per obstacle.
            if (data != null && data.obstacles != null && data.obstacles.Count > 0)
            {
                yield return new WaitUntil(()=>
                {
                    return this.mScenarioLogic.pScenarioData.obstacles.Count == this.mDefenders.Count;
                });
            }

            //ball and defenders become transfer-able
            this.SetNetworkInformationTransferForTransferedOwnership(true); //need to set again to include defenders.
            // Defender scripts run only on the side that simulates the kick: the kicker, or the
            // local client on a bot's turn.
            this.DisableDefenders(this.pMyTurn || this.pIsBotsTurn);

            this.DisableOverridingFactors();

            this.OnAllDefendersLoaded();

            yield return new WaitForEndOfFrame();

            // Split by side: the passive side shows the opponent's outfit, while the kicker
            // applies its own and starts its scenario.
            if (!myTurn)
            {
                this.DoSetupForOpponentsTurn();
            }
            else
            {
                this.RequestOwnershipAndDoSetupForMyTurn();
            }
            
        }

        /// <summary>
        /// Awake any components that should run when opponent is turn, eg disable any ownership helper objects.
        /// </summary>
        private void DoSetupForOpponentsTurn()
        {
            // The ball is made kinematic on the passive side, and the opponent's outfit goes on
            // the mannequin.
            this.mPlayer.ballRigidbody.isKinematic = true;
            this.ApplyOutfit(this.GetPlayerAs<KOTournamentPlayer>(this.pOpponentPlayer));
            this.mHud.HideBallContainer();
        }

        /// <summary>
        /// Request ownership for required network objects.
        /// </summary>
        private void RequestOwnershipAndDoSetupForMyTurn()
        {
            this.ApplyOutfit((KOTournamentPlayer)this.pLocalPlayer);
            {
                // Sets the grant flag and calls the grant handler directly, which resets and
                // starts the kicker's scenario.
                this.mOwnershipWereGranted = true;
                this.OnLocalPlayersOwnershipGranted();
            }
        }

        private void UnAllocateViewIDsForViews()
        {
            for (int i = 0; i < this.mNetworkViews.Count; i++)
            {
                if (this.mNetworkViews[i] != null)
                {
                    // Each view is cleaned from Photon, its ID unallocated, and its ID, transfer
                    // flag and prefix reset.
                    PhotonNetwork.networkingPeer.LocalCleanPhotonView(this.mNetworkViews[i]);
                    PhotonNetwork.UnAllocateViewID(this.mNetworkViews[i].viewID);
                    this.mNetworkViews[i].viewID = 0;
                    this.mNetworkViews[i].OwnerShipWasTransfered = false;
                    this.mNetworkViews[i].prefix = -1;
                }
            }

            // Pool IDs that were never bound to a view are returned to Photon as well.
            if (this.mCachedDefenderViewIDs != null)
            {
                for (int i = 0; i < this.mCachedDefenderViewIDs.Count; i++)
                {
                    PhotonNetwork.UnAllocateViewID(this.mCachedDefenderViewIDs[i]);
                }
            }

            if (this.mCachedCollectibleViewIds != null)
            {
                for (int i = 0; i < this.mCachedCollectibleViewIds.Count; i++)
                {
                    PhotonNetwork.UnAllocateViewID(this.mCachedCollectibleViewIds[i]);
                }
            }
        }

        private void SetNetworkInformationTransferForTransferedOwnership(bool disable, bool force = false)
        {
            // Turns every registered view's observed components off when disable is true and on
            // when it is false. Views on inactive objects are skipped unless force is set.
            for (int i = 0; i < this.mNetworkViews.Count; i++)
            {
                if (this.mNetworkViews[i].ObservedComponents != null)
                {
                    for (int j = 0; j < this.mNetworkViews[i].ObservedComponents.Count; j++)
                    {
                        if (this.mNetworkViews[i].gameObject.activeInHierarchy || force)
                        {
                            (this.mNetworkViews[i].ObservedComponents[j] as MonoBehaviour).enabled = !disable;
                        }
                    }
                }
            }
        }

        private void SubscribePlayerEvents(SelneRa.Gameplay.Player inPlayer)
        {
            // The local player gets shot, ball-select, app-status and chat handlers. The opponent
            // gets shot, ball-select and chat handlers. The chat handlers tag the message with the
            // sender's side.
            if (inPlayer.IsLocal)
            {
                KOTournamentPlayer localPlayer = inPlayer as KOTournamentPlayer;
                
                localPlayer.OnShotCompleted += this.OnShotEnd;
                localPlayer.OnNewBallSelect += this.OnPlayerSelectingNewBall;
                localPlayer.OnAppStatusChange += this.OnPlayerAppStatusChanged;
                localPlayer.OnChatMessageReceived += (emojiId) =>
                {
                    this.mHud.OnPlayerSentMessage(emojiId, true);
                };
            }
            else
            {
                KOTournamentPlayer opponentPlayer = inPlayer as KOTournamentPlayer;
                opponentPlayer.OnShotCompleted += this.OnShotEnd;
                opponentPlayer.OnAppStatusChange -= this.OnPlayerAppStatusChanged;
                opponentPlayer.OnNewBallSelect += this.OnPlayerSelectingNewBall;
                opponentPlayer.OnChatMessageReceived += (emojiId) =>
                {
                    this.mHud.OnPlayerSentMessage(emojiId, false);
                };
            }
        }

        private void UnsubscribePlayerEvents(SelneRa.Gameplay.Player inPlayer)
        {
            if (inPlayer.IsLocal)
            {
                KOTournamentPlayer localPlayer = inPlayer as KOTournamentPlayer;
                localPlayer.OnShotCompleted -= this.OnShotEnd;
                localPlayer.OnNewBallSelect -= this.OnPlayerSelectingNewBall;
                localPlayer.OnChatMessageReceived -= (emojiId) =>
                {
                    this.mHud.OnPlayerSentMessage(emojiId, true);
                };
            }
            else
            {
                KOTournamentPlayer opponentPlayer = inPlayer as KOTournamentPlayer;
                opponentPlayer.OnShotCompleted -= this.OnShotEnd;
                opponentPlayer.OnNewBallSelect -= this.OnPlayerSelectingNewBall;
                opponentPlayer.OnChatMessageReceived -= (emojiId) =>
                {
                    this.mHud.OnPlayerSentMessage(emojiId, false);
                };
            }
        }

        private void OnEmojiOrMessageSent(string Id)
        {
            var localPlayer = this.pLocalPlayer as KOTournamentPlayer;
            // Forwards the chosen emoji or message ID through the local player.
            localPlayer.SendChatMessage(Id);
        }

        private void OnScenarioStart(string inScenarioName, bool isBonusShot)
        {
            // On the passive side, this static event runs the same start routine the kicker
            // reaches through the ownership grant.
            if (!this.pMyTurn)
            {
                this.OnLocalPlayerScenarioStart();
            }
        }

        private void BeginSetupForGoalPost(bool enableTransparent)
        {
            // If the stage is not loaded yet, the goalpost setup waits for it.
            if (this.mMatchLogic.GetLoadedStage() == null)
            {
                this.StartCoroutine(this.WaitTillStageLoaded(enableTransparent));
            }
            else
            {
                this.DoSetupForGoalPost(enableTransparent);
            }
        }

        private void DoSetupForGoalPost(bool enableTransparent)
        {
            // Does nothing when the loaded stage has no goalpost behaviour.
            TurnbasedStageGoalpostBehaviour goalpost = this.mMatchLogic.GetLoadedStage().GetComponent<TurnbasedStageGoalpostBehaviour>();

            if (goalpost)
            {
                goalpost.SetGoalPostState(enableTransparent);
            }
        }

        private IEnumerator WaitTillStageLoaded(bool enableTransparent)
        {
            yield return new WaitUntil(() => {
                return this.mMatchLogic.GetLoadedStage() != null;
            });

            this.DoSetupForGoalPost(enableTransparent);
        }

        private void OnScenarioComplete(ScenarioLogic inLogic, bool inBonusShot, bool isGoal)
        {
            if (this.mFirstTurnWasDecided)
            {
                // Only the side that played the shot calls the completion hook. The log reads the
                // first registered view, so the list must not be empty here.
                if (this.pMyTurn || this.pIsBotsTurn)
                {
                    this.Log(mLogPrefix, "Scenario complete, sending move complete!, is owner " + this.mNetworkViews[0].isMine);
                    this.OnLocalPlayerScenarioComplete();
                }
            }
        }

        protected IEnumerator WaitAndStartShotReplay(float waitDelay)
        {
            yield return new WaitForSeconds(waitDelay);

            this.StartReplay();
        }

        private void StartReplay()
        {
            // A slow-motion replay runs only for the kicker, and only when the recap has recorded
            // something it can replay.
            if (this.pMyTurn && this.mGoalRecap.pCanReplay)
            {
                this.DisableCineMachineForPlayer();
                this.mTransition.StartSlowMotionTransition(this.mGoalRecap._Ball.transform, this.mScenarioLogic.goalieController.pPredictedPoint);
                this.mGoalRecap.StartRecap();
            }
        }

        private IEnumerator WaitAndSetGoalStatus()
        {
            // Without a replay, the goal status shows after 0.5 seconds. With one, it shows after
            // 2 seconds, and OnSlowMoGoalOrMiss also sets it when the recap reports the result.
            if (!this.mGoalRecap.pCanReplay)
            {
                yield return new WaitForSeconds(0.5f);

                this.SetGoalTransitionStatus();
            }
            else
            {
                this.mGoalRecap.OnGoalOrMissEvent += this.OnSlowMoGoalOrMiss;

                yield return new WaitForSeconds(2f);

                this.mGoalRecap.OnGoalOrMissEvent -= this.OnSlowMoGoalOrMiss;

                this.SetGoalTransitionStatus();
            }
        }

        private IEnumerator WaitAndRefreshGoalStatusSilent(float delay, params KOTournamentPlayer[] players)
        {
            if (players != null)
            {
                yield return new WaitForSeconds(delay);

                // Nothing happens when players is null. Otherwise each player that has a scoring
                // sequence gets a silent HUD refresh on its side.
                for (int i = 0; i < players.Length; i++)
                {
                    if (players[i] != null && players[i].ShotScoringSequence != null)
                    {
                        this.mHud.SetGoalTransitionStatusSilent(players[i].IsLocal);
                    }
                }
            }
        }

        private void OnSlowMoGoalOrMiss()
        {
            this.mGoalRecap.OnGoalOrMissEvent -= this.OnSlowMoGoalOrMiss;

            this.StopCoroutine("WaitAndSetGoalStatus");

            this.SetGoalTransitionStatus();
        }

        private void SetGoalTransitionStatus()
        {
            // Uses the last shot score in the match state, where a score above 0 is a goal.
            this.mHud.SetGoalTransitionStatus(StageManager.matchStateData.GetLastShotScore() > 0, true, false);
        }

        private void EnableCineMachineForPlayer()
        {
            //to add lag to the ball rotation to mimic curve
            mBallDirection = BallDirection.NONE;
            // Resets the curl side, the look-at flag and the damp ratio for this kick, and
            // measures the distance used by LateUpdate's FOLLOW state.
            mInitialDistance = Vector3.Distance(mBall.position, Vector3.zero);
            mCanVirtualCamLookAtBall = true;
            mCinemachineTransposerZDampRatio = mInitialSpeedDamp;

            this.mScenarioLogic.cam.enabled = false;
            currentVirtualCameraState = CameraState.FOLLOW;
            mLastVirtaulCamPosition = _PlayerVirtualCamera.transform.position;

            if (mCinemachineTransposerPlayerVirtualCamera == null)
            {
                mCinemachineTransposerPlayerVirtualCamera = _PlayerVirtualCamera.GetCinemachineComponent<CinemachineTransposer>();
            }

            _PlayerVirtualCamera.Follow = mBall;
            // The follow offset is the field camera position minus the ball position, so the
            // virtual camera starts exactly where the field camera was.
            Vector3 offset = this.mScenarioLogic.cam.transform.position - mBall.position;
            mCinemachineTransposerPlayerVirtualCamera.m_FollowOffset = new Vector3(offset.x, offset.y, offset.z);
            // Z damping starts at 10 on each kick and is scaled down in UpdateCameraPosition to a
            // floor of 1.5.
            mCinemachineTransposerPlayerVirtualCamera.m_ZDamping = 10f;

            _PlayerCinemachineBrain.OutputCamera.enabled = true;

            this.SetCinemachineCullMaskForPlayersAndDefenders(true);
        }

        private void DisableCineMachineForPlayer()
        {
            // Output off and targets cleared, so LateUpdate stops moving the camera.
            _PlayerCinemachineBrain.OutputCamera.enabled = false;
            _PlayerVirtualCamera.Follow = null;
            _PlayerVirtualCamera.LookAt = null;
        }

        private void SetCullingMaskForMainCamera(bool set)
        {
            // Setting ORs in the bits of the player, Defender and ball layers, and clearing ANDs
            // them out. For example, a player on layer 9 adds or removes bit 512.
            if (set)
            {
                this.mScenarioLogic.cam.pCamera.cullingMask = (this.mScenarioLogic.cam.pCamera.cullingMask | (1 << this.mPlayer.gameObject.layer));
                this.mScenarioLogic.cam.pCamera.cullingMask = (this.mScenarioLogic.cam.pCamera.cullingMask | (1 << LayerMask.NameToLayer("Defender")));
                this.mScenarioLogic.cam.pCamera.cullingMask = (this.mScenarioLogic.cam.pCamera.cullingMask | (1 << this.mBall.gameObject.layer));
            }
            else
            {
                this.mScenarioLogic.cam.pCamera.cullingMask = (this.mScenarioLogic.cam.pCamera.cullingMask & ~(1 << this.mPlayer.gameObject.layer));
                this.mScenarioLogic.cam.pCamera.cullingMask = (this.mScenarioLogic.cam.pCamera.cullingMask & ~(1 << LayerMask.NameToLayer("Defender")));
                this.mScenarioLogic.cam.pCamera.cullingMask = (this.mScenarioLogic.cam.pCamera.cullingMask & ~(1 << this.mBall.gameObject.layer));
            }
        }

        protected void SetCinemachineCullMaskForPlayersAndDefenders(bool set)
        {
            // Same layer bits as the field camera mask, applied to the follow camera's output.
            if (set)
            {
                _PlayerCinemachineBrain.OutputCamera.cullingMask = (_PlayerCinemachineBrain.OutputCamera.cullingMask | (1 << this.mPlayer.gameObject.layer));
                _PlayerCinemachineBrain.OutputCamera.cullingMask = (_PlayerCinemachineBrain.OutputCamera.cullingMask | (1 << LayerMask.NameToLayer("Defender")));
                _PlayerCinemachineBrain.OutputCamera.cullingMask = (_PlayerCinemachineBrain.OutputCamera.cullingMask | (1 << this.mBall.gameObject.layer));
            }
            else
            {
                _PlayerCinemachineBrain.OutputCamera.cullingMask = (_PlayerCinemachineBrain.OutputCamera.cullingMask & ~(1 << this.mPlayer.gameObject.layer));
                _PlayerCinemachineBrain.OutputCamera.cullingMask = (_PlayerCinemachineBrain.OutputCamera.cullingMask & ~(1 << LayerMask.NameToLayer("Defender")));
                _PlayerCinemachineBrain.OutputCamera.cullingMask = (_PlayerCinemachineBrain.OutputCamera.cullingMask & ~(1 << this.mBall.gameObject.layer));
            }
        }

        private void OnGoal(Rigidbody ball)
        {
            // A goal triggers the same push sequence as a miss, through OnPlayerHitGoal.
            this.OnPlayerHitGoal();
        }

        private void OnMiss()
        {
            if (this.pMyTurn)
            {
	            mCanVirtualCamLookAtBall = false;
	            StartCoroutine(PushVirtualCamFwdAndBack(0.9f));
            }
        }

        private IEnumerator PushVirtualCamFwdAndBack(float delay)
        {
            // Timeline for a delay of 0.9: wait 0.45 seconds, push forward for 0.9 seconds, pull
            // back for 1.35 seconds, then hold still.
            yield return new WaitForSeconds(delay * 0.5f);

            //to not let camera follow the ball
            StopFollowPlayerVirtualCamera();
            currentVirtualCameraState = CameraState.PUSHFORWARD;
            yield return new WaitForSeconds(delay);

            currentVirtualCameraState = CameraState.PUSHBACKWARD;
            yield return new WaitForSeconds(delay * 1.5f);

            currentVirtualCameraState = CameraState.NONE;
        }

        private void StopFollowPlayerVirtualCamera()
        {
            _PlayerVirtualCamera.Follow = null;
            _PlayerVirtualCamera.LookAt = null;
        }

        private void OnPlayerSelectingNewBall(SelneRa.Gameplay.Player inPlayer)
        {
            // The local player and a bot update aim control with the new ball. A human opponent's
            // ball is shown on the mannequin during the opponent's turn.
            if (inPlayer.IsLocal)
            {
	            var player = inPlayer as KOTournamentPlayer;
	            AimControlManager.OnNewBallSelect(player.pNewEquippedBallID);
            }
            else if(inPlayer.IsBot)
            {
                var player = inPlayer as KOTournamentPlayer;
                AimControlManager.OnNewBallSelect(player.pNewEquippedBallID);
            }
			else if (!this.pMyTurn)
			{
				if (Mannequin.HasInstance())
				{
					Mannequin.Instance[ArticleType.Ball] = CatalogueManager.GetArticleByID(ArticleType.Ball, this.GetPlayerAs<KOTournamentPlayer>(inPlayer).pNewEquippedBallID);
				}
			}
        }

        private void OnApproachComplete(PrototypePlayer inPlayer)
        {
            // Once both players are reachable, the kicker publishes its ghost ball position.
            // Against a bot it also starts the bot's audibles and chat.
            this.StartCoroutine(this.WaitTillPlayersAvailabilityAndTriggerCallback(() => {
                this.Log(mLogPrefix, "Approach complete, is my turn " + this.pMyTurn + " is owner " + this.mNetworkViews[0].isMine);
                if (this.pMyTurn)
                {
                    CGMultiplayerManager.SetRoomProperty(PLAYER_APPROACH_COMPLETE, this.mScenarioLogic.player.GhostBallPosition);

                    if (this.pOpponentPlayer.IsBot)
                    {
                        this.StartCoroutine(this.WaitAndActivateAudiblesForPlayer());
                        this.StartCoroutine(this.WaitAndStartEmojiChat());
                    }
                }
            }));

            // The kicker re-enables swipes and records the ball position before the kick.
            if (this.pMyTurn)
            {
                this.OnAimDone();
                CGMatchEvents.RecordBallPositionBeforeKickEvent(inPlayer.GhostBallPosition);
            }
        }

        private void SetRawPositionAndRotationOfCinemachine()
        {
            /*
             * Setting cinemachine position with camera position otherwise cinemachine applies damping and lag it inherits the cam's position
             */
            _PlayerVirtualCamera.SetStateRawPosition(this.mScenarioLogic.cam.transform.position);
            // Position and rotation are also copied onto the transform to match the field camera.
            _PlayerVirtualCamera.transform.position = this.mScenarioLogic.cam.transform.position;
            _PlayerVirtualCamera.transform.rotation = this.mScenarioLogic.cam.transform.rotation;
        }

        private IEnumerator HandAnimationTimer()
        {
            this.mIsAimDone = false;
            int animShownForHandDownCount = 0;
            int animShownForHandUpCount = 0;

            // With no time left, it waits two seconds. It then idles until 5 seconds remain.
            if (this.pRemainingSecondsInTurn <= 0)
            {
                yield return new WaitForSeconds(2);
            }

            while (this.pRemainingSecondsInTurn > 5)
            {
                yield return new WaitForSeconds(1);
            }

            // Each second it shows a hand hint for the current aim state, at most twice per state.
            while (this.pRemainingSecondsInTurn > 0)
            {
                if (!this.mIsAimDone)
                {
                    if (animShownForHandDownCount < 2)
                    {
                        this.mHud.ShowHandAnimation(!mIsAimDone, this.mMatchLogic.scenarioLogic.player.GhostBallPosition);
                    }

                    animShownForHandDownCount++;
                }
                else
                {
                    if (animShownForHandUpCount < 2)
                    {
                        this.mHud.ShowHandAnimation(!mIsAimDone, this.mMatchLogic.scenarioLogic.player.GhostBallPosition);
                    }

                    animShownForHandUpCount++;
                }

                yield return new WaitForSeconds(1);
            }
        }

        private void OnBallAimDone()
        {
            this.mIsAimDone = true;
        }

        private void OnBallReAim()
        {
            this.mIsAimDone = false;
        }

        private IEnumerator WaitAndActivateAudiblesForPlayer()
        {
            var bot = this.GetPlayerAs<KOTournamentBotPlayer>(this.pOpponentPlayer);
            // The bot uses an audible only for a valid scenario index, with the manager present
            // and audibles left.
            if (StageManager.matchStateData.currentScenario < bot.pBotKickStatus.Length && StageManager.matchStateData.currentScenario >= 0 && AudibleManager.Instance != null && bot.pAudiblesToUse > 0)
            {
                if (MultiplayerBotManager.pInstance != null)
                {
                    var range = MultiplayerBotManager.pInstance.GetAudibleUsageDelay();

                    // The delay comes from the bot manager's range, or 3 to 5 seconds without one.
                    yield return new WaitForSeconds(UnityEngine.Random.Range(range._Min, range._Max));
                }
                else
                {
                    yield return new WaitForSeconds(UnityEngine.Random.Range(3f, 5f));
                }

                // Skipped if the shot has already resolved, or once a kick has cleared the
                // timer-over flag.
                if (!this.mScenarioLogic.GoalMissHappened && this.mTriggerTimerOverCall)
                {
                    List<AudibleCardsProbability> elements = AudibleManager.Instance.GetCurrentAudibleElements();

                    if (elements.Count > 0)
                    {
                        // Picks a random available card type and triggers it on the bot's behalf.
                        AudibleManager.AudibleType audibleType = elements[UnityEngine.Random.Range(0, elements.Count)].CardType;
                        AudibleManager.Instance.TriggerAudible(audibleType, true);

                        bot.OnUsingAudible();
                    }
                }
            }
        }

        private IEnumerator WaitAndStartEmojiChat()
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 3f));
            var bot = this.GetPlayerAs<KOTournamentBotPlayer>(this.pOpponentPlayer);

            // The bot's chat is enabled when it has scored more goals than the local player or the
            // match is tied.
            bot.EnableChat(bot.GoalsScored > this.GetPlayerAs<KOTournamentPlayer>(this.pLocalPlayer).GoalsScored || Tied());
        }

        private void OnDefenderReady(Defender inDefender)
        {
            if (inDefender == null)
                return;

            // Each defender is added once. Its model's view then takes an ID from the defender
            // pool.
            if (!this.mDefenders.Contains(inDefender))
                this.mDefenders.Add(inDefender);

            if (inDefender._PlayerModel != null)
            {
                CGPhotonView photonView = inDefender._PlayerModel.GetComponent<CGPhotonView>();
                this.PopulateViewsForDefender(photonView);
            }

            // On the passive side the defender script is off. Selection is forced when the
            // opponent is a bot.
            if (!this.pMyTurn)
            {
                inDefender.enabled = false;
                inDefender.pSelectDefenderByForce = this.pOpponentPlayer.IsBot;
            }
        }

        private void OnGoalieReplaced()
        {
            // Ignored until the goalie ID is cached. It then unsubscribes itself, so the goalie
            // view is added once.
            if (this.mGoalieViewID == -1)
                return;

            this.mScenarioLogic.goalieController.OnGoalieReplaced -= this.OnGoalieReplaced;
            
            this.mNetworkViews.Add(this.mScenarioLogic.goalieController.goalieBody.GetComponent<CGPhotonView>());
            this.mNetworkViews[this.mNetworkViews.Count - 1].viewID = this.mGoalieViewID;
        }

        private void OnKick()
        {
            // Clearing both flags stops the timer-over path and the countdown for this kick.
            this.mTriggerTimerOverCall = false;
            this.mSetDurtaion = false;

            if (this.pMyTurn)
            {
                // Records the curve as a fraction of the maximum curl force, so half the maximum
                // gives 0.5. The kick time is measured from the turn start, for example 10 minus
                // 6.5 gives 3.5.
                CGMatchEvents.RecordCurveAppliedEvent(this.mScenarioLogic.pKickHandler.pCurrentCurlData.x / this.mScenarioLogic.pKickHandler.curlMaxForceX);
                CGMatchEvents.RecordKickedTimeEvent(this.mTurnDuration - this.pRemainingSecondsInTurn);

                this.SetRawPositionAndRotationOfCinemachine();               
                // Sends the kick clip name so the opponent plays the same kick.
                CGMultiplayerManager.SetRoomProperty(BALL_KICKED, this.mScenarioLogic.player.KickClip.name);
                this.mGoalRecap.StartRecording();
                this.EnableCineMachineForPlayer();
            }
        }

        private void DisableOverridingFactors()
        {
            // On a human opponent's turn, the local player's coroutines, its animation and the
            // goalie are stopped.
            if (!this.pIsBotsTurn && !this.pMyTurn)
            {
                this.mScenarioLogic.player.StopAllCoroutines();
                this.mScenarioLogic.player.pAnimation.Stop();
                this.mScenarioLogic.goalieController.DeInit(string.Empty);
            }

            // Collectibles, the goalie and its hand controller run only on the side that simulates
            // the kick.
            bool collectibleState = this.pMyTurn || this.pIsBotsTurn;
            for (int i = 0; i < this.mScenarioLogic.pCollectibleObjs.Count; i++)
            {
                this.mScenarioLogic.pCollectibleObjs[i].GetComponent<Collectibles>().enabled = collectibleState;
            }

            this.mScenarioLogic.goalieController.enabled = collectibleState;
            if(this.mScenarioLogic.goalieController.handController)
                this.mScenarioLogic.goalieController.handController.enabled = collectibleState;
        }

        private void DisableDefenders(bool state)
        {
            if (this.mDefenders != null)
            {
                for (int i = 0; i < this.mDefenders.Count; i++)
                {
                    this.mDefenders[i].enabled = state;
                }
            }
        }

        private void OnMatchStatusChanged(CGMatch match)
        {
            // Once the match starts, the handler unsubscribes itself, resets the scenario index to
            // -1 and prepares the scene with a non-kinematic ball.
            if (match.GetStatus() == CGMatch.Status.Started)
            {
                match.OnMatchStatusChanged -= this.OnMatchStatusChanged;
                StageManager.matchStateData.currentScenario = -1;
                this.mScenarioLogic.Cancel();
                this.mScenarioLogic.cam.enabled = false;
                this.mMatchLogic.DisableNPCnPlayer(true);
                this.mPlayer.ballRigidbody.isKinematic = false;
            }
            else if (match.GetStatus() == CGMatch.Status.PlayersReadyToPlay)
            {
                this.mHud.InitHud(GetTurnDuration());
            }
        }

        private void LoadScenarioForOwnerRequest()
        {
            // Even turns load a new scenario and odd turns repeat the last one.
            if (this.pTurn % 2 == 0)
            {
                this.LoadNewScenario();
            }
            else
            {
                this.LoadSameScenario();
            }
        }

        private void StartScenarioDependingOnTurn()
        {
            // Turn 0 repeats the current index, turn 1 loads a new one, turn 2 repeats it, and
            // turn 3 loads the next.
            if (this.pTurn % 2 == 0)
            {
                this.LoadSameScenario();
            }
            else if (this.pTurn > 2 || this.pTurn == 1)
            {
                this.LoadNewScenario();
            }
        }

        private void LoadNewScenario()
        {
            // The index starts at -1, so the first call loads scenario 0.
            StageManager.matchStateData.currentScenario++;
            this.Log(mLogPrefix,"Loading NEW scenario, current scenario " + StageManager.matchStateData.currentScenario + " current turn " + this.pTurn);
            this.mMatchLogic.LoadScenario(StageManager.matchStateData.currentScenario);
        }

        private void LoadSameScenario()
        {
            this.Log(mLogPrefix,"Loading SAME scenario, previous scenario " + StageManager.matchStateData.currentScenario + " current turn " + this.pTurn);
            this.mMatchLogic.LoadScenario(StageManager.matchStateData.currentScenario);
        }

        private void OnAimUpdate(Vector3 aim)
        {
            // The aim is shared only with a human opponent and only while the Mirror powerup is
            // inactive.
            if (this.pMyTurn && !PowerupManager.PowerupIsActive(PowerupType.Mirror)
                && this.pOpponentPlayer != null && !this.pOpponentPlayer.IsBot)
            {
                CGMultiplayerManager.SetRoomProperty(TurnbasedPunListener.OPPONENT_AIM, aim);
            }
        }

        /// <summary>
        /// The base class never reports a tie, so rounds end exactly at twice mTotalShots. Derived
        /// classes override this to allow extra rounds.
        /// </summary>
        protected virtual bool Tied() { return false; }

        private void OnQuitMatch()
        {
            // Marks the local player as exited before tearing down transfers and events.
            this.pLocalPlayer.pStatus = SelneRa.Gameplay.Player.Status.Exited;
            this.DeInitNetworkTransferAndGameElements();
        }

        private IEnumerator WaitAndDecideGame(float inDelay)
        {
            yield return new WaitForSeconds(inDelay);
            this.EndMatch();
        }

        private void EndMatch()
        {
            // Tears down transfers and events, then tells listeners that the match is over.
            this.DeInitNetworkTransferAndGameElements();

            if(this.OnMatchOver != null)
            {
                this.OnMatchOver();
            }
        }

        private IEnumerator WaitAndEndMatch(float delay)
        {
            yield return new WaitForSeconds(delay);

            this.EndMatch();
        }

        private void DeInitNetworkTransferAndGameElements()
        {
            if (this.pOpponentPlayer != null && this.pOpponentPlayer.IsBot)
            {
                this.GetPlayerAs<KOTournamentBotPlayer>(this.pOpponentPlayer).StopChatMessages();
            }
            AimControlManager.DisableTrajectory();
            // Force disables observed components on every view, inactive ones included, before
            // ownership is revoked.
            this.SetNetworkInformationTransferForTransferedOwnership(true, true);
            this.RevokeOwnershipForViews(this.mNetworkViews);

            if(this.mPlayerSpecCam)
            this.mPlayerSpecCam.ResetParent();

            this.UnSubscribeEvents();
            this.StopAllCoroutines();
        }

        IEnumerator WaitAndDoSetupForBotKick()
        {
            // Runs the bot's turn on this client: setup, the scenario start (no room property
            // comes from a bot), a sampled run-up, aim and the kick.
            this.mPlayer.SetKickAnimStateForKickType(this.mScenarioLogic.pScenarioData.kickType);

            yield return new WaitForEndOfFrame();

            this.InitializeGoalForBot();

            this.ChooseBallForBot();

            this.OnScenarioStartedOverNetwork();

            this.UpdateGhostBallPositionForBot();
            
            var decayingLength = this.mPlayer.ApproachClip.length;
            var actualLength = mPlayer.ApproachClip.length;
            // The approach is played by sampling frames for the length of the clip, since nothing
            // drives the animation for the bot.
            while (decayingLength > 0)
            {
                this.PlayApproachAnimationForBot(decayingLength, actualLength);
                decayingLength -= Time.deltaTime;
                yield return null;
            }

            // After the run-up, the next turn begins once both players are reachable.
            yield return StartCoroutine(this.WaitTillPlayersAvailabilityAndTriggerCallback(() => {
                this.OnBotApproachComplete();
            }));
            
            yield return StartCoroutine(this.SetupAimForBot());

            if (!Singleton<TutorialManager>.Instance.IsTutorialComplete("observer_shot2-2"))
            {
                yield return new WaitForSeconds(2);
            }

            // Waits while either observer tutorial step is active.
            while (Singleton<TutorialManager>.Instance.IsTutorialActive && (Singleton<TutorialManager>.Instance.pActiveTutorialName == "observer_shot2-1" || Singleton<TutorialManager>.Instance.pActiveTutorialName == "observer_shot2-2"))
            {
                yield return new WaitForEndOfFrame();
            }

            // Defaults of 2 to 2.7 seconds, each replaced by the manager's value when it is
            // positive.
            float minKickDelay = 2f;
            float maxKickDelay = 2.7f;
            if (MultiplayerBotManager.pInstance != null)
            {
                var range = MultiplayerBotManager.pInstance.GetBotKickDelay();
                if (range._Min > 0)
                    minKickDelay = range._Min;
                if (range._Max > 0)
                    maxKickDelay = range._Max;
            }

            yield return new WaitForSeconds(UnityEngine.Random.Range(minKickDelay, maxKickDelay));

            // An activated powerup adds half a second before the kick.
            bool isPowerupActivated = this.ActivatePowerupForBot();
            if (isPowerupActivated)
            {
                yield return new WaitForSeconds(0.5f);
            }

            AimControlManager.DisableTrajectory();

            // The kick happens only if the shot has not already resolved.
            if (!this.mScenarioLogic.GoalMissHappened)
            {
                this.KickBallForBot(this.shotData._IdleShotPosition);
                this.mScenarioLogic.goal.SetKickedState(true);

                yield return new WaitForSeconds(0.1f);
                this.SetLookAtBallForSpectatorCamera();
            }
        }

        void InitializeGoalForBot()
        {
            this.mScenarioLogic.goal.Initialize();
        }

        void ChooseBallForBot()
        {
            if (this.pOpponentPlayer.IsBot)
            {
                var botPlayer = this.GetPlayerAs<KOTournamentBotPlayer>(this.pOpponentPlayer);
                // The per-scenario ball list is indexed by the current scenario, which must lie
                // between 0 and the list length minus one.
                if (botPlayer.CustomisedAvatarData._BallId != null && StageManager.matchStateData.currentScenario < botPlayer.CustomisedAvatarData._BallId.Length && StageManager.matchStateData.currentScenario >= 0)
                {
                    this.pOpponentPlayer.SetProperty("new_ball_equipped", botPlayer.CustomisedAvatarData._BallId[StageManager.matchStateData.currentScenario]);
                    // The ball level is stored as a string room property.
                    CGMultiplayerManager.SetRoomProperty("SelectedBallLevel",
                        botPlayer.pBotKickStatus[StageManager.matchStateData.currentScenario].ballLevel.ToString());
                }
            }
        }

        bool ActivatePowerupForBot()
        {
            bool isPowerupActivated = false;

            if (this.pOpponentPlayer.IsBot)
            {
                var botPlayer = this.GetPlayerAs<KOTournamentBotPlayer>(this.pOpponentPlayer);
                // A powerup is used only if the bot may use abilities and the tutorial step is
                // complete.
                if (botPlayer.pCanBotUseAbility && Singleton<TutorialManager>.Instance.IsTutorialComplete("match3_second_shot"))
                {
                    if (StageManager.matchStateData.currentScenario < botPlayer.pBotKickStatus.Length && StageManager.matchStateData.currentScenario >= 0)
                    {
                        var botKickStatuses = botPlayer.pBotKickStatus[StageManager.matchStateData.currentScenario];
                        if (botKickStatuses.abilityToUse != GameItemType.Type.NoConsumables && PowerupManager.Instance != null)
                        {
                            PowerupManager.Initialize(mPlayer.ballRigidbody.transform, mPlayer.ghostBall.transform, mScenarioLogic.goal.bottomCenter.position);
                            // Initializes the powerup around the ball, the ghost ball and the
                            // goal, then activates the scenario's ability type.
                            PowerupManager.ActivatePowerup(PowerupManager.Instance.GetPowerupTypeForGameItemType(botKickStatuses.abilityToUse), 0, true);
                            isPowerupActivated = true;
                            botPlayer.OnBotConsumeAbility();
                        }
                    }
                }
            }

            return isPowerupActivated;
        }

        /// <summary>
        /// Update ghost ball position, and set required properties for goalie and scenario
        /// </summary>
        void UpdateGhostBallPositionForBot()
        {
            this.mPlayer.UpdateGhostBallPosition();
            this.mScenarioLogic.pKickHandler.pBallInitialPosition = this.mPlayer.GhostBallPosition;
            this.mScenarioLogic.AcceptingSwipes = true;
            this.mScenarioLogic.AcceptingSwipes = false; // this is required because cancel swipe resets multi-player's ball texture
        }

        /// <summary>
        /// Update player's approach animation for bot.
        /// </summary>
        void PlayApproachAnimationForBot(float decayingLength, float actualLength)
        {
            this.mPlayer.pAnimation[mPlayer.ApproachClip.name].weight = 1.0f;
            // Normalized time is 1 minus remaining over total. For a 2 second clip with 0.5
            // seconds left, that gives 0.75.
            this.mPlayer.pAnimation[mPlayer.ApproachClip.name].normalizedTime = Mathf.Clamp01(1f - (decayingLength / actualLength));
            this.mPlayer.pAnimation[mPlayer.ApproachClip.name].enabled = true;
            // The pose is sampled and the state disabled again, so the animation does not advance
            // on its own.
            this.mPlayer.pAnimation.Sample();
            this.mPlayer.pAnimation[mPlayer.ApproachClip.name].enabled = false;
        }

        IEnumerator SetupAimForBot()
        {
            var botStatuses = this.GetPlayerAs<KOTournamentBotPlayer>(this.pOpponentPlayer).pBotKickStatus;
            this.shotData = null;
            if (this.mScenarioLogic.pScenarioData._BotKickData != null && StageManager.matchStateData.currentScenario < botStatuses.Length && StageManager.matchStateData.currentScenario >= 0)
            {
                // chances of success shot
                if (botStatuses[StageManager.matchStateData.currentScenario].shot == 0)
                {
                    if (this.mScenarioLogic.pScenarioData._BotKickData._FailureShotsData != null && this.mScenarioLogic.pScenarioData._BotKickData._FailureShotsData.Length > 0)
                    {
                        this.shotData = this.mScenarioLogic.pScenarioData._BotKickData._FailureShotsData[UnityEngine.Random.Range(0, this.mScenarioLogic.pScenarioData._BotKickData._FailureShotsData.Length)];
                    }
                    else
                    {
                        this.LogError(mLogPrefix,"No failure kick data set for bot, for scenario " + this.mScenarioLogic.pScenarioData.name + ", will choose a random point!");
                    }
                }
                else
                {
                    // generate success type of shot
                    if (this.mScenarioLogic.pScenarioData._BotKickData._SuccessfullShotsData != null && this.mScenarioLogic.pScenarioData._BotKickData._SuccessfullShotsData.Length > 0)
                    {
                        this.shotData = this.mScenarioLogic.pScenarioData._BotKickData._SuccessfullShotsData[UnityEngine.Random.Range(0, this.mScenarioLogic.pScenarioData._BotKickData._SuccessfullShotsData.Length)];
                    }
                    else
                    {
                        this.LogError(mLogPrefix,"No success kick data set for bot, for scenario " + this.mScenarioLogic.pScenarioData.name + ", will choose a random point!");
                    }
                }
            }

            // Without usable data, a random point inside the goal is used: x between minus and
            // plus the half width, y between 0 and the height.
            if (this.shotData == null)
            {
                this.shotData = new BotKickData.ShotData();
                this.shotData._IdleShotPosition = new Vector3(UnityEngine.Random.Range(-AimControlManager.pGoalHalfWidth, AimControlManager.pGoalHalfWidth), UnityEngine.Random.Range(0, AimControlManager.pGoalHeight.y));
            }
            
            // The chosen shot's curl is handed to the kick handler before the kick.
            this.mScenarioLogic.pKickHandler.pCurrentCurlData = this.shotData.pCurlData;
            yield return new WaitForEndOfFrame();
        }

        void OnBotApproachComplete()
        {
            // Starts the turn timer, shows the emoji window and moves the player from the run-up
            // into the kick.
            this.BeginNextTurn();
            this.mHud.ShowEmojiWindow();
            this.mPlayer.TranstionFromApproachToKick(true);
        }

        /// <summary>
        /// Invoke player's shoot clip, and apply force to ball and enable goalie.
        /// </summary>
        /// <param name="idlePosition">Idle position where missile should be aimed towards for bot.</param>
        void KickBallForBot(Vector3 idlePosition)
        {
            if (OnOpponentKicked != null)
            {
                OnOpponentKicked();
            }

            // Stops the countdown, kicks without a clip name, aims the impulse at the target and
            // lets the goalie react.
            this.mSetDurtaion = false;
            this.mHud.ResetDurationLabelAnimation();
            this.mPlayer.FlickKickTakeover(false, string.Empty);
            AimControlManager.UpdateKickImpulseWrtAccuracyForTarget(idlePosition);
            this.mScenarioLogic.pKickHandler.SetInitalizedState(true);
            this.mScenarioLogic.goalieController.PlayerKicked();
        }

        /// <summary>
        /// Applies the player's customised outfit, ball and jersey to the mannequin.
        /// </summary>
        /// <param name="inPlayer"></param>
        void ApplyOutfit(KOTournamentPlayer inPlayer)
        {
            // Returns without changes when there is no avatar data. Each item is applied only when
            // its ID is non-empty.
            if (inPlayer.CustomisedAvatarData == null)
                return;

            var data = inPlayer.CustomisedAvatarData;
            if (!string.IsNullOrEmpty(data._HairId))
            {
                Singleton<Mannequin>.Instance[ArticleType.Hair] = CatalogueManager.GetArticleByID(ArticleType.Hair, data._HairId);
            }

            if (!string.IsNullOrEmpty(data._ShirtId))
            {
                Singleton<Mannequin>.Instance[ArticleType.Shirt] = CatalogueManager.GetArticleByID(ArticleType.Shirt, data._ShirtId);
            }

            if (!string.IsNullOrEmpty(data._ShortsId))
            {
                Singleton<Mannequin>.Instance[ArticleType.Shorts] = CatalogueManager.GetArticleByID(ArticleType.Shorts, data._ShortsId);
            }

            if (!string.IsNullOrEmpty(data._SocksId))
            {
                Singleton<Mannequin>.Instance[ArticleType.Socks] = CatalogueManager.GetArticleByID(ArticleType.Socks, data._SocksId);
            }

            if (!string.IsNullOrEmpty(data._ShoesId))
            {
                Singleton<Mannequin>.Instance[ArticleType.Shoes] = CatalogueManager.GetArticleByID(ArticleType.Shoes, data._ShoesId);
            }

            if (!string.IsNullOrEmpty(data._EyewearId))
            {
                Singleton<Mannequin>.Instance[ArticleType.Eyewear] = CatalogueManager.GetArticleByID(ArticleType.Eyewear, data._EyewearId);
            }

            if (!string.IsNullOrEmpty(data._FacialHairId))
            {
                Singleton<Mannequin>.Instance[ArticleType.FacialHair] = CatalogueManager.GetArticleByID(ArticleType.FacialHair, data._FacialHairId);
            }

            if (!string.IsNullOrEmpty(inPlayer.pNewEquippedBallID))
            {
                Singleton<Mannequin>.Instance[ArticleType.Ball] = CatalogueManager.GetArticleByID(ArticleType.Ball, inPlayer.pNewEquippedBallID);
            }

            if (!string.IsNullOrEmpty(data._FaceId))
            {
                Singleton<Mannequin>.Instance[ArticleType.Face] = CatalogueManager.GetArticleByID(ArticleType.Face, data._FaceId);
            }

            if (!string.IsNullOrEmpty(data._SkinId))
            {
                Singleton<Mannequin>.Instance[ArticleType.Skin] = CatalogueManager.GetArticleByID(ArticleType.Skin, data._SkinId);
            }

            // The local player's jersey comes from the local database. An opponent's jersey comes
            // from its avatar data, with the name in upper case.
            if (inPlayer.IsLocal)
            {
                JerseyManager.UpdateJerseyName(PlayerIOManager.Database.GetJersyName());
                JerseyManager.UpdateJerseyNumber(PlayerIOManager.Database.GetJersyNumber());
                JerseyManager.SetJerseyColor((CustomJerseyColor)PlayerIOManager.Database.GetJersyColor());
            }
            else
            {
                var jerseyColor = (CustomJerseyColor)inPlayer.CustomisedAvatarData.JerseyColor;
                var jerseyNumber = inPlayer.CustomisedAvatarData.JerseyNumber;

                JerseyManager.UpdateJerseyName(inPlayer.Name.ToUpper());
                JerseyManager.UpdateJerseyNumber(jerseyNumber);
                JerseyManager.SetJerseyColor(jerseyColor);
            }
        }
    }
}

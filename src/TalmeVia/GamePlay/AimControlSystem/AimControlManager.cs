/*
 * Runs the aim-then-kick flow for a shot: once the scenario accepts swipes, it waits 0.21 s,
 * projects the on-screen aim point onto a plane at the goal, and places a 3D reticle and a curve
 * cone at the predicted landing point. While the mouse button is held and ball control is on, each
 * mouse move redraws the trajectory and raises OnAimControlUpdate. Ball stats (speed, curve,
 * accuracy) are turned into KickHandler limits and a random spread. ApplyKick corrects the impulse
 * until its predicted end point reaches the reticle point, adds that spread, and tears the
 * controls down. Shared state is the aimed goal-plane point, the predicted point and the handler's
 * kick data, which every prediction rewrites first. All static members go through the instance
 * stored in Awake, so they work only after it has run.
 */
using System;
using System.Collections;
using SelneRa;
using SelneRa.SoccerHeroes.Gameplay.Ball;
using GameSparks.Core;
using BRADADEX.WebService;
using UnityEngine;

namespace TalmeVia.GamePlay.AimControlSystem
{
    /// <summary>
    /// Singleton MonoBehaviour; Start disables it, and OnStageLoaded turns it back on, so Update
    /// runs only between stage load and match end.
    /// </summary>
    public class AimControlManager : MonoBehaviour
    {
        public MatchLogic _MatchLogic;
        public ControlUI _ControlUI;
        public TrajectorySimulator _TrajectorySimulator;
        public Transform _Reticle3d;
        public Transform _CurveConeParent;
        public FloatRange _CurveScaleRange;

        /// <summary>
        /// Largest random impulse offset, applied at accuracy 0; SetAccuracy shrinks it linearly to
        /// 0 at accuracy 100.
        /// </summary>
        public float _MaxAccuracyRange = 3;

        [SerializeField]
        private SkinnedMeshRenderer mCurveConeRenderer;

        [SerializeField]
        private int mAccuracyBlendIndex;

        [SerializeField]
        private FloatRange mCurveConeAccuracyRange;

        [SerializeField]
        private int mCurveBlendIndex = 1;

        [SerializeField]
        private Transform mCurveConeEndPoint;

        /// <summary>
        /// Added to the cone's z scale for each world unit of length, e.g. 20 units gives 1 + 20 *
        /// 0.14 = 3.8.
        /// </summary>
        [SerializeField]
        private float mCurveConeScalePerUnit = 0.14f;

        public static System.Action OnBallAimDone = null;
        public static System.Action OnBallReAim = null;

        public static System.Action<Vector3, Vector3> OnAimControlUpdate = null;

        /// <summary>
        /// One minus the ball's curve stat as a fraction for its current level, e.g. curve 40 gives
        /// 0.6; with no ball it is 1.
        /// </summary>
        public float pCurvePercentage
        {
            get
            {
                if (mCurrentBall != null)
                {
                    return 1f - (mCurrentBall.levels[ BallSystemManager.pCurrentBallLevel ].curve / 100f);
                }

                return 1f;
            }
        }

        private static AimControlManager mInstance;
        public static AimControlManager Instance
        {
            get{ return mInstance; }
        }

        /// <summary>
        /// True only while control is on and the player is in the Kick animation state, so the flag
        /// alone does not report control.
        /// </summary>
        public static bool ControlBall
        {
            get { return Instance.mControlBall && Instance.pPlayer.pCurrentKickState == PrototypePlayer.KickAnimState.Kick; }
            // Turning control on always turns flicks off; turning it off turns flicks back on only
            // if the control UI reports it can shoot.
            set
            {
                Instance.mControlBall = value;

                if (Instance._ControlUI != null)
                {
                    Instance.DecideFlickShouldHappen(Instance._ControlUI.pCanShoot && !value);
                }
            }
        }

        public static GameItem pCurrentBall
        {
            get { return Instance.mCurrentBall; }
        }

        public static Vector3 pGoalHeight
        {
            get { return Instance._MatchLogic.scenarioLogic.goal.topCenter.position; }
        }

        public static float pGoalHalfWidth
        {
            get { return Instance._MatchLogic.scenarioLogic.goal.goalHalfWidth; }
        }

        /// <summary>
        /// The setter raises OnBallAimDone only when set to true; internal resets write the field
        /// directly and raise nothing.
        /// </summary>
        public static bool pBallControlWasPositioned
        {
            get { return Instance.mBallControlWasPositioned; }
            set
            {
                Instance.mBallControlWasPositioned = value;

                if (value && OnBallAimDone != null)
                {
                    OnBallAimDone.Invoke();
                }
            }
        }

        private bool mControlBall;
        private bool mBallControlWasPositioned = false;

        private GameItem mCurrentBall;

        private FlickTracker mFlickTracker;
        private Coroutine mPrekickInitCoroutine;

        private Vector3 mAimedPointGoalProximity = Vector3.zero;
        private Vector3 mPredictedPoint = Vector3.zero;
        /// <summary>
        /// End point last placed under the reticle; ApplyKick aims the real kick at it.
        /// </summary>
        public static Vector3 pPredictedPoint { get{ return mInstance.mPredictedPoint; } }

        /// <summary>
        /// Per-axis size of the random impulse offset; DecideAccuracy uses x and y, and z stays
        /// zero.
        /// </summary>
        private Vector3 mAccuracy = Vector3.zero;
        /// <summary>
        /// Built in Start from the goal's bottom centre; CacheTargetPoint casts screen rays onto
        /// it.
        /// </summary>
        private Plane mGoalPlane = new Plane();

        private Vector3 mCurrentAimPoint;
        /// <summary>
        /// Mouse position from the last processed aim update, so Update skips frames where the
        /// pointer has not moved.
        /// </summary>
        private Vector3 mLastMousePosition;

        PrototypePlayer pPlayer { get { return _MatchLogic.scenarioLogic.player; } }
        /// <summary>
        /// Looks up the FlickTracker on the flick interpreter's object on first use and caches it.
        /// </summary>
        FlickTracker pFlickTracker { get { if (this.mFlickTracker == null) this.mFlickTracker = this.pFlickInterpreter.GetComponent<FlickTracker>(); return this.mFlickTracker; } }
        FlickInterpreter pFlickInterpreter { get { return this._MatchLogic.scenarioLogic.pFlickInterpreter; } }
        KickHandler pKickHandler { get { return _MatchLogic.scenarioLogic.pKickHandler; } }
        Transform pBall { get { return _MatchLogic.scenarioLogic.player.ballRigidbody.transform; } }
        Transform pGoalBottomCenter { get { return Instance._MatchLogic.scenarioLogic.goal.bottomCenter.transform; } }


        #region STATIC_METHODS
        /// <summary>
        /// Writes the target into the handler's kick data, then reads back the handler's current
        /// impulse.
        /// </summary>
        public static Vector3 GetKickImpulseFor(Vector3 target)
        {
            Instance.UpdateKickDataWithWorldTarget(target);

            return Instance.pKickHandler.pKickImpulse;
        }

        public static Vector3 GetPredictedEndPoint(Vector3 kickImpulse, Vector3 goalProximityTarget)
        {
            return Instance.ImplPredictedEndPoint(kickImpulse, goalProximityTarget);
        }

        public static Vector3 GetPredictedEndPointOnKick()
        {
            return Instance.ImplPredictedEndPoint(Instance.pKickHandler.pKickImpulse, Instance.mPredictedPoint);
        }

        /// <summary>
        /// Resets the handler, corrects the impulse for curl so the predicted end point meets the
        /// target, adds the random accuracy offset, and hands the result to the handler.
        /// </summary>
        public static void UpdateKickImpulseWrtAccuracyForTarget(Vector3 target)
        {
            Instance.pKickHandler.Reset();
            Instance.pKickHandler.UpdateKickImpulse(Instance.DecideAccuracy(Instance.GetAdjustedKickImpulseWrtCurl(target)));
        }

        public static void UpdateKickImpulseWrtAccuracyUsingPredictedPoint()
        {
            Instance.pKickHandler.Reset();
            Instance.pKickHandler.UpdateKickImpulse(Instance.DecideAccuracy(Instance.GetAdjustedKickImpulseWrtCurl(Instance.mPredictedPoint)));
        }

        #endregion

        #region  EXTERNAL_EVENTS

        public void OnBallDoubleTap()
        {
            if (OnBallReAim != null)
            {
                OnBallReAim.Invoke();
            }
        }

        /// <summary>
        /// Maps a 0..1 value onto a kick distance of 8..34, e.g. 0.5 gives 26 * 0.5 + 8 = 21. Once
        /// aim is positioned, the arc and reticle are redrawn so they reflect the new speed.
        /// </summary>
        public static void OnSpeedValueChanged(float value)
        {
            //Pass Value Normalized, 0---1
            float b = 26 * value;
            b += 8;
            Instance.SetBallSpeedStats(b);

            if (pBallControlWasPositioned)
            {
                Instance.SimulateTrajectory(Instance.mAimedPointGoalProximity);
                Instance.SetReticle3dAtTrajectoryEndPoint();
            }
        }

        /// <summary>
        /// Maps 0..1 onto a curl cap of 0.3..1.8, e.g. 0.5 gives 1.05.
        /// </summary>
        public static void OnCurveSliderValueChange(float value)
        {
            //Pass Value Normalized, 0---1
            float a = 1.5f * value;
            a += 0.3f;
            Instance.SetBallCurveStats(a);
        }

        /// <summary>
        /// Takes accuracy on a 0..100 scale, since SetAccuracy divides by 100.
        /// </summary>
        public static void OnAccuracySliderValueChange(float value)
        {
            Instance.SetAccuracy(value);
        }

        /// <summary>
        /// Turns off flick input and swipe trails while the stats panel is open, so editing cannot
        /// fire a kick; OnClosingStats turns them back on.
        /// </summary>
        public static void OnEditingStats()
        {
            Instance.pFlickTracker.enabled = false;
            SwipeTracker.pShowTrail = false;
        }

        public static void OnClosingStats()
        {
            Instance.pFlickTracker.enabled = true;
            SwipeTracker.pShowTrail = true;
        }

        /// <summary>
        /// Aims the trajectory simulator at a given world point and puts the reticle on its no-curl
        /// predicted end point.
        /// </summary>
        public static void SimulateTractoryForTargetPoint(Vector3 worldTarget)
        {
            Instance.DoSetupForTrajectory(worldTarget);
            Instance.SimulateTrajectory(worldTarget);
            Instance.SetReticle3dAtTrajectoryEndPoint(worldTarget);
            AudioGameplayController.pInstance.OnAimShot(true);
        }

        public static void ShowReticleAtTarget(Vector3 worldTarget)
        {
            Instance._Reticle3d.gameObject.SetActive(true);
            Instance._Reticle3d.position = worldTarget;
            // Turns the reticle to face the player.
            Instance._Reticle3d.LookAt(Instance.pPlayer.transform);
        }

        public static void DisableTrajectory()
        {
            Instance.SetReticleState(false);
            Instance.DisableArc();
        }

        public static void OnNewBallSelect(string ballId)
        {
            Instance.OnSelectNewBall(ballId);
        }

        /// <summary>
        /// Re-applies the current ball's stats for its level. Speed and curve go in as 0..1
        /// fractions; accuracy is passed unscaled, on its 0..100 scale.
        /// </summary>
        public static void RefreshBallStats()
        {
            if(Instance.mCurrentBall != null)
            {
                AimControlManager.OnSpeedValueChanged(Instance.mCurrentBall.levels[BallSystemManager.pCurrentBallLevel].speed / 100f);
                AimControlManager.OnCurveSliderValueChange(Instance.mCurrentBall.levels[BallSystemManager.pCurrentBallLevel].curve / 100f);
                AimControlManager.OnAccuracySliderValueChange(Instance.mCurrentBall.levels[BallSystemManager.pCurrentBallLevel].accuracy);
            }
        }

        public static void SetCurrentBall(GameItem ball)
        {
            Instance.mCurrentBall = ball;
        }

        /// <summary>
        /// Hides the aim controls and arc, and also the curve cone, which ImplDisableControls
        /// leaves visible.
        /// </summary>
        public static void DisableControlsAndCurveCone()
        {
            Instance.ImplDisableControls();
            Instance._CurveConeParent.gameObject.SetActive(false);
        }

        public static void SetLineRendererWidth(float width)
        {
            Instance._TrajectorySimulator._LineRenderer.widthMultiplier = width;
        }

        public static void SetKickDelay(float delay, float maxDelay)
        {
            Instance._ControlUI.SetKickDelay(delay, maxDelay);
        }

        #endregion



        private void Awake()
        {
            // Static accessors read this field, so they fail if used before this Awake has run.
            mInstance = this;
        }

        private void Start()
        {
            // The plane's normal is the reverse of the goal's forward axis, and the plane passes
            // through the goal's bottom centre.
            mGoalPlane = new Plane(pGoalBottomCenter.forward * -1, pGoalBottomCenter.position);

            ImplDisableControls();
            _ControlUI.Hide();
            // Disabled so Update does nothing until OnStageLoaded enables the component.
            this.enabled = false;
        }

        private void Update()
        {
            // The click area, which restarts aiming, is shown only after aim has been positioned.
            _ControlUI.clickArea.SetActive(mBallControlWasPositioned);

            // Aim updates need the button held, control on, and a non-zero screen offset between
            // the ball and the ghost ball in the UI.
            if (Input.GetMouseButton(0) && mControlBall && _ControlUI.pBallToGhostBallUIPosition.sqrMagnitude > 0)
            {
                if(mLastMousePosition != Input.mousePosition)
                {
                    SimulateTrajectory(mAimedPointGoalProximity);

                    // Before aim is positioned, the aim point is recast and the reticle follows
                    // it; after that, only the arc is redrawn.
                    if (!mBallControlWasPositioned)
                    {
                        CacheTargetPoint(_ControlUI.pAimScreenPosition);
                        SetReticle3dAtTrajectoryEndPoint();
                    }

                    if(OnAimControlUpdate != null)
                    {
                        AimControlManager.OnAimControlUpdate.Invoke(mAimedPointGoalProximity, mPredictedPoint);
                    }

                    AudioGameplayController.pInstance.OnAimShot(true);
                    mLastMousePosition = Input.mousePosition;
                }
            }
            else 
            {
                // Runs on every frame without an aim drag, so the aim sound is switched off as
                // soon as the drag ends.
                AudioGameplayController.pInstance.OnAimShot(false);
            }

            // While the initial position is locked, the ghost ball's screen position is re-synced
            // every frame.
            if (_ControlUI != null && _ControlUI.pLockInitialPosition && pPlayer != null)
            {
                _ControlUI.InitGhostballScreenPosition(pPlayer.GhostBallPosition);
            }
        }

        void OnStageLoaded()
        {
            this.enabled = true;
            _ControlUI.Show();
            _ControlUI.SetAimAndBallControlState(false);
        }

        /// <summary>
        /// Turns a screen point into a world point on the goal plane. It skips work when there is
        /// no main camera or the point has not changed. A ray that is parallel to the plane or
        /// meets it behind the camera leaves the last aimed point as it was.
        /// </summary>
        private void CacheTargetPoint(Vector3 point)
        {
            if (Camera.main == null) return;

            if (point == mCurrentAimPoint) return;


            mCurrentAimPoint = point;
            Ray ray = Camera.main.ScreenPointToRay(mCurrentAimPoint);

            float enter = 0;

            if (mGoalPlane.Raycast(ray, out enter))
            {
                mAimedPointGoalProximity = ray.GetPoint(enter);
                // The trajectory setup is deferred to the end of the frame by
                // WaitAndStartAccuracy.
                StartAccuracyControl();
            }
        }


        /// <summary>
        /// Ignored once aim is positioned, so a swipe-state change cannot reset an aim in progress.
        /// </summary>
        private void OnSwipeStateChange(bool acceptSwipes)
        {
            if (mBallControlWasPositioned)
            {
                return;
            }

            // Stops any pending delayed init, so a quick off/on toggle leaves only one init
            // waiting.
            if (mPrekickInitCoroutine != null)
            {
                this.StopCoroutine(mPrekickInitCoroutine);
            }


            if (acceptSwipes)
            {
                mPrekickInitCoroutine = this.StartCoroutine(this.WaitAndInitPrekickState(0.21f));
            }
            else
            {
                ImplDisableControls();
            }
        }

        IEnumerator WaitAndInitPrekickState(float waitDelay)
        {
            yield return new WaitForSeconds(waitDelay);

            InitPreKickState();
        }

        /// <summary>
        /// Prepares a fresh aim. The order is: make sure a ball is chosen, lock the ghost-ball
        /// screen position, and park the reticle at (100, 100, 100) until a prediction moves it.
        /// Then it sets up the UI, clears both flags without raising OnBallAimDone, resets the
        /// handler, casts the current aim point, and turns off flicks so only the aim controls can
        /// kick.
        /// </summary>
        void InitPreKickState()
        {
            CacheCurrentBall();

            this._ControlUI.pLockInitialPosition = true;

            this._Reticle3d.gameObject.SetActive(true);
            this._Reticle3d.position = new Vector3(100, 100, 100);

            InitControlUI();

            mBallControlWasPositioned = false;
            mControlBall = false;

            this.pKickHandler.Reset();
            this.CacheTargetPoint(_ControlUI.pAimScreenPosition);
            DecideFlickShouldHappen(false);

            DoSetupForCurveCone(this.mAimedPointGoalProximity);
        }

        private void InitControlUI()
        {
            this._ControlUI.InitGhostballScreenPosition(this.pPlayer.GhostBallPosition);
            this._ControlUI.InitControl();
            // Gives the UI preview ball the player's ball materials and the rotation of the ghost
            // ball's "BallCore" child.
            this._ControlUI.Setup3DBall(this.pPlayer._BallRenderer.materials, this.pPlayer.ghostBall.transform.Find("BallCore").rotation.eulerAngles);
            this._ControlUI.SetupDelayTimer();
        }

        void StartAccuracyControl()
        {
            StartCoroutine(WaitAndStartAccuracy());
        }

        /// <summary>
        /// Waits for the end of the frame before setting up the trajectory toward the aimed point
        /// cached by CacheTargetPoint.
        /// </summary>
        IEnumerator WaitAndStartAccuracy()
        {
            yield return new WaitForEndOfFrame();

            DoSetupForTrajectory(mAimedPointGoalProximity);
        }

        /// <summary>
        /// Re-parents the simulator to the ghost ball, zeroes its local pose and faces it toward
        /// the aim. It is left inactive, so SimulateTrajectory draws nothing until something
        /// activates it.
        /// </summary>
        void DoSetupForTrajectory(Vector3 aim)
        {
            _TrajectorySimulator.transform.parent = pPlayer.ghostBall.transform;
            _TrajectorySimulator.transform.localRotation = Quaternion.Euler(Vector3.zero);
            _TrajectorySimulator.transform.localPosition = Vector3.zero;
            _TrajectorySimulator.transform.LookAt(aim);
            _TrajectorySimulator.gameObject.SetActive(false);
            _TrajectorySimulator.SetBasePointToLookAtAim(aim);
        }

        /// <summary>
        /// Briefly parents the cone to the ghost ball to copy its position, then puts back the old
        /// parent. Setting Transform.parent keeps the world position, so the cone stays at the
        /// ghost ball.
        /// </summary>
        void DoSetupForCurveCone(Vector3 aim)
        {
            Transform previousParent = _CurveConeParent.transform.parent;

            _CurveConeParent.transform.parent = this.pPlayer.ghostBall.transform;
            _CurveConeParent.transform.localPosition = Vector3.zero;
            Vector3 posCache = _CurveConeParent.transform.position;
            _CurveConeParent.transform.position = posCache;
            _CurveConeParent.transform.parent = previousParent;
            // Points the cone from its position toward the world origin.
            _CurveConeParent.transform.rotation = Quaternion.LookRotation(Vector3.zero - _CurveConeParent.transform.position);
            // Scale is reset to one before mCurveConeEndPoint is read, since that child's world
            // position depends on the cone's current scale.
            _CurveConeParent.transform.localScale = Vector3.one;
            _CurveConeParent.transform.localScale = new Vector3(1, 1, 1 + (Mathf.Sqrt((-mCurveConeEndPoint.position).sqrMagnitude) * mCurveConeScalePerUnit));
            _CurveConeParent.gameObject.SetActive(true);

            AdjustCurveConeRangeWrtBall();
        }

        /// <summary>
        /// Sets the cone's curve blend shape by interpolating _CurveScaleRange by the ball's curve
        /// stat, e.g. range 0..100 with curve 40 gives 40. Nothing is done with no ball or a mesh
        /// without blend shapes.
        /// </summary>
        void AdjustCurveConeRangeWrtBall()
        {
            if(mCurrentBall != null)
            {
                if (mCurveConeRenderer.sharedMesh != null && mCurveConeRenderer.sharedMesh.blendShapeCount > 0)
                {
                    float deltaRange = _CurveScaleRange._Max - _CurveScaleRange._Min;
                    float finalWSweight = (deltaRange * (mCurrentBall.levels[BallSystemManager.pCurrentBallLevel].curve / 100f)) + _CurveScaleRange._Min;

                    mCurveConeRenderer.SetBlendShapeWeight(mCurveBlendIndex, finalWSweight);
                }
            }
        }

        /// <summary>
        /// Sets the accuracy blend shape by interpolating mCurveConeAccuracyRange by percent
        /// (0..1).
        /// </summary>
        void AdjustAccuracyWidthForCurveCone(float percent)
        {
            if (mCurveConeRenderer.sharedMesh != null && mCurveConeRenderer.sharedMesh.blendShapeCount > 0)
            {
                float deltaRange = mCurveConeAccuracyRange._Max - mCurveConeAccuracyRange._Min;
                float finalWSweight = (mCurveConeAccuracyRange._Min) + (deltaRange * percent);

                mCurveConeRenderer.SetBlendShapeWeight(mAccuracyBlendIndex, finalWSweight);
            }
        }

        private void OnSwipeComplete(KickData kickData)
        {
        }

        void SetBallSpeedStats(float finalSpeedStrength)
        {
            // Kicks and headers share the same distance limits; the maximum is 15% above the
            // minimum, e.g. 21 gives 21..24.15.
            pKickHandler.minNormalKickDistance = pKickHandler.minNormalHeaderDistance = finalSpeedStrength;
            pKickHandler.maxNormalKickDistance = pKickHandler.maxNormalHeaderDistance = finalSpeedStrength * 1.15f;
        }

        void SetBallCurveStats(float finalCurveStrength)
        {
            // The same value caps curl on both x and y.
            pKickHandler.curlMaxForceX = pKickHandler.curlMaxForceY = finalCurveStrength;
        }

        /// <summary>
        /// Spread shrinks linearly with accuracy: with _MaxAccuracyRange 3 and accuracy 75, percent
        /// is 0.75 and spread is 3 - 2.25 = 0.75.
        /// </summary>
        void SetAccuracy(float finalAccuracyValue)
        {
            float percent = finalAccuracyValue / 100f;
            float finalRandomRange = _MaxAccuracyRange - (_MaxAccuracyRange * percent);

            mAccuracy.x = finalRandomRange;
            mAccuracy.y = finalRandomRange;

            // Reticle size runs from 3 * 3 / 0.8 = 11.25 at accuracy 0 down to 0.8 at 100; at 75
            // it is 10.45 * 0.25 + 0.8 = 3.4125.
            float oFullMax = (3f * _MaxAccuracyRange) / 0.8f;
            float tDelta = oFullMax - 0.8f;
            float otherScale = tDelta - (tDelta * percent) + 0.8f;
            _Reticle3d.localScale = new Vector3(otherScale, otherScale, 0.1f);

            AdjustAccuracyWidthForCurveCone(percent);
        }

        /// <summary>
        /// Finds an impulse whose curled prediction lands on targetPoint. It starts from the
        /// handler's impulse for that target, then repeatedly subtracts the horizontal (x, z) miss
        /// from the impulse and predicts again. For example, landing 0.5 too far along x lowers
        /// impulse.x by 0.5.
        /// </summary>
        Vector3 GetAdjustedKickImpulseWrtCurl(Vector3 targetPoint)
        {
            UpdateKickDataWithWorldTarget(targetPoint);

            Vector3 modifiedImpulse = pKickHandler.pKickImpulse;
            Vector3 predictedPoint = ImplPredictedEndPoint(modifiedImpulse, targetPoint);
            float sqrDelta = Mathf.Sqrt((predictedPoint - targetPoint).sqrMagnitude);
            Vector3 delta = Vector3.zero;

            // Stops after 200 passes, or when the measured miss falls to Time.fixedDeltaTime. The
            // first check uses the full distance; later checks use the x miss measured before the
            // latest prediction.
            for (int i = 200; sqrDelta > Time.fixedDeltaTime && i > 0; --i)
            {
                delta = predictedPoint - targetPoint;

                modifiedImpulse.x -= delta.x;
                modifiedImpulse.z -= delta.z;
                predictedPoint = ImplPredictedEndPoint(modifiedImpulse, targetPoint);
                sqrDelta = Mathf.Abs(delta.x);

                // Also stops as soon as the new prediction is within 0.01 of the target.
                if (predictedPoint.AlmostEquals(targetPoint, 0.01f))
                    break;
            }

            return modifiedImpulse;
        }

        /// <summary>
        /// Predicts where a kick toward the aimed goal-plane point ends, using the handler's
        /// current impulse and curl.
        /// </summary>
        private Vector3 ImplPredictedEndPoint()
        {
            UpdateKickDataWithWorldTarget(mAimedPointGoalProximity);

            float dist = (mAimedPointGoalProximity - pPlayer.GhostBallPosition).magnitude;
            float kickDistance = pKickHandler.pKickImpulse.magnitude;
            // Curl becomes a vertical vector whose size is the handler's curl x, capped at
            // curlMaxForceX, with the sign kept: curl x -2.5 with cap 1.05 gives (0, -1.05, 0).
            Vector3 curl = Vector3.up * (Mathf.Min(Mathf.Abs(pKickHandler.pCurrentCurlData.x), pKickHandler.curlMaxForceX) * Mathf.Sign(pKickHandler.pCurrentCurlData.x));

            return _TrajectorySimulator.GetPredictedEndPoint(dist,
                                                             kickDistance,
                                                             pKickHandler.curlRampDownDuration,
                                                             curl,
                                                             pKickHandler.pKickImpulse,
                                                             pPlayer.GhostBallPosition,
                                                             mAimedPointGoalProximity);
        }

        private Vector3 ImplPredictedEndPointForNoCurl()
        {
            UpdateKickDataWithWorldTarget(mAimedPointGoalProximity);

            float dist = (mAimedPointGoalProximity - pPlayer.GhostBallPosition).magnitude;
            float kickDistance = pKickHandler.pKickImpulse.magnitude;
            // Min(0, cap) is 0 for any non-negative cap, such as the 0.3..1.8 set by the curve
            // slider, so this prediction uses no curl.
            Vector3 curl = Vector3.up * (Mathf.Min(0f, pKickHandler.curlMaxForceX) * Mathf.Sign(pKickHandler.pCurrentCurlData.x));

            return _TrajectorySimulator.GetPredictedEndPoint(dist,
                                                             kickDistance,
                                                             pKickHandler.curlRampDownDuration,
                                                             curl,
                                                             pKickHandler.pKickImpulse,
                                                             pPlayer.GhostBallPosition,
                                                             mAimedPointGoalProximity);
        }

        /// <summary>
        /// Same prediction as the parameterless overload, but for any impulse and target; the
        /// target is also written into the kick data.
        /// </summary>
        private Vector3 ImplPredictedEndPoint(Vector3 kickImpulse, Vector3 worldTarget)
        {
            UpdateKickDataWithWorldTarget(worldTarget);

            float dist = (worldTarget - pPlayer.GhostBallPosition).magnitude;
            float kickDistance = kickImpulse.magnitude;
            Vector3 curl = Vector3.up * (Mathf.Min(Mathf.Abs(pKickHandler.pCurrentCurlData.x), pKickHandler.curlMaxForceX) * Mathf.Sign(pKickHandler.pCurrentCurlData.x));

            return _TrajectorySimulator.GetPredictedEndPoint(dist,
                                                             kickDistance,
                                                             pKickHandler.curlRampDownDuration,
                                                             curl,
                                                             kickImpulse,
                                                             pPlayer.GhostBallPosition,
                                                             worldTarget);
        }

        private Vector3 ImplPredictedEndPointForNoCurl(Vector3 kickImpulse, Vector3 worldTarget)
        {
            UpdateKickDataWithWorldTarget(worldTarget);

            float dist = (worldTarget - pPlayer.GhostBallPosition).magnitude;
            float kickDistance = kickImpulse.magnitude;
            Vector3 curl = Vector3.up * Mathf.Min(0f, pKickHandler.curlMaxForceX);

            return _TrajectorySimulator.GetPredictedEndPoint(dist,
                                                             kickDistance,
                                                             pKickHandler.curlRampDownDuration,
                                                             curl,
                                                             kickImpulse,
                                                             pPlayer.GhostBallPosition,
                                                             worldTarget);
        }

        /// <summary>
        /// Draws nothing unless the simulator object is active. Otherwise it sends the handler's
        /// impulse for the target with zero curl, so the drawn arc is straight.
        /// </summary>
        void SimulateTrajectory(Vector3 target)
        {
            if (!this._TrajectorySimulator.gameObject.activeInHierarchy)
            {
                return;
            }

            Vector3 targetPoint = target;
            UpdateKickDataWithWorldTarget(targetPoint);

            _TrajectorySimulator.UpdateTrajectory(pKickHandler.pKickImpulse, 
                                                  Vector3.zero, 
                                                  pPlayer.GhostBallPosition, 
                                                  (targetPoint - pPlayer.GhostBallPosition).magnitude, 
                                                  targetPoint, 
                                                  pKickHandler.curlRampDownDuration);
        }

        void DisableArc()
        {
            this._TrajectorySimulator.gameObject.SetActive(false);
            _TrajectorySimulator.SetLineRendererState(false);
        }

        /// <summary>
        /// Puts the reticle on the no-curl predicted point and stores it as the kick target. It
        /// then stretches the cone by the distance from the reticle to the cone's end point, e.g.
        /// 10 units gives z 1 + 10 * 0.14 = 2.4, and aims it at that point.
        /// </summary>
        private void SetReticle3dAtTrajectoryEndPoint()
        {
            mPredictedPoint = ImplPredictedEndPointForNoCurl();

            this._Reticle3d.position = mPredictedPoint;
            this._Reticle3d.LookAt(pPlayer.transform);

            this._CurveConeParent.transform.localScale = Vector3.one;
            this._CurveConeParent.transform.localScale = new Vector3(1, 1, 1 + (Mathf.Sqrt((_Reticle3d.position - mCurveConeEndPoint.position).sqrMagnitude) * mCurveConeScalePerUnit));

            Vector3 wsPredictedPoint = mPredictedPoint - _CurveConeParent.position;

            Vector3 eulers = Quaternion.LookRotation(wsPredictedPoint).eulerAngles;
            // Keeps only pitch and yaw, so the cone never rolls.
            this._CurveConeParent.transform.rotation = Quaternion.Euler(new Vector3(eulers.x, eulers.y, 0));
        }

        /// <summary>
        /// Same reticle placement, but for a given target using the handler's current impulse; it
        /// does not touch the cone.
        /// </summary>
        private void SetReticle3dAtTrajectoryEndPoint(Vector3 target)
        {
            this._Reticle3d.position = ImplPredictedEndPointForNoCurl(pKickHandler.pKickImpulse, target);
            mPredictedPoint = this._Reticle3d.position;
            this._Reticle3d.LookAt(pPlayer.transform);
        }

        /// <summary>
        /// Trail, flick tracking and flick-triggered kicks are always switched together.
        /// </summary>
        private void DecideFlickShouldHappen(bool state)
        {
            SwipeTracker.pShowTrail = state;
            pFlickTracker.enabled = state;
            FlickInterpreter.pTriggerKickAfterFlick = state;
        }

        /// <summary>
        /// Kicks at the reticle point, with curl correction and a random accuracy offset, before
        /// controls are torn down. Then it hands the ball back to the player's kick and tells the
        /// goalie a kick happened.
        /// </summary>
        public void ApplyKick()
        {
            UpdateKickImpulseWrtAccuracyForTarget(this.mPredictedPoint);

            SwipeTracker.DisableTrail();
            PostKickDeInit();
            this.pKickHandler.ResetKickElapsedTime();

            this.pPlayer.FlickKickTakeover(false, string.Empty);
            this.DecideFlickShouldHappen(false);

            this._MatchLogic.scenarioLogic.goalieController.PlayerKicked();
        }

        /// <summary>
        /// Clears both flags directly, so OnBallAimDone is not raised.
        /// </summary>
        void PostKickDeInit()
        {
            DecideFlickShouldHappen(false);
            mControlBall = false;
            mBallControlWasPositioned = false;
            ImplDisableControls();
            DisableArc();
        }

        /// <summary>
        /// Shifts x and y by exactly plus or minus the spread, each side chosen 50/50 and each axis
        /// on its own. With spread 0.75, (2, 5, 20) can become (1.25, 5.75, 20).
        /// </summary>
        private Vector3 DecideAccuracy(Vector3 adjustedImpulse)
        {
            adjustedImpulse.x += UnityEngine.Random.value >= 0.5f ? mAccuracy.x : -mAccuracy.x;
            adjustedImpulse.y += UnityEngine.Random.value >= 0.5f ? mAccuracy.y : -mAccuracy.y;

            return adjustedImpulse;
        }

        /// <summary>
        /// Reads the handler's kick data, sets its target and marks it valid, then writes it back
        /// through the property. Every prediction and simulation calls this first.
        /// </summary>
        private void UpdateKickDataWithWorldTarget(Vector3 worldTarget)
        {
            KickData kd = pKickHandler.pKickData;
            kd.worldTarget = worldTarget;
            kd.isValid = true;

            pKickHandler.pKickData = kd;
        }

        /// <summary>
        /// Switches to the ball with the given id and shows it on the mannequin. Its accuracy is
        /// applied only while the EagleEye powerup is off. An active MultiBallCurveCone powerup is
        /// recoloured to match the ball.
        /// </summary>
        private void OnSelectNewBall(string Id)
        {
            bool hasChanged = mCurrentBall != null && mCurrentBall._id != Id;
            mCurrentBall = BallSystemManager.GetDataFor(Id);
            Singleton<Mannequin>.Instance[ArticleType.Ball] = CatalogueManager.GetArticleByID(Id);

            if (!PowerupManager.PowerupIsActive(PowerupType.EagleEye))
            {
                float accuracy = mCurrentBall.levels[BallSystemManager.pCurrentBallLevel].accuracy;
                OnAccuracySliderValueChange(accuracy);
            }

            if (PowerupManager.PowerupIsActive(PowerupType.MultiBallCurveCone))
            {
                MultiBallCurveCone a = PowerupManager.FindFirstPowerupOfType<MultiBallCurveCone>() as MultiBallCurveCone;
                a.ChangeMaterialToMatchCurrentBall( );
            }
        }

        /// <summary>
        /// Falls back to the equipped ball only when none is set; ImplDeInit clears the ball so the
        /// next match picks it up again.
        /// </summary>
        private void CacheCurrentBall()
        {
            if(mCurrentBall == null)
            {
                mCurrentBall = BallSystemManager.GetEquippedBall();
            }
        }

        /// <summary>
        /// A new scenario starts with controls, arc and curve cone hidden.
        /// </summary>
        void OnScenarioStart(string scenarioName, bool bonusShot)
        {
            ImplDisableControls();
            _CurveConeParent.gameObject.SetActive(false);
        }

        void OnScenarioComplete(ScenarioLogic scenarioLogic, bool climaxShot, bool isGoal)
        {
            _CurveConeParent.gameObject.SetActive(false);
            SetReticleState(false);
        }

        /// <summary>
        /// Hides the aim UI and arc and clears the positioned flag, without raising OnBallAimDone.
        /// </summary>
        private void ImplDisableControls()
        {
            _ControlUI.SetAimAndBallControlState(false);
            this._TrajectorySimulator.gameObject.SetActive(false);
            DisableArc();
            mBallControlWasPositioned = false;
        }

        private void SetReticleState(bool state)
        {
            _Reticle3d.gameObject.SetActive(state);
        }

        private void OnMatchEnded()
        {
            ImplDeInit();
        }

        /// <summary>
        /// Links this component to stage load, match end, swipe acceptance, scenario start and
        /// completion, flick kicks, and clicks on the gameplay area.
        /// </summary>
        void SubscribeEvents()
        {
            MatchLogic.StageLoaded += OnStageLoaded;
            MatchLogic.OnDeinit += OnMatchEnded;
            ScenarioLogic.OnAcceptingSwipes += OnSwipeStateChange;
            _MatchLogic.scenarioLogic.OnScenarioComplete += OnScenarioComplete;
            ScenarioLogic.OnScenarioStart += OnScenarioStart;
            this.pFlickInterpreter.OnKick += OnSwipeComplete;
            _ControlUI.OnClickAreaSelected += HandleGameplayAreaClicked;
        }

        /// <summary>
        /// After aim is positioned and the "Tutorial_Explore" tutorial is complete, a click on the
        /// gameplay area runs InitPreKickState again to restart aiming.
        /// </summary>
        private void HandleGameplayAreaClicked()
        {
            if (mBallControlWasPositioned && Singleton<TutorialManager>.Instance.IsTutorialComplete( "Tutorial_Explore" ) )
            {
                if (mBallControlWasPositioned)
                    InitPreKickState();
            }
        }

        /// <summary>
        /// Returns to the pre-stage state: controls hidden, ball cleared, flags reset, flick
        /// tracking back on, UI hidden, and Update off until the next stage load.
        /// </summary>
        private void ImplDeInit()
        {
            ImplDisableControls();
            mCurrentBall = null;
            mBallControlWasPositioned = false;
            mControlBall = false;

            this.pFlickTracker.enabled = true;
            _ControlUI.Hide();
            this.enabled = false;
        }
    }
}

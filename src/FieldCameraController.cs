/*
 * Drives the match camera through a small state machine. The states are an intro flight along
 * per-stage keyframes, a live framing of player and ghost ball before the kick, a frozen framing
 * while aiming, and a ball chase after the kick. SetState is the entry point: it runs each state's
 * start step, sets QualityManager's change flag and raises OnFieldCamStateChange. LateUpdate then
 * moves the camera each frame for the unlocked pre-kick, post-kick and miss cases, while the intro
 * runs in a coroutine that hands over to PreKickUnlocked when it ends. Kick framing is a base
 * matrix (a centre of attention facing the goal) times a local offset-and-pitch matrix.
 * FieldCameraLookRotation is started and stopped alongside to orbit the camera while aiming.
 */
using SelneRa;
using SelneRa.SoccerHeroes.Gameplay.Avatar;
using TalmeVia.GamePlay.AimControlSystem;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class FieldCameraController : MonoBehaviour
{
    //Transformation property
    [System.Serializable]
    public class Keyframe
    {
        public UnityEngine.Vector3 position; //: Position of the Camera
        public UnityEngine.Quaternion rotation; //: Rotation of the Camera
    }

    public enum State
    {
        Invalid = 0,

        MatchIntro,        // camera tween animation from keyframe0 to keyframe1
        ScenarioIntro,
        PreKickUnlocked,   // real-time camera update, no input allowed
        PreKickLocked,     // hand-off-update, input is now allowed
        PostKick
    };

    // event camera state change
    public event System.Action<State> OnFieldCamStateChange;
    /// <summary>
    /// Raised from OnEnable each time the component is enabled, after the camera is switched on.
    /// </summary>
    public System.Action OnFieldCameraEnable;

    // event player kicked the ball and can now aim - so UI can show now
    public event System.Action OnPreKickUnlockedStart;

    [System.Serializable]
    public class StageCameraRecord
    {
        /// <summary>
        /// Expected to hold exactly two keyframes: the start pose and the Bezier control point of
        /// the intro flight. The flight's end point is the live kick camera pose.
        /// </summary>
        public Keyframe[] matchIntroKeyframes = new Keyframe[2];
        [Range(0, 10)]
        public float matchIntroDuration = 1.0f;

        /// <summary>
        /// Shapes the intro easing. A positive sign gives ease-in; zero or negative gives ease-out.
        /// The magnitude maps to an exponent between 1 and 6, so -0.2 gives exponent 2.
        /// </summary>
        [Range(-1, 1)]
        public float curveAcceleration = -0.2f;
    }

    #region Playable FieldCamera Fields

    /// <summary>
    /// Indexed by the integer value of Stage. A stage with no record skips the intro flight, and
    /// SetupCamera leaves the transform unchanged for it.
    /// </summary>
    public List<StageCameraRecord> m_stageCameraRecords = new List<StageCameraRecord>();

    public Transform m_goal = null;

    public PrototypePlayer m_ghostPlayer;
    public Transform m_ghostPlayerFollowBone;

    public Transform m_debugMatchIntroKeyframe0;
    public Transform m_debugMatchIntroKeyframe1;

    /// <summary>
    /// Local pitch of the kick camera in the base frame; free kick matches use
    /// _FreeKick_CameraPitch instead.
    /// </summary>
    [Range(-60.0f, 60.0f)]
    public float            m_kickCameraPitch;
    public Vector3          m_kickCameraOffset;

    /// <summary>
    /// Per-axis blend from the player's follow bone (0) to the ghost ball (1) that places the
    /// centre of attention for kick framing.
    /// </summary>
    public Vector3          m_framingBallWeight;

    public bool m_loopMatchIntro = false;

    /// <summary>
    /// These properties read AvatarManager.pCurrentPlayer on every access, so they follow whichever
    /// player is current at that moment.
    /// </summary>
    public PrototypePlayer m_player
    {
        get { return AvatarManager.pCurrentPlayer; }
    }

    public Transform m_playerFollowBone
    {
        get { return AvatarManager.pCurrentPlayer.SpineCenter; }
    }

    public Transform m_ball
    {
        get { return AvatarManager.pCurrentPlayer.ballRigidbody.transform; }
    }

    public Transform m_ghostBall
    {
        get { return AvatarManager.pCurrentPlayer.ghostBall.transform; }
    }

    /// <summary>
    /// The lazy lookup lets OnEnable use the camera before Start has cached it, since Unity calls
    /// OnEnable first.
    /// </summary>
    public Camera pCamera
    {
        get
        {
            if (mCamera == null)
                mCamera = GetComponent<Camera>();

            return mCamera;
        }
    }

    /// <summary>
    /// _CamSmoothSpeed is reset to 2 on every pre-kick frame, then read and decremented by the
    /// post-kick and miss updates, so it acts as shared state rather than a fixed setting.
    /// </summary>
    public float _CamSmoothSpeed = 1.0f;
    public float _OnMissorGoalSmoothStep = 10.0f;
    public float _InitialSpeed = 1.0f;
    public float _CameraStopDelay = 1.0f;
    public float _PostKickLookDuration = 1.5f;
    public float _EaseinPower = 0.5f;
    public float _FreeKick_CameraPitch = 4.0f;

    public FieldCamSwipeRecognizer _CamSwipeRecognizer;

    [SerializeField]
    private FieldCameraLookRotation mLookRotation;

	#endregion

	#region Private Fields

	private Camera mCamera;

    private bool mMatchEnded = false;
    /// <summary>
    /// Post-kick chase speed, which ramps up from zero by _InitialSpeed each frame.
    /// </summary>
    private float mPostCamSmoothSpeed;
    /// <summary>
    /// Time spent in MissOrGoalUpdate since the kick; the miss follow stops once it passes
    /// _CameraStopDelay.
    /// </summary>
    private float mCamStopTimer;
    private State mState = State.Invalid;
    /// <summary>
    /// Base framing captured when aiming locks. Kick framing reads it while locked and after the
    /// kick, so it stops tracking the player's movement.
    /// </summary>
    private Matrix4x4 mMatKickCamLocked;
    /// <summary>
    /// Camera-to-ball offset taken at the kick and held constant, so both follow updates keep the
    /// same position relative to the ball.
    /// </summary>
    private Vector3 mPostKickOffsetFromBall;
    private Coroutine mMatchIntroCoroutine;

    #endregion

    private void OnEnable()
    {
        pCamera.enabled = true;
        if (OnFieldCameraEnable != null)
        {
            OnFieldCameraEnable();
        }
    }

    private void OnDisable()
    {
        pCamera.enabled = false;
        // Going through SetState drops to Invalid, notifies listeners and stops the look rotation.
        SetState(State.Invalid);
    }

    void Start()
    {
        mCamera = GetComponent<Camera>();

        // Match end and stage load only toggle mMatchEnded; neither repositions the camera.
        MatchLogic.OnMatchEnded += HandleOnMatchEnded;
        MatchLogic.StageLoaded += HandleOnStageLoaded;
    }

    /// <summary>
    /// LateUpdate runs after the frame's other updates, so the camera reads player and ball after
    /// they have moved. PreKickUnlocked follows the live framing. PostKick chases the ball unless
    /// the shot missed or the match is a free kick. The miss branch does not test mState, so it
    /// runs in any state except PreKickUnlocked while Goal.miss is set, until mCamStopTimer passes
    /// _CameraStopDelay.
    /// </summary>
    void LateUpdate()
    {
        if (mMatchEnded || mState == State.Invalid)
            return;

        if (mState == State.PreKickUnlocked)
            PreKickUpdate();
        else if (mState == State.PostKick && !Goal.miss && StageManager.CurrentMatchType != MatchData.Type.FREEKICK)
            PostKickUpdate();
        else if (Goal.miss && mCamStopTimer <= _CameraStopDelay && StageManager.CurrentMatchType != MatchData.Type.FREEKICK)
        {
            MissOrGoalUpdate();
            mCamStopTimer += Time.deltaTime;
        }
    }

    // Camera Control.

    void StartPreKickLocked()
    {
        // The locked base is stored first, so PreKickUpdate lands on the same framing whichever
        // base it reads. From then on, kick framing uses this frozen matrix.
        ComputeKickCameraUnlockedBaseTransform(out mMatKickCamLocked);
        PreKickUpdate();
        mState = State.PreKickLocked;
        // The orbit pivots on the ghost ball. Nothing starts if there is no look rotation
        // component or no ghost ball.
        SetupLookAt(true);
    }

    void SetupLookAt(bool startLookAt)
    {
        if (mLookRotation != null)
        {
            if (startLookAt)
            {
                if (m_ghostBall != null)
                {
                    mLookRotation.StartRotation(m_ghostBall.position);
                }
            }
            else
            {
                mLookRotation.StopRotation();
            }
        }
    }

    public void SetupCamera(Stage stage)
    {
        // FTUE reads record 7 and every other stage reads the record at its own enum value; for
        // example, a stage with value 2 reads m_stageCameraRecords[2].
        int i = stage == Stage.FTUE ? 7 : (int)stage;
        if (m_stageCameraRecords.Count > i)
        {
            StageCameraRecord record = m_stageCameraRecords[i];
            // Places the camera on the intro's start pose, the same pose DoMatchIntroCoroutine
            // begins from.
            gameObject.transform.position = record.matchIntroKeyframes[0].position;
            gameObject.transform.rotation = record.matchIntroKeyframes[0].rotation;
        }
    }

    /// <summary>
    /// @brief Handles the setup of scenario data when received from the web.
    /// </summary>
    /// <param name="newData"> The scenario data received from the web.</param>
    public void SetupScenarioData(ScenarioData newData)
    {
        // A scenario without a camera setting for its kick type keeps the current framing.
        if (newData != null && newData.pCamSetting != null)
        {
            m_kickCameraOffset = newData.pCamSetting._Offset;
            pCamera.fieldOfView = newData.pCamSetting._FieldOfView;
        }
    }

    /// <summary>
    /// @brief Gets the current state of the Field Controller.
    /// </summary>
    public State GetState()
    {
        return mState;
    }

    // @brief set state of game field

    public void SetState(State inState)
    {
        // Quality changes are blocked only while ScenarioIntro is the requested state, and allowed
        // again on the next call with any other state.
        QualityManager._CanChangeQuality = inState != State.ScenarioIntro;
        switch (inState)
        {
            case State.MatchIntro:
                mMatchEnded = false;
                StartMatchIntro(StageManager.currentStage);
                break;

            case State.PostKick:
                StartPostKick();
                SetupLookAt(false);
                break;

            case State.PreKickLocked:
                mMatchEnded = false;
                StartPreKickLocked();
                break;

            case State.PreKickUnlocked:
                mMatchEnded = false;
                StartPreKickUnlocked();
                break;

            case State.ScenarioIntro:
                mMatchEnded = false;
                // ScenarioIntro cancels a running intro flight and goes straight to
                // PreKickUnlocked. mState therefore never holds ScenarioIntro, even though
                // listeners receive it as the new state.
                if (mMatchIntroCoroutine != null)
                    StopCoroutine(mMatchIntroCoroutine);
                StartPreKickUnlocked();
                break;

            // Invalid lands here: LateUpdate then does nothing and the orbit stops.
            default:
                mState = inState;
                SetupLookAt(false);
                break;
        }

        // fire state change event
        if (OnFieldCamStateChange != null)
        {
            OnFieldCamStateChange(inState);
        }
    }

    /// <summary>
    /// @brief Evaluates position and rotation of the camera if ball was placed on the given target.
    /// </summary>
    /// <returns>Array of vector3 in position 0 and vector3 in position 1.</returns>
    /// <param name="target">Target to place ball on.</param>
    public Vector3[] GetPrekickLockedStateForTarget(Vector3 target, Vector3 ghostBallPos)
    {
        return ImplGetPrekickLockedStateForTarget(target, ghostBallPos);
    }

    // @begin Match Intro

    void StartMatchIntro(Stage stage)
    {
        // FTUE and Career both use the SnowCliff intro record.
        if (stage == Stage.FTUE || stage == Stage.Career)
        {
            stage = Stage.SnowCliff;
        }

        int stageIndex = (int)stage;

        // The object must be active for StartCoroutine to run the intro.
        gameObject.SetActive(true);

        mMatchIntroCoroutine = StartCoroutine(DoMatchIntroCoroutine(stageIndex));
    }

    // @begin PreKick

    void StartPreKickUnlocked()
    {
        mState = State.PreKickUnlocked;

        // fire event
        if (OnPreKickUnlockedStart != null)
        {
            OnPreKickUnlockedStart();
        }
    }

    // @begin PostKick

    void StartPostKick()
    {
        mState = State.PostKick;
        // The offset is taken from the camera pose at the moment of the kick.
        mPostKickOffsetFromBall = gameObject.transform.position - m_ball.transform.position;
        mPostCamSmoothSpeed = 0.0f;
        mCamStopTimer = 0;
    }

    void PreKickUpdate()
    {
        Vector3 pos;
        Quaternion rot;
        ComputeKickCameraPositionAndRotation(out pos, out rot);

        // Resets the shared speed that MissOrGoalUpdate later counts down.
        _CamSmoothSpeed = 2.0f;
        gameObject.transform.position = pos;
        gameObject.transform.rotation = rot;
    }

    void PostKickUpdate()
    {
        // The chase runs only while the camera's z is -3 or less.
        if (transform.position.z > -3)
            return;

        // Speed ramps up by _InitialSpeed per frame until it reaches _CamSmoothSpeed, and after
        // that the cap is used. With values 1 and 2, the first frame blends 1 × deltaTime toward
        // the target and later frames blend 2 × deltaTime.
        mPostCamSmoothSpeed += _InitialSpeed;
        Vector3 pos = gameObject.transform.position;
        Vector3 targetPos = m_ball.transform.position + mPostKickOffsetFromBall;
       
        float smoothValue = mPostCamSmoothSpeed * Time.deltaTime;
        if (mPostCamSmoothSpeed < _CamSmoothSpeed)
            pos = Vector3.Lerp(pos, targetPos, smoothValue);
        else
            pos = Vector3.Lerp(pos, targetPos, _CamSmoothSpeed * Time.deltaTime);

        gameObject.transform.position = pos;

        // The rotation eases toward facing the ball by _EaseinPower × deltaTime per frame.
        Quaternion smoothLookAt = Quaternion.LookRotation(m_ball.transform.position - transform.position);
        float lookAtSmoothValue = _EaseinPower * Time.deltaTime;
        transform.rotation = Quaternion.Lerp(transform.rotation, smoothLookAt, lookAtSmoothValue);
    }

    void MissOrGoalUpdate()
    {
        // Counts the shared speed down by _InitialSpeed each frame, and position uses
        // _InitialSpeed as a floor. Starting from 2 with _InitialSpeed 1, the first miss frame
        // already uses 1.
        _CamSmoothSpeed -= _InitialSpeed;
        Vector3 targetPos = m_ball.transform.position + mPostKickOffsetFromBall;
        if (_CamSmoothSpeed > _InitialSpeed)
            transform.position = Vector3.Lerp(transform.position, targetPos, _CamSmoothSpeed * Time.deltaTime);
        else
            transform.position = Vector3.Lerp(transform.position, targetPos, _InitialSpeed * Time.deltaTime);

        Quaternion smoothLookAt = Quaternion.LookRotation(m_ball.transform.position - transform.position);
        // The rotation uses the decremented speed directly. Quaternion.Lerp clamps its factor, so
        // once the speed reaches zero or below, the camera stops turning toward the ball.
        transform.rotation = Quaternion.Lerp(transform.rotation, smoothLookAt, _CamSmoothSpeed * Time.deltaTime);
    }

    public void HandleOnMatchEnded()
    {
        // Set before SetState, so LateUpdate stays idle until a stage load or a later SetState
        // clears the flag.
        mMatchEnded = true;
        SetState(State.Invalid);
    }

    void HandleOnStageLoaded()
    {
        mMatchEnded = false;
    }

    // @begin Match Intro coroutine

    IEnumerator DoMatchIntroCoroutine(int stage)
    {
        // Set directly, because SetState(MatchIntro) has already raised the change event.
        mState = State.MatchIntro;

        // A stage index of -1 skips the flight.
        if (stage == -1)
        {
            SetState(State.PreKickUnlocked);
            yield break;
        }

        if (m_stageCameraRecords != null && 
            m_stageCameraRecords.Count > 0 &&
            m_stageCameraRecords.Count > stage)
        {
            CGDebug.Assert(stage < m_stageCameraRecords.Count);
            StageCameraRecord record = m_stageCameraRecords[stage];
            CGDebug.Assert(record.matchIntroKeyframes.Length == 2);
            // Three points: the two stored keyframes plus, at index 2, the current kick camera
            // pose. That pose is recomputed each frame, so the flight ends on the framing even if
            // the player moves.
            Vector3[] keyframePositions = new Vector3[3];
            Quaternion[] keyframeRotations = new Quaternion[3];

            Vector3 tmpPos = new Vector3();
            Quaternion tmpRot = new Quaternion();

            float t = 0.0f;
            while (record.matchIntroDuration > 0.0f && t < 1.0f)
            {
                for (int i = 0; i < 2; ++i)
                {
                    keyframePositions[i] = record.matchIntroKeyframes[i].position;
                    keyframeRotations[i] = record.matchIntroKeyframes[i].rotation;
                }

                ComputeKickCameraPositionAndRotation(out tmpPos, out tmpRot);
                keyframePositions[2] = tmpPos;
                keyframeRotations[2] = tmpRot;

                // t advances linearly, so the flight lasts matchIntroDuration seconds; a duration
                // of zero skips the loop.
                t += Time.deltaTime / record.matchIntroDuration;
                t = Mathf.Min(t, 1.0f);

                // Maps t onto a cosine ease, (1 − cos(πt)) / 2: t = 0.5 gives 0.5 and t = 0.25
                // gives about 0.15. With curveAcceleration -0.2 the exponent is 2, and the
                // ease-out branch turns 0.5 into 1 − 0.5² = 0.75.
                float adjustedT = Mathf.InverseLerp(1.0f, -1.0f, Mathf.Cos(t * Mathf.Deg2Rad * 180.0f));
                float power = Mathf.Lerp(1.0f, 6.0f, Mathf.Abs(record.curveAcceleration));
                adjustedT = record.curveAcceleration > 0.0f ?
                            Mathf.Pow(adjustedT, power) :
                            (1.0f - Mathf.Pow(1.0f - adjustedT, power));

                // Stops just short of the end without placing the final pose. The PreKickUnlocked
                // update that follows puts the camera exactly on the kick framing.
                if (adjustedT >= 0.99998f)
                    break;

                gameObject.transform.position = BezierInterpolate(keyframePositions[0],
                                                                keyframePositions[1],
                                                                keyframePositions[2], adjustedT);
                gameObject.transform.rotation = BezierInterpolate(keyframeRotations[0],
                                                                keyframeRotations[1],
                                                                keyframeRotations[2], adjustedT);

                yield return null;
            }
        }

        // Reached after the flight, or at once when the stage has no record.
        SetState(State.PreKickUnlocked);
    }

    /// <summary>
    /// Copies the stage's intro keyframes onto the debug transforms, each only if that transform is
    /// assigned. The Pull method does the reverse, so edits to those transforms change the record
    /// used by the next intro.
    /// </summary>
    void PushToDebugMatchIntroKeyframes(int stage)
    {
        if (stage == -1)
            return;

        CGDebug.Assert(stage < m_stageCameraRecords.Count);
        StageCameraRecord record = m_stageCameraRecords[stage];

        if (m_debugMatchIntroKeyframe0)
        {
            m_debugMatchIntroKeyframe0.position = record.matchIntroKeyframes[0].position;
            m_debugMatchIntroKeyframe0.rotation = record.matchIntroKeyframes[0].rotation;
        }

        if (m_debugMatchIntroKeyframe1)
        {
            m_debugMatchIntroKeyframe1.position = record.matchIntroKeyframes[1].position;
            m_debugMatchIntroKeyframe1.rotation = record.matchIntroKeyframes[1].rotation;
        }
    }

    void PullFromDebugMatchIntroKeyframes(int stage)
    {
        if (stage == -1)
            return;

        CGDebug.Assert(stage < m_stageCameraRecords.Count);
        StageCameraRecord record = m_stageCameraRecords[stage];

        if (m_debugMatchIntroKeyframe0)
        {
            record.matchIntroKeyframes[0].position = m_debugMatchIntroKeyframe0.position;
            record.matchIntroKeyframes[0].rotation = m_debugMatchIntroKeyframe0.rotation;
        }

        if (m_debugMatchIntroKeyframe1)
        {
            record.matchIntroKeyframes[1].position = m_debugMatchIntroKeyframe1.position;
            record.matchIntroKeyframes[1].rotation = m_debugMatchIntroKeyframe1.rotation;
        }
    }

    // @end Match Intro coroutine
    // Private Math Utility

    void ComputeKickCameraUnlockedBaseTransform(out Matrix4x4 baseTransform)
    {
        // Blends follow bone and ghost ball per axis; with weight 0.5 on x, a bone at x = 0 and a
        // ball at x = 2 give x = 1.
        Vector3 centerOfAttention = new Vector3(
            Mathf.Lerp(m_playerFollowBone.transform.position.x, m_player.GhostBallPosition.x, m_framingBallWeight.x),
            Mathf.Lerp(m_playerFollowBone.transform.position.y, m_player.GhostBallPosition.y, m_framingBallWeight.y),
            Mathf.Lerp(m_playerFollowBone.transform.position.z, m_player.GhostBallPosition.z, m_framingBallWeight.z));

        // The look target takes the goal's height, so the base faces the goal horizontally with no
        // pitch or roll.
        Quaternion baseRotation = Quaternion.LookRotation(m_goal.position -
                                    new Vector3(centerOfAttention.x, m_goal.position.y, centerOfAttention.z));

        ToMatrix(centerOfAttention, baseRotation, out baseTransform);
    }

    void ComputeKickCameraPositionAndRotation(out Vector3 position, out Quaternion rotation)
    {
        Matrix4x4 baseMatrix;
        // While locked or after the kick the frozen base is used; otherwise the base is recomputed
        // from the player on each call.
        if (mState == State.PreKickLocked || mState == State.PostKick)
            baseMatrix = mMatKickCamLocked;
        else
            ComputeKickCameraUnlockedBaseTransform(out baseMatrix);

        float pitch = m_kickCameraPitch;

        if (StageManager.CurrentMatchType == MatchData.Type.FREEKICK)
        {
            pitch = _FreeKick_CameraPitch;           
        }

        Matrix4x4 kickMatrix;
        ToMatrix(m_kickCameraOffset, Quaternion.Euler(pitch, 0.0f, 0.0f), out kickMatrix);
        // Applies offset and pitch in the base's local frame, so the offset turns with the facing
        // toward the goal.
        Matrix4x4 end = baseMatrix * kickMatrix;
        FromMatrix(end, out position, out rotation);
    }

    /// <summary>
    /// Builds the same framing as the live base, with targetPosition in place of the follow bone.
    /// The matrix round trip returns the same position and rotation, and index 1 holds the rotation
    /// as Euler angles.
    /// </summary>
    Vector3[] ImplGetPrekickLockedStateForTarget(Vector3 targetPosition, Vector3 ghostBallPos)
    {
        Vector3 centerOfAttention = new Vector3(
            Mathf.Lerp(targetPosition.x, ghostBallPos.x, m_framingBallWeight.x),
            Mathf.Lerp(targetPosition.y, ghostBallPos.y, m_framingBallWeight.y),
            Mathf.Lerp(targetPosition.z, ghostBallPos.z, m_framingBallWeight.z));

        Quaternion baseRotation = Quaternion.LookRotation(m_goal.position -
                                    new Vector3(centerOfAttention.x, m_goal.position.y, centerOfAttention.z));

        Matrix4x4 baseMatrix;
        ToMatrix(centerOfAttention, baseRotation, out baseMatrix);

        FromMatrix(baseMatrix, out centerOfAttention, out baseRotation);

        return new Vector3[]
        {
            centerOfAttention,
            baseRotation.eulerAngles,
        };
    }

    // Math Utility.

    static Vector3 BezierInterpolate(Vector3 src0, Vector3 src1, Vector3 src2, float t)
    {
        // Quadratic Bezier by repeated lerp. At t = 0.5 the result is 0.25 × src0 + 0.5 × src1 +
        // 0.25 × src2, so src1 pulls the path toward it without the path passing through it.
        return Vector3.Lerp(Vector3.Lerp(src0, src1, t), Vector3.Lerp(src1, src2, t), t);
    }

    static Quaternion BezierInterpolate(Quaternion src0, Quaternion src1, Quaternion src2, float t)
    {
        // Same construction with Slerp on rotations.
        return Quaternion.Slerp(Quaternion.Slerp(src0, src1, t), Quaternion.Slerp(src1, src2, t), t);
    }

    static Quaternion QuaternionFromMatrix(Matrix4x4 m)
    {
        Quaternion q = new Quaternion();

        // Component magnitudes come from the diagonal, and Max(0) keeps rounding from taking the
        // square root of a negative. w stays non-negative, and the signs of x, y and z come from
        // the off-diagonal differences. This holds only for unscaled rotation matrices, which
        // ToMatrix builds with scale one.
        q.w = Mathf.Sqrt(Mathf.Max(0.0f, 1.0f + m[0, 0] + m[1, 1] + m[2, 2])) / 2.0f;
        q.x = Mathf.Sqrt(Mathf.Max(0.0f, 1.0f + m[0, 0] - m[1, 1] - m[2, 2])) / 2.0f;
        q.y = Mathf.Sqrt(Mathf.Max(0.0f, 1.0f - m[0, 0] + m[1, 1] - m[2, 2])) / 2.0f;
        q.z = Mathf.Sqrt(Mathf.Max(0.0f, 1.0f - m[0, 0] - m[1, 1] + m[2, 2])) / 2.0f;

        q.x *= Mathf.Sign(q.x * (m[2, 1] - m[1, 2]));
        q.y *= Mathf.Sign(q.y * (m[0, 2] - m[2, 0]));
        q.z *= Mathf.Sign(q.z * (m[1, 0] - m[0, 1]));

        return q;
    }

    static void ToMatrix(Vector3 pos, Quaternion rot, out Matrix4x4 mat)
    {
        mat = Matrix4x4.TRS(pos, rot, Vector3.one);
    }

    static void FromMatrix(Matrix4x4 mat, out Vector3 pos, out Quaternion rot)
    {
        // The translation is the matrix's fourth column.
        pos = new Vector3(mat.m03, mat.m13, mat.m23);
        rot = QuaternionFromMatrix(mat);
    }

    static float EaseIn(float t, float power)
    {
        // For example, t = 0.5 with power 2 gives 0.75.
        return 1.0f - Mathf.Pow(1.0f - t, power);
    }

	// DEBUG

    [ContextMenu("Display Transfrom Coordinates")]
    private void DisplayPositionAndRotation()
    {
        // Runs from the component's context menu in the editor inspector.
        Debug.LogError("Position "+transform.position+"\tRotatation "+transform.rotation);
    }
}

/*
 * Turns flick gestures from the required FlickInterpreter into a kick on a ball rigidbody. Awake
 * subscribes to the interpreter, Initialize binds the ball and player pose, and a kick event then
 * either applies the kick at once (autoKick) or shows a reticle and raises OnKickDataReady so a
 * caller can later call ApplyKickImpact. The kick velocity is computed by GetKickImpulse unless
 * UpdateKickImpulse supplied one. After the kick, FixedUpdate adds sideways curl from the
 * interpreter's curl data until the ball bounces. It also records the last two ball samples, which
 * GetPredictedWorldTarget uses to project the landing point on a plane.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using SelneRa;
using TalmeVia.GamePlay.AimControlSystem;

[RequireComponent(typeof(FlickInterpreter))]
public class KickHandler : MonoBehaviour
{
    public enum NaturalDirection
    {
        Up = 0, Down, Left, Right, DownLeft, UpLeft, UpRight, DownRight, None
    }
    /// <summary>
    /// Holds the two most recent position and velocity samples of the ball in flight. Sample 0 is
    /// the older one; each flag says whether its pair is valid.
    /// </summary>
    private struct PredictionRecord
    {
        public bool hasSample0;
        public bool hasSample1;
        public Vector3 ballPos0;
        public Vector3 ballVel0;
        public Vector3 ballPos1;
        public Vector3 ballVel1;

        public void Clear()
        {
            hasSample0 = false;
            hasSample1 = false;
        }
    }

    public event System.Action OnFlickStart = null;
    public event System.Action<KickData> OnKickDataReady = null;
    public event System.Action<Vector3> OnKickImpactApplied = null;
    public event System.Action<float> OnKickScrubUpdate = null;
    public event System.Action OnBallBounce = null;

    public string kickSFX;

    public bool debugKickInfo;
    public bool debugAsError;

    public float ballDistanceBounceThreshold = 3f;
    public float minNormalKickDistance = 20f;
    public float maxNormalKickDistance = 40f;
    public float minNormalHeaderDistance = 15f;
    public float maxNormalHeaderDistance = 30f;

    public float curlMaxForceX = 1f;
    public float curlMaxForceY = 1f;
    public float displayBallSpinScale = 1000f;
    public float curlRampDownDuration = 2f;


    private FlickInterpreter flickInterpreter;
    private KickData kickData;
    /// <summary>
    /// The setter replaces the stored kick data directly, bypassing the initialized and
    /// stopNewKicks checks in HandleInterpreterOnKick.
    /// </summary>
    public KickData pKickData { get { return kickData; } set { kickData = value; } }
    private bool bounced, kicked;
    private float kickElapsedTime;
    private PredictionRecord predictionRecord;

    private Vector3 currentCurlForce = Vector3.zero;
    public Vector3 pCurrentCurlData { get { return currentCurlForce; } set { currentCurlForce = value; } }

    /// <summary>
    /// Returns the velocity from UpdateKickImpulse when one was supplied. Otherwise it computes a
    /// fresh ballistic velocity from the current kick data without storing it.
    /// </summary>
    public Vector3 pKickImpulse
    {
        get
        {
            if (!mKickImpulseWasUpdated)
                return GetKickImpulse();
            return kickImpulse;
        }
    }

    private bool initialized;
    private Rigidbody ball;
    private CollisionAnnouncer ballCA;
    private Vector3 playerPos, playerForward;
    private Vector3 kickImpulse, ballInitialPosition = Vector3.zero;
    public Vector3 pBallInitialPosition { get { return ballInitialPosition; } set { ballInitialPosition = value; } }
    private bool ballInAir, autoKick, stopNewKicks;

    public bool pBallBounced { get { return bounced; } }

    [SerializeField]
    private float mReticleHideDelay = 1f;

    /// <summary>
    /// Set by UpdateKickImpulse and cleared by Reset and Deinitialize. While it is set,
    /// ApplyKickImpact uses kickImpulse as given.
    /// </summary>
    private bool mKickImpulseWasUpdated = false;

    private Transform mBallMesh;

    
    private void Awake()
    {
        flickInterpreter = GetComponent<FlickInterpreter>();
        flickInterpreter.OnFlickStart += HandleInterpreterOnFlickStart;
        flickInterpreter.OnCurlDataUpdated += HandleOnCurlDataUpdated;
        flickInterpreter.OnKickFlickContinue += HandleOnKickFlickContinue;
        flickInterpreter.OnFlickEnd += HandleOnFlickEnd;
        flickInterpreter.OnKick += HandleInterpreterOnKick;
    }

    void HandleOnFlickEnd()
    {

    }

    void HandleOnKickFlickContinue(FlickData fd)
    {
        if (OnKickScrubUpdate != null)
        {
            // Uses the first and latest unfiltered points, so the list must hold at least one
            // point. Example: a 0.3 upward viewport swipe with maxSwipeDistance 0.6 reports 0.5.
            Vector2 flickPosDiff = fd.unfilteredDataPoints[fd.unfilteredDataPoints.Count - 1].viewportPos - fd.unfilteredDataPoints[0].viewportPos;
            float frac = flickPosDiff.y / flickInterpreter.maxSwipeDistance;

            OnKickScrubUpdate.Invoke(frac);
        }
    }
    private void HandleInterpreterOnKick(KickData kickData)
    {
        if (!initialized || stopNewKicks)
            return;
        this.kickData = kickData;

        // With autoKick the kick fires immediately. Otherwise the reticle and its timed hide run
        // only when something subscribes to OnKickDataReady.
        if (autoKick)
        {
            ApplyKickImpact();
        }
        else
        {
            if (OnKickDataReady != null)
            {
                AimControlManager.ShowReticleAtTarget(kickData.worldTarget);
                OnKickDataReady(kickData);
                StartCoroutine(WaitAndHideReticle());
            }
        }
    }

    IEnumerator WaitAndHideReticle()
    {
        yield return new WaitForSeconds(mReticleHideDelay);
        AimControlManager.DisableTrajectory();
    }

    public Vector3 GetWorldTarget()
    {
        CGDebug.Assert(kickData.isValid);
        return kickData.worldTarget;
    }

    /// <summary>
    /// Projects where the ball will cross targetPlane. It fails (zero result, false) without two
    /// samples, when the ball is not on the normal side of the plane, or when either sampled ray
    /// does not reach the plane ahead.
    /// </summary>
    public bool GetPredictedWorldTarget(Plane targetPlane, out Vector3 predictedTarget)
    {
        // sample ray 1
        if (!predictionRecord.hasSample0 || !predictionRecord.hasSample1)
        {
            predictedTarget = Vector3.zero;
            return false;
        }

        // cast ray 1
        float dist = targetPlane.GetDistanceToPoint(predictionRecord.ballPos1);
        if (dist <= 0f)
        {
            predictedTarget = Vector3.zero;
            return false;
        }

        Ray ray1 = new Ray(predictionRecord.ballPos1, predictionRecord.ballVel1);
        float rayT1;
        // The return value is ignored. Unity sets a non-positive distance for parallel rays or
        // rays pointing away from the plane, which the rayT1 > 0 test rejects.
        targetPlane.Raycast(ray1, out rayT1);
        if (rayT1 > 0f)
        {
            // sample ray 0
            Ray ray0 = new Ray(predictionRecord.ballPos0, predictionRecord.ballVel0);
            Vector3 hitPos1 = ray1.GetPoint(rayT1);
            float rayT0;
            targetPlane.Raycast(ray0, out rayT0);
            if (rayT0 > 0f)
            {
                Vector3 hitPos0 = ray0.GetPoint(rayT0);
                Vector3 ballMov = predictionRecord.ballPos1 - predictionRecord.ballPos0;
                // ceilingT is how far the ball moved toward the plane between the two samples, so
                // frac = dist / ceilingT estimates how many such steps remain. Example: 6 units
                // left at 2 per step gives frac 3.
                float ceilingT = -Vector3.Dot(ballMov, targetPlane.normal);
                if (ceilingT > 0f)
                {
                    CGDebug.Assert(dist >= 0f);
                    float frac = dist / ceilingT;
                    float extendRatio = 0.35f;
                    // The horizontal drift between the two straight-line hit points is extended by
                    // frac steps, scaled by 0.35. Only x and z are taken from it.
                    Vector3 prediction = hitPos1 + (hitPos1 - hitPos0) * frac * extendRatio;
                    predictedTarget.x = prediction.x;
                    predictedTarget.z = prediction.z;

                    float verticalLenVel = -Vector3.Dot(predictionRecord.ballVel1, targetPlane.normal);
                    CGDebug.Assert(verticalLenVel > 0f);
                    // t is the time to reach the plane at the current approach speed, and the
                    // height drops by the free-fall amount g·t²/2 during it. Example: dist 10 and
                    // approach speed 20 give t = 0.5; with g = -9.81 the drop is about -1.23.
                    float t = dist / verticalLenVel;
                    float yDiff = Physics.gravity.y * t * t * 0.5f;
                    predictedTarget.y = hitPos1.y + yDiff;
                    return true;
                }
            }
        }
        predictedTarget = Vector3.zero;
        return false;
    }

    void HandleOnCurlDataUpdated(CurlData curlData)
    {
        ApplyCurlForce(curlData);
    }


    public void Initialize(Rigidbody ball, Transform playerTransform, Vector3 ballKickPos, bool ballInAir, bool autoKick, Vector3 goalBottomCenterPosition, MeshRenderer ballMesh)
    {
        playerPos = playerTransform.position;
        playerForward = playerTransform.forward;
        this.ballInAir = ballInAir;
        this.autoKick = autoKick;

        // The collision handler is rebound only for a first initialization or a new ball. The -=
        // before += keeps a single subscription.
        if (!initialized || this.ball != ball)
        {
            this.ball = ball;
            ballCA = ball.GetComponent<CollisionAnnouncer>();
            ballCA.OnCollision -= HandleBallBounce;
            ballCA.OnCollision += HandleBallBounce;
            mBallMesh = ballMesh.transform;
        }
        stopNewKicks = false;
        initialized = true;
        flickInterpreter.Initialize(playerForward, ballKickPos, ballInAir, goalBottomCenterPosition);
    }

    public void SetInitalizedState( bool init )
    {
        initialized = init;
    }

    public void StopNewFlicks()
    {
        stopNewKicks = true;
    }

    public void ResumeNewFlicks()
    {
        stopNewKicks = false;
    }

    void HandleBallBounce(Collision col, GameObject thisGO)
    {
        // Contacts within ballDistanceBounceThreshold of the player position are ignored, so only
        // a contact away from the kick spot counts. Only the first counting contact raises
        // OnBallBounce, until the flag is cleared.
        if (!bounced && Vector3.Distance(ball.position, playerPos) > ballDistanceBounceThreshold)
        {
            bounced = true;
            if (OnBallBounce != null)
                OnBallBounce();
        }
    }

    /// <summary>
    /// Unsubscribes from the ball, so the next Initialize rebinds it because initialized is false.
    /// A repeated call returns early.
    /// </summary>
    public void Deinitialize()
    {
        if (!initialized)
            return;
        initialized = false;
        kickData.isValid = false;
        mKickImpulseWasUpdated = false;
        ballCA.OnCollision -= HandleBallBounce;
        flickInterpreter.Deinitialize();
    }

    void HandleInterpreterOnFlickStart()
    {
        if (!initialized)
            return;
        // A new flick clears all per-kick state, including the prediction samples.
        bounced = false;
        kicked = false;
        kickElapsedTime = 0;
        currentCurlForce = Vector3.zero;
        predictionRecord.Clear();
        if (OnFlickStart != null)
            OnFlickStart();
    }

    public void UpdateKickImpulse(Vector3 impulse)
    {
        mKickImpulseWasUpdated = true;
        kickImpulse = impulse;
    }

    public void ApplyKickImpact()
    {
        if (!initialized)
            return;
        bounced = false;
        // The ball is made dynamic and given kickImpulse as its velocity directly, rather than
        // through AddForce.
        ball.isKinematic = false;
        ResetKickElapsedTime();
        if (!mKickImpulseWasUpdated)
        {
            // When no impulse was supplied, AimControlManager is asked to produce one for the kick
            // target before the velocity is set.
            TalmeVia.GamePlay.AimControlSystem.AimControlManager.UpdateKickImpulseWrtAccuracyForTarget(kickData.worldTarget);
        }
        ball.velocity = kickImpulse;
        kicked = true;
        //internal power-up
        if (PowerupManager.PowerupIsActive(PowerupType.MultiBall))
        {
            var powerup = (MultiBall)PowerupManager.FindFirstPowerupOfType<MultiBall>();
            powerup.ApplyKick(kickImpulse);
        }
        else if(PowerupManager.PowerupIsActive(PowerupType.MultiBallCurveCone))
        {
            var powerup = (MultiBallCurveCone)PowerupManager.FindFirstPowerupOfType<MultiBallCurveCone>();
            powerup.ApplyKick(kickImpulse);
        }
        // Takes the first prediction sample at launch, so one more sample from FixedUpdate makes a
        // prediction possible.
        UpdatePredictionRecord();
        if (OnKickImpactApplied != null)
            OnKickImpactApplied(kickImpulse);
    }

    /// <summary>
    /// Returns a launch velocity that carries the ball from its position (or the player's, without
    /// a ball) to the target in timeToTarget seconds. The velocity is offset/t - g·t/2, so the
    /// gravity term cancels on arrival.
    /// </summary>
    private Vector3 GetKickImpulse()
    {
        Vector3 impulseDir = kickData.worldTarget - ((ball == null) ? playerPos : ball.position);
        Vector2 impulseDirFlat = new Vector2(impulseDir.x, impulseDir.z);
        float distToTarget = impulseDirFlat.magnitude;
        // This equals sqrt(2 · 2.3 / g). With g = 9.81 it is about 0.685 s.
        float timeToTarget = 1.4142f * Mathf.Sqrt(2.3f) / Mathf.Sqrt(-Physics.gravity.y);
        float distForClamping;
        float minDist = ballInAir ? minNormalHeaderDistance : minNormalKickDistance;
        float maxDist = ballInAir ? maxNormalHeaderDistance : maxNormalKickDistance;
        if (distToTarget < minDist)
        {
            // Short kicks get proportionally less time. Example: 10 units with minDist 20 halves
            // the time to about 0.342 s.
            timeToTarget *= distToTarget / minDist;
        }

        Vector3 impulseDirClamped;
        if (distToTarget > maxDist)
        {
            // Targets beyond maxDist are pulled in horizontally to maxDist, but the height
            // difference is kept.
            Vector2 impulseDirFlatClamped = impulseDirFlat.normalized * maxDist;
            impulseDirClamped = new Vector3(impulseDirFlatClamped.x, impulseDir.y, impulseDirFlatClamped.y);
            distForClamping = maxDist;
        }
        else
        {
            impulseDirClamped = (Vector3)impulseDir;
            distForClamping = distToTarget;
        }
        if (ballInAir)
        {
            if (distForClamping > minDist)
            {
                // Headers beyond minDist get proportionally more time. Example: 25 units with
                // minDist 15 gives about 0.685 · 25 / 15 ≈ 1.14 s.
                timeToTarget *= distForClamping / minDist;
            }
        }
        float speed = distForClamping / timeToTarget;
        float impulseDirClampedMagni = impulseDirClamped.magnitude;
        // Scaling the normalized direction by speed · |offset| / distForClamping gives offset /
        // timeToTarget. Example: a flat 30-unit ground kick gives about 43.8 horizontally, and the
        // next line adds about 3.36 upward.
        Vector3 kickImpulse = impulseDirClamped.normalized * (speed * impulseDirClampedMagni / distForClamping);
        kickImpulse -= Physics.gravity * timeToTarget * 0.5f;

        return kickImpulse;
    }


    void FixedUpdate()
    {
        // Curl acts only while a kick is in flight and stops for good at the first counted bounce.
        if (!initialized || bounced || !kicked)
            return;
        Vector3 forward = Vector3.Cross(kickImpulse, Vector3.up).normalized;
        Vector3 up = Vector3.up; // this should always be simplified into local Y
        Vector2 curlForceComponents = currentCurlForce;
        // Each curl component is clamped in magnitude to its maximum and then given its original
        // sign back.
        curlForceComponents.x = Mathf.Min(Mathf.Abs(currentCurlForce.x), curlMaxForceX);
        curlForceComponents.y = Mathf.Min(Mathf.Abs(currentCurlForce.y), curlMaxForceY);
        Vector2 currentCurlSigns = new Vector2(Mathf.Sign(currentCurlForce.x), Mathf.Sign(currentCurlForce.y));
        curlForceComponents.x *= currentCurlSigns.x;
        curlForceComponents.y *= currentCurlSigns.y;

        kickElapsedTime += Time.fixedDeltaTime;
        // Mathf.Lerp clamps its fraction to 0 to 1, so the factor falls linearly from
        // curlRampDownDuration to 0 over the first second after the kick. Example: 0.5 s in, with
        // the default of 2, the factor is 1.
        float f = Mathf.Lerp( curlRampDownDuration, 0f, kickElapsedTime );
        curlForceComponents *= f;
        
        Vector3 curlForce = up * curlForceComponents.x;

        // Crossing a vertical vector with the velocity gives an acceleration that is horizontal
        // and perpendicular to the ball's travel. The x curl component therefore bends the path
        // sideways.
        Vector3 deltaImpulse = Vector3.Cross(curlForce, ball.velocity);

        if (!ball.isKinematic)
        {
            //internal power-up
            if (PowerupManager.PowerupIsActive(PowerupType.MultiBall))
            {
                var powerup = (MultiBall)PowerupManager.FindFirstPowerupOfType<MultiBall>();
                powerup.ApplyCurl(deltaImpulse * Time.fixedDeltaTime);
            }
            if (PowerupManager.PowerupIsActive(PowerupType.MultiBallCurveCone))
            {
                var powerup = (MultiBallCurveCone)PowerupManager.FindFirstPowerupOfType<MultiBallCurveCone>();
                powerup.ApplyCurl(deltaImpulse * Time.fixedDeltaTime);
            }
            // Multi-ball powerups receive the same per-step change so that their extra balls curve
            // alike.
            ball.velocity += deltaImpulse * Time.fixedDeltaTime;
        }
        UpdatePredictionRecord();
        // The visible mesh spins about the curl axis at a rate that grows with ball speed and curl
        // strength.
        mBallMesh.Rotate(curlForce.normalized, ball.velocity.magnitude * Time.fixedDeltaTime * displayBallSpinScale * curlForce.magnitude, Space.World);
    }

    /// <summary>
    /// Shifts the newer sample into the older slot and records a new one. A zero velocity
    /// invalidates the newer sample, and on the next call the older one as well.
    /// </summary>
    void UpdatePredictionRecord()
    {
        if (predictionRecord.hasSample1)
        {
            predictionRecord.ballPos0 = predictionRecord.ballPos1;
            predictionRecord.ballVel0 = predictionRecord.ballVel1;
            predictionRecord.hasSample0 = true;
        }
        else
            predictionRecord.hasSample0 = false;

        if (ball.velocity != Vector3.zero)
        {
            predictionRecord.ballPos1 = ball.transform.position;
            predictionRecord.ballVel1 = ball.velocity;
            predictionRecord.hasSample1 = true;
        }
        else
            predictionRecord.hasSample1 = false;
    }

    void ApplyCurlForce(CurlData cd)
    {
        if (!initialized)
            return;
        currentCurlForce = cd.curlForce;
    }

    #region Accessors


    public KickData TheKickData { get { return kickData; } }
    public FlickInterpreter TheFlickInterpreter { get { return flickInterpreter; } }
    #endregion


    public void Reset()
    {
        bounced = false;
        kicked = false;
        mKickImpulseWasUpdated = false;
    }

    /// <summary>
    /// Sorts a heading into one of eight directions, or four when upDownLeftRightOnly is true,
    /// using a 0.25 threshold on the normalized axes. A horizontal component past the threshold
    /// decides first. Example: (1,1) normalized is (0.707,0.707), which gives UpRight, or Right in
    /// four-way mode. A zero vector gives None.
    /// </summary>
    public NaturalDirection GetNaturalDirection(Vector2 heading, bool upDownLeftRightOnly = false)
    {
        Vector2 normedHeading = heading.normalized;

        NaturalDirection returnDir = NaturalDirection.None;
        const float minSwipe = .25f;

        if (normedHeading.x > minSwipe)
        {
            returnDir = NaturalDirection.Right;

            if (!upDownLeftRightOnly)
            {
                if (normedHeading.y > minSwipe)
                {
                    returnDir = NaturalDirection.UpRight;
                }
                else if (normedHeading.y < -minSwipe)
                {
                    returnDir = NaturalDirection.DownRight;
                }
            }

        }
        else if (normedHeading.x < -minSwipe)
        {
            returnDir = NaturalDirection.Left;
            if (!upDownLeftRightOnly)
            {
                if (normedHeading.y > minSwipe)
                {
                    returnDir = NaturalDirection.UpLeft;
                }
                else if (normedHeading.y < -minSwipe)
                {
                    returnDir = NaturalDirection.DownLeft;
                }
            }
        }
        else if (normedHeading.y > minSwipe)
        {
            returnDir = NaturalDirection.Up;
        }
        else if (normedHeading.y < -minSwipe)
        {
            returnDir = NaturalDirection.Down;
        }

        return returnDir;
    }
    public void ResetKickElapsedTime()
    {
        kickElapsedTime = 0.0f;
    }
}

/*
 * Orbits the camera around a pivot point while the player aims, swinging it sideways after the
 * predicted aim point and turning its yaw to face that point. StartRotation and StopRotation
 * enable and disable the component. Aim events, subscribed in Start, pick a new target when the
 * predicted point moves far enough along x. LateUpdate then steps the orbit each frame until the
 * camera lines up with the target within tolerance, or until a step would be faster than the last.
 */
using TalmeVia.GamePlay.AimControlSystem;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class FieldCameraLookRotation : MonoBehaviour
{
    [Tooltip("Minimum distance aim should be moved to start look rotation!")]
    [SerializeField]
    private float mMinDistanceToLook = 0.3f;

    [SerializeField]
    private float mRotateAroundSpeed = 0.5f;

    [SerializeField]
    private float mAlignmentDistanceError = 0.1f;

    [SerializeField]
    private float mInitialLookAtCoverDuration = 0.3f;

    [SerializeField]
    private float mLookAtRampSpeed = 0.7f;

    private Vector3 mRotateAroundPoint;
    private Vector3 mAimedPoint;
    private Vector3 mPointOfAlignment;
    private Vector3 mAimToCameraDelta;
    private float mCurrentDirection;
    private float mInitialLookAtElapsedDuration;
    private Quaternion mInitialRotation;
    /// <summary>
    /// Speed of the previous orbit step. Null means no step has run since the target changed, so
    /// the next step is always allowed.
    /// </summary>
    private float? mCurrentSpeed;

    private bool pRotateAround
    {
        get;
        set;
    }

    public void StartRotation(Vector3 rotateAroundPoint)
    {
        mRotateAroundPoint = rotateAroundPoint;
        mInitialLookAtElapsedDuration = 0.0f;
        mInitialRotation = transform.rotation;
        // Zeroed, so the next aim update compares against x = 0.
        mAimedPoint = Vector3.zero;
        enabled = true;
    }

    public void StopRotation()
    {
        // Disabling stops LateUpdate, but aim events still arrive and can set pRotateAround again.
        pRotateAround = false;
        enabled = false;
    }

    void Start()
    {
        AimControlManager.OnAimControlUpdate += OnAimUpdate;
        AimControlManager.OnBallAimDone += OnAimingDone;
    }

    void LateUpdate()
    {
        if (pRotateAround)
        {
            RotateAround();
        }
    }

    void OnAimUpdate(Vector3 aim, Vector3 predictedPoint)
    {
        // Only sideways (x) movement counts: a change of at least mMinDistanceToLook retargets,
        // and smaller jitter is ignored.
        float pointDelta = predictedPoint.x - mAimedPoint.x;

        if (Mathf.Abs(pointDelta) >= mMinDistanceToLook)
        {
            mCurrentDirection = Mathf.Sign(pointDelta);
            mAimedPoint = predictedPoint;
            mInitialLookAtElapsedDuration = 0.0f;
            mCurrentSpeed = 0.0f;
            mCurrentSpeed = null;
            // The yaw blend restarts from the current facing.
            mInitialRotation = transform.rotation;
            StartRotateAround();
        }
    }

    void StartRotateAround()
    {
        if (!pRotateAround)
        {
            pRotateAround = true;
        }
    }

    void StopRotateAround()
    {
        if (pRotateAround)
        {
            pRotateAround = false;
        }
    }

    void OnAimingDone()
    {
    }

    void RotateAround()
    {
        // Alignment vector: points from the aimed point toward the pivot, scaled to the camera's
        // distance from the aimed point.
        mPointOfAlignment = (mRotateAroundPoint - mAimedPoint).normalized *
            Mathf.Sqrt((mAimedPoint - transform.position).sqrMagnitude);

        mAimToCameraDelta = mAimedPoint - transform.position;

        // The x error between that vector and the aim-to-camera delta; at or below
        // mAlignmentDistanceError the orbit ends.
        float pointDistanceError = Mathf.Abs(mPointOfAlignment.x + mAimToCameraDelta.x);

        if (pointDistanceError <= mAlignmentDistanceError)
        {
            StopRotateAround();
            return;
        }

        // Speed is proportional to the error, so the orbit slows as the camera lines up. A step
        // that would be faster than the previous one stops the orbit instead.
        float rotationSpeed = mRotateAroundSpeed * pointDistanceError;

        if (!mCurrentSpeed.HasValue || rotationSpeed <= mCurrentSpeed)
        {
            Vector3 eulerAngle = transform.eulerAngles;

            mCurrentSpeed = rotationSpeed;
            // Orbits about world up through the pivot, in the direction the aim point moved.
            transform.RotateAround(mRotateAroundPoint, Vector3.up, mCurrentDirection * rotationSpeed * Time.deltaTime);

            // With ramp speed 0.7 and cover 0.3, the blend factor reaches 1 after about 0.43
            // seconds. LerpUnclamped lets the last step go slightly past 1.
            if (mInitialLookAtElapsedDuration < mInitialLookAtCoverDuration)
            {
                mInitialLookAtElapsedDuration += mLookAtRampSpeed * Time.deltaTime;
            }

            // Only the yaw is blended in; the pitch and roll read before the orbit step are kept.
            eulerAngle.y = Quaternion.LerpUnclamped(
                mInitialRotation,
                Quaternion.LookRotation(mAimedPoint - transform.position),
                mInitialLookAtElapsedDuration / mInitialLookAtCoverDuration).eulerAngles.y;

            transform.eulerAngles = eulerAngle;
        }
        else
        {
            StopRotateAround();
        }
    }
}

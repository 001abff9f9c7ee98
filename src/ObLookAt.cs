using UnityEngine;

/// <summary>
/// Turns the object to face a target (a transform, a point, or an object found by name), turned
/// further by _OffsetAngle; with _LockXY it only turns about the vertical axis.
/// </summary>
public class ObLookAt : MonoBehaviour
{
    public Vector3 _OffsetAngle = Vector3.zero;
    public bool _LockXY;
    /// <summary>
    /// Name of the object to face, found when looking begins if no target is set.
    /// </summary>
    public string _LookAtGameObjectName = string.Empty;

    private Transform mTarget;
    private Vector3 mTargetPoint;
    private bool mHasPoint;
    private bool mLooking;

    public bool pIsLooking
    {
        get { return mLooking; }
    }

    public void SetTarget(Transform inTarget)
    {
        mTarget = inTarget;
        mHasPoint = false;
    }

    public void SetTarget(Vector3 inPoint)
    {
        mTarget = null;
        mTargetPoint = inPoint;
        mHasPoint = true;
    }

    public void BeginLookAt()
    {
        if (mTarget == null && !mHasPoint && !string.IsNullOrEmpty(_LookAtGameObjectName))
        {
            GameObject found = GameObject.Find(_LookAtGameObjectName);
            if (found != null)
                mTarget = found.transform;
        }
        mLooking = true;
        LookAt();
    }

    public void DeInit()
    {
        mLooking = false;
        mTarget = null;
        mHasPoint = false;
    }

    void LateUpdate()
    {
        if (mLooking)
            LookAt();
    }

    void LookAt()
    {
        Vector3 point;
        if (mTarget != null)
            point = mTarget.position;
        else if (mHasPoint)
            point = mTargetPoint;
        else
            return;

        Vector3 direction = point - transform.position;
        if (_LockXY)
            direction.y = 0f;
        if (direction.sqrMagnitude < 1e-8f)
            return;

        transform.rotation = Quaternion.LookRotation(direction, Vector3.up) * Quaternion.Euler(_OffsetAngle);
    }
}

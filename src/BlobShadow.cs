using UnityEngine;

/// <summary>
/// A round shadow under a moving object (the ball, a large object): it follows the target over
/// the ground at a fixed height, the target's starting height or the height given.
/// </summary>
public class BlobShadow : MonoBehaviour
{
    public float _HeightAboveGround = 0.01f;

    private Transform mTarget;
    private float mGroundHeight;

    public Transform pTarget
    {
        get { return mTarget; }
    }

    /// <summary>
    /// Sizes the shadow and sets it under inTarget; the ground is at the target's present height
    /// when inUseInitialPosition, otherwise at inManualGroundHeight.
    /// </summary>
    public void Initialize(Vector3 inSize, Transform inTarget, bool inUseInitialPosition, float inManualGroundHeight)
    {
        transform.localScale = inSize;
        mTarget = inTarget;
        mGroundHeight = inUseInitialPosition && inTarget != null ? inTarget.position.y : inManualGroundHeight;
        Follow();
    }

    void LateUpdate()
    {
        Follow();
    }

    void Follow()
    {
        if (mTarget == null)
            return;

        Vector3 position = mTarget.position;
        transform.position = new Vector3(position.x, mGroundHeight + _HeightAboveGround, position.z);
    }
}

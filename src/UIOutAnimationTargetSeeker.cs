using UnityEngine;

/// <summary>
/// This descibes how the component should behoave during the OUT animation. Basically you can define here a target and when the out animation is played
///  the component will drag the banner to the target in a smooth way. The duration determines the speed of the anomation. The slower you want the animation
/// the higher the duration should be.
/// </summary>
public class UIOutAnimationTargetSeeker : MonoBehaviour
{
    [SerializeField] 
    private Transform mTarget;
    [SerializeField] private float mDuration;
    [SerializeField]
    private Vector3 mStartPosition = Vector3.zero;
    private float mElapsedTime;


    private Transform parent;

    void Awake()
    {
        parent = transform.parent;
    }

    void OnEnable()
    {
        mElapsedTime = 0;
        ResetPosition();
    }

    void OnDisable()
    {
        ResetPosition();
    }

    void LateUpdate()
    {
        // A missing target or a duration of zero or less turns the seek off, which also avoids
        // dividing by zero.
        if (mTarget && mDuration > 0)
        {
            Vector3 position=Vector3.zero;
            if (parent != null)
            {
                // With a parent, the target is taken in parent space and the parent stays at the
                // start position, so the object moves from the parent's origin toward the target.
                // For example, halfway through the duration it sits halfway there.
                position = Vector3.Lerp(Vector3.zero,
                            parent.InverseTransformPoint(mTarget.position),
                            mElapsedTime / mDuration);
            }
            else
            {
                position = Vector3.Lerp(Vector3.zero,
                           transform.InverseTransformPoint(mTarget.position),
                           mElapsedTime / mDuration);
            }
            // Once the object is within 0.01 of the step position and the duration is over, the
            // component turns itself off.
            if (!transform.localPosition.AlmostEquals(position, 0.01f))
            {
                transform.localPosition =position;

            }
            else if (mElapsedTime > mDuration)
            {
                this.enabled = false;
            }

            mElapsedTime += Time.deltaTime;
        }
    }

    /// <summary>
    /// This runs on enable and on disable, so every playback starts from the same start position.
    /// </summary>
    private void ResetPosition()
    {
        if (parent)
        {
            parent.localPosition = mStartPosition;
            transform.localPosition = Vector3.zero;
        }
        else
        {
            transform.localPosition = mStartPosition;
        }
    }
}

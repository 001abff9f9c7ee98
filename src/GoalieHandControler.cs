using UnityEngine;

/// <summary>
/// The Animator is fetched in Start and drives all the IK here. IK callbacks also need the IK pass
/// enabled on the animator layer.
/// </summary>
[RequireComponent (typeof (Animator))]
public class GoalieHandControler : MonoBehaviour {
	protected Animator animator;
	public bool blocking = false;
    public bool weightCorrection = true;
	public Hand dominateHand;
	public Transform ball;
	public float reachDistance = 1f;
	/// <summary>
	/// This value is not read in the code shown here.
	/// </summary>
	public float nonDominateWeekness = 0.25f;
    public float handFollowSpeed = 40f;
	public float ikWeight = 0.3f;

	public AnimationCurve weightCurve;

	private float _oldLeftWeight = 0f;
	private float _oldRightWeight = 0f;

	/// <summary>
	/// We had to "follow" the ball instead of using the direct value because
	/// we look at the ball and our spine is affected after our hands are set,
	/// causing arms to drift from the ball.
	/// </summary>
	Vector3 _ballLocation;

	void Start ()
    {
		animator = GetComponent<Animator>();		
	}

	void OnAnimatorIK (int layerIndex)
    {
        // only set new ik if the Animator component is available and the anim controller is set to IK enabled
        if (animator &&  ball != null)
        {
            animator.SetLookAtWeight (1f);
            animator.SetLookAtPosition (ball.position); // should always be looking towards the ball
            float leftBlend = 1f, rightBlend = 1f; // these represent how blended the left and right hands should be.  Most of the time want fully from the pose anim 
            if (blocking)
            { // if the goalie is blocking, then we blend the hands with ik (used to deflect the ball in a certain direction)
                // The weight eases toward ikWeight each frame. With handFollowSpeed 40 at 60 fps,
                // the factor is about 0.67, so it settles within a few frames.
                leftBlend = Mathf.Lerp(_oldLeftWeight, ikWeight, Time.deltaTime * handFollowSpeed);
                rightBlend = Mathf.Lerp(_oldRightWeight, ikWeight, Time.deltaTime * handFollowSpeed);
                // set our new weights BEFORE we change the target of the blend (blending needs the OLD target to blend with the target towards)
                animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, leftBlend);
                animator.SetIKPositionWeight(AvatarIKGoal.RightHand, rightBlend);
                // Smaller z means the ball is still in front of the keeper, which assumes the
                // keeper faces negative z.
                if (ball.position.z < transform.position.z)
                {
                    // Until the first block, _ballLocation stays at its default of zero, but the
                    // hand weights are zero then as well.
                    _ballLocation = ball.position; // only follow the ball if it is actually in front of the netminder (this prevents them knocking away balls that fly past that they shouldn't have hit)
                }
                else
                {
                    // Blocking stays off until something outside this class sets it again.
                    blocking = false; // turn off blocking...the ball is past the netminder
                }
            }
            else
            {
                // Out of a block, the hands ease back to the pose animation instead of snapping to
                // it.
                leftBlend = Mathf.Lerp(_oldLeftWeight, 0f, Time.deltaTime * handFollowSpeed);
                rightBlend = Mathf.Lerp(_oldRightWeight, 0f, Time.deltaTime * handFollowSpeed);
                animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, leftBlend);
                animator.SetIKPositionWeight(AvatarIKGoal.RightHand, rightBlend);
            }

            _oldLeftWeight = leftBlend;
            _oldRightWeight = rightBlend;

            // lastly, set all the set blend weights with the appropriate positions
            animator.SetIKPosition(AvatarIKGoal.LeftHand, _ballLocation);
            animator.SetIKPosition(AvatarIKGoal.RightHand, _ballLocation);
        }
	}
}

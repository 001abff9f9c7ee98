/*
 * Runs a multiball powerup that fires two extra balls alongside the kicked ball. Initialize caches
 * the extra balls' rigidbodies, shrinks them and hooks collision and trigger events on them and on
 * the main ball. Until the kick, Update pins each extra ball to its target transform. HandleOnKick
 * moves both to the main ball and restores their size, and ApplyKick then sends them out on either
 * side of the kick direction. ApplyCurl keeps steering only the balls in mCurlTrack, and a
 * collision takes a ball out of it. Cleanup unhooks the events and destroys the balls and this
 * object after delays.
 */
using UnityEngine;
using UnityEngine.Assertions;

using TalmeVia.GamePlay.AimControlSystem;
using SelneRa;

public class MultiBall : PowerupEffect
{
	public float spreadRate;

	public Transform ballATarget;

	public Transform ballBTarget;

	public CollisionAnnouncer extraBallA;

	public CollisionAnnouncer extraBallB;
	public LayerMask ballCastMask;
	public SmoothSpin spinner;

	/// <summary>
	/// Both extra balls use this uniform scale until the kick; HandleOnKick then sets both to
	/// initScale, which is read from extra ball A alone.
	/// </summary>
	public float preKickExtraBallScale = 0.35f;
	private Rigidbody ballRigidbodyA;
	private Rigidbody ballRigidbodyB;

	private CollisionAnnouncer ballCollisionAnnouncer;
	private Vector3 initScale;
	// The extra balls still curled; one that has hit something leaves the track.
	private BallTrack mCurlTrack = BallTrack.Both;


	public override void Initialize(Transform ball, Transform foot, Vector3 goalPoint)
	{
		base.Initialize(ball, foot, goalPoint);

		if (extraBallA != null && extraBallA.rigidbody != null)
		{
			ballRigidbodyA = extraBallA.rigidbody;
		}

		if (extraBallB != null && extraBallB.rigidbody != null)
		{
			ballRigidbodyB = extraBallB.rigidbody;
		}

		if (ballTarget.GetComponent<CollisionAnnouncer>() != null)
		{
			ballCollisionAnnouncer = ballTarget.GetComponent<CollisionAnnouncer>();
		}

		// Both extra balls take the player's current ball texture, so they look like copies of the
		// kicked ball.
		Material myMaterial = extraBallA.GetComponent<MeshRenderer>().materials[0];
		Material current = extraBallB.GetComponent<MeshRenderer>().materials[0];

		//Apply the same material
		if (myMaterial != null && current != null)
		{
			current.mainTexture = myMaterial.mainTexture = PowerupManager.Instance._MatchLogic.scenarioLogic.player._BallRenderer.materials[0].mainTexture;
		}

		if (ContentLoader.Instance != null)
		{
			// The extra balls stop being children of this object and sit under the shared content
			// parent.
			ballRigidbodyA.transform.parent = ContentLoader.Instance.contentParent;
			ballRigidbodyB.transform.parent = ContentLoader.Instance.contentParent;
		}
		
		if (extraBallA != null)
		{
			// Captured before the shrink below, so HandleOnKick can put back the prefab's real
			// size.
			initScale = extraBallA.transform.localScale;
			extraBallA.transform.localScale = new Vector3(preKickExtraBallScale, preKickExtraBallScale, preKickExtraBallScale);
			extraBallA.OnCollision += HandleBallOnCollision;
			extraBallA.OnTrigger += HandleBallOnTrigger;
		}

		if (extraBallB != null)
		{
			extraBallB.transform.localScale = new Vector3(preKickExtraBallScale, preKickExtraBallScale, preKickExtraBallScale);
			extraBallB.OnCollision += HandleBallOnCollision;
			extraBallB.OnTrigger += HandleBallOnTrigger;
		}

		// The main ball's events also reach HandleCollision, but its rigidbody matches neither
		// extra ball, so mCurlTrack is left unchanged.
		if (ballCollisionAnnouncer != null)
		{
			ballCollisionAnnouncer.OnCollision += HandleBallOnCollision;
			ballCollisionAnnouncer.OnTrigger += HandleBallOnTrigger;
		}

		if (powerupAudio != null)
		{
			powerupAudio.AddPower("Multiball");
		}
	}

	private void HandleBallOnTrigger(Collider other, Collider ballCollider)
	{
		// Triggers count only when the other collider is on the "Defender" layer, while any
		// physical collision counts.
		if (LayerMask.LayerToName(other.gameObject.layer) == "Defender")
		{
			if (ballCollider != null && ballCollider.GetComponent<Rigidbody>() != null)
			{
				HandleCollision(ballCollider.GetComponent<Rigidbody>());
			}
		}
	}

	private void HandleBallOnCollision(Collision collision, GameObject ballGO)
	{
		if (ballGO != null)
		{
			HandleCollision(ballGO.GetComponent<Rigidbody>());
		}
	}

	public void ApplyKick(Vector3 velocity)
	{
		// Each extra ball keeps the kick speed but is turned 10 degrees either way about world up.
		// For a velocity of (0, 0, 20), ball A gets about (3.47, 0, 19.70) and ball B gets about
		// (-3.47, 0, 19.70).
		float varyAngle = 10f;
		float mag = velocity.magnitude;
		Vector3 dir = velocity.normalized;
		GameObject tempContainer = new GameObject();
		Transform temp = tempContainer.transform;

		temp.forward = dir;
		temp.RotateAround(temp.position, Vector3.up, varyAngle);
		Vector3 ballADir = temp.forward;

		// Turning by -20 from A's heading lands B at -10 degrees from the kick direction.
		temp.RotateAround(temp.position, Vector3.up, varyAngle * -2f);
		Vector3 ballBDir = temp.forward;

		if (ballRigidbodyA != null)
		{
			ballRigidbodyA.isKinematic = false;
			ballRigidbodyA.velocity = ballADir * mag;
		}
		if (ballRigidbodyB != null)
		{
			ballRigidbodyB.isKinematic = false;
			ballRigidbodyB.velocity = ballBDir * mag;
		}

		Destroy(tempContainer);
	}

	public void ApplyCurl(Vector3 vel)
	{
		// A ball takes the curl only while it is still in mCurlTrack, so a ball that has hit
		// something flies straight on.
		if (ballRigidbodyA != null && (mCurlTrack == BallTrack.A || mCurlTrack == BallTrack.Both))
		{
			ballRigidbodyA.velocity += vel;
		}
		if (ballRigidbodyB!= null && (mCurlTrack == BallTrack.B || mCurlTrack == BallTrack.Both))
		{
			ballRigidbodyB.velocity += vel;
		}
	}

	/// <summary>
	/// An extra ball that hits a defender or a collider is no longer curled.
	/// </summary>
	private void HandleCollision(Rigidbody ball)
	{
		// Each extra ball can only drop out of the track. From Both, a hit on A leaves B, and a
		// later hit on B leaves None; a repeat hit on a ball already out gives None.
		if (ball == ballRigidbodyA)
		{
			mCurlTrack = (mCurlTrack == BallTrack.Both || mCurlTrack == BallTrack.B) ? BallTrack.B : BallTrack.None;
		}
		else if (ball == ballRigidbodyB)
		{
			mCurlTrack = (mCurlTrack == BallTrack.Both || mCurlTrack == BallTrack.A) ? BallTrack.A : BallTrack.None;
		}
	}

	protected override void Update()
	{
		base.Update();
		// Before the kick the extra balls follow their targets each frame by moving their
		// rigidbody positions.
		if (!kicked)
		{
			// We're not kicked yet, we need to be synched with the target
			if (ballRigidbodyA != null && ballATarget != null)
			{
				ballRigidbodyA.position = ballATarget.position;
			}
			if (ballRigidbodyB != null && ballBTarget != null)
			{
				ballRigidbodyB.position = ballBTarget.position;
			}
		}
	}

	public override void HandleOnKick()
	{
		base.HandleOnKick();

		if (spinner != null)
		{
			spinner.Stop();
		}

		// At the kick both extra balls start from the main ball's position, and ApplyKick then
		// gives them their velocities.
		if (ballRigidbodyA != null && ballRigidbody != null)
		{
			ballRigidbodyA.position = ballRigidbody.position;
		}

		if (ballRigidbodyB != null && ballRigidbody != null)
		{
			ballRigidbodyB.position = ballRigidbody.position;
		}

		if (extraBallA != null)
		{
			extraBallA.transform.localScale = initScale;
		}

		if (extraBallB != null)
		{
			extraBallB.transform.localScale = initScale;
		}
	}

	public override void HandleEndScenario()
	{
		if (!initialized)
			return;

		// Detached so that destroying this object after selfDestroyDelay doesn't take the effect
		// down with it before its own vfx delay.
		vfxObject.transform.parent = null;
		initialized = false;
		Cleanup(vfxDestroyDelay, selfDestroyDelay);
	}

	public override void Cleanup(float vfx, float self)
	{
		// Repeated calls return here, so the listeners are removed and the destroys are scheduled
		// only once.
		if (flaggedForCleanup)
			return;
		flaggedForCleanup = true;
		RemoveListeners();

		if (vfxObject != null)
		{
			Destroy(vfxObject, vfx);
		}

		if (ballRigidbodyA != null)
		{
			// The extra balls are destroyed on the vfx delay, not the self delay.
			Destroy(ballRigidbodyA.gameObject, vfx);
		}

		if (ballRigidbodyB != null)
		{
			Destroy(ballRigidbodyB.gameObject, vfx);
		}

		Destroy(gameObject, self);
	}

	protected override void RemoveListeners()
	{
		base.RemoveListeners();
		if (extraBallA != null)
		{
			extraBallA.OnCollision -= HandleBallOnCollision;
			extraBallA.OnTrigger -= HandleBallOnTrigger;
		}

		if (extraBallB != null)
		{
			extraBallB.OnCollision -= HandleBallOnCollision;
			extraBallB.OnTrigger -= HandleBallOnTrigger;
		}

		if (ballCollisionAnnouncer != null)
		{
			ballCollisionAnnouncer.OnCollision -= HandleBallOnCollision;
			ballCollisionAnnouncer.OnTrigger -= HandleBallOnTrigger;
		}
	}

	protected enum BallTrack
	{
		A = 0,
		B = 1,
		Both = 2,
		None = 3,
	}

}

/*
 * Drives a teammate model that strafes beside a Defender by setting the animator's "Direction"
 * integer to -1, 0 or 1. Initialize finds the mesh parts and animator by child path, copies
 * materials from the Mannequin singleton, places the teammate at chaseOffset and matches the
 * defender's direction. Update then chooses a direction each frame from the distance to the
 * defender and the defender's own direction, and holds the animator's local z. ChangeDir writes to
 * the animator only when the value changes.
 */
using UnityEngine;

public class Teammate : MonoBehaviour {

	public Vector3 chaseOffset;

	private bool initialized;

	public SkinnedMeshRenderer shirt;
	public SkinnedMeshRenderer shorts;
	public SkinnedMeshRenderer socks;
	public SkinnedMeshRenderer shoes;
	public SkinnedMeshRenderer skin;
	public Animator animator;
	public Transform animatorTransform;

	public Transform shadowTarget;

	private int curDir;

	private Defender target;
	private Transform targetTransform;
	private Transform mTransform;
	private Transform targetAnimatorTransform;
	private float strafeDist = 1f;
	public float goalDist = 1.5f;

	private float MaxRange{
		get{
			return goalDist + strafeDist;
		}
	}

	private int TargetDir{
		get{
			return target.animator.GetInteger("Direction");
		}
	}

	private Vector3 TargetHeading{
		get{
			if(animatorTransform == null)
				return Vector3.zero;
			if(targetAnimatorTransform == null)
				return Vector3.zero;
			return targetAnimatorTransform.position - animatorTransform.position;
		}
	}

	private bool OutOfRange{
		get{
			// With the default strafeDist of 1 this is a distance over 0.5. OutOfMaxRange uses
			// goalDist + strafeDist, which is 2.5.
			return TargetHeading.sqrMagnitude > (strafeDist / 2f) * (strafeDist / 2f);
		}
	}

	private bool OutOfMaxRange{
		get{
			return TargetHeading.sqrMagnitude > (MaxRange * MaxRange);
		}
	}

	private int DirToTarget{
		get{
			// Compares own local x with the target's position in the parent's space, so the sign
			// picks which way to step.
			Vector3 targetLocalPos = animatorTransform.parent.InverseTransformPoint(targetAnimatorTransform.position);
			if( animatorTransform.localPosition.x > targetLocalPos.x )
				return -1;
			else if( animatorTransform.localPosition.x < targetLocalPos.x )
				return 1;
			return 0;
		}
	}
	public void Initialize( Defender target )
	{
		// Each path must exist under this object, or Find returns null and the GetComponent call
		// throws.
		shirt = transform.Find("Player_Model/Shirt_Geo").GetComponent<SkinnedMeshRenderer>();
		shorts = transform.Find("Player_Model/Pants_Geo").GetComponent<SkinnedMeshRenderer>();
		socks = transform.Find("Player_Model/Socks_Geo").GetComponent<SkinnedMeshRenderer>();
		shoes = transform.Find("Player_Model/Shoe_Geo").GetComponent<SkinnedMeshRenderer>();
		skin = transform.Find("Player_Model/Player_Geo").GetComponent<SkinnedMeshRenderer>();
		animator = transform.Find("Player_Model").GetComponent<Animator>();
		animatorTransform = animator.transform;

		shadowTarget = transform.Find("Player_Model/ROOT/Bip001/Bip001 Pelvis/Bip001 Spine");

		shirt.materials = Singleton<Mannequin>.Instance.shirtRenderer.materials;
		shorts.materials = Singleton<Mannequin>.Instance.shortsRenderer.materials;
		socks.materials = Singleton<Mannequin>.Instance.socksRenderer.materials;
		skin.materials = ContentLoader.skinLoader.GetPlayerSkin();
		
		this.target = target;
		this.targetTransform = target.transform;
		this.mTransform = transform;

		// The world position is set from the local position plus the offset.
		mTransform.position = mTransform.localPosition + chaseOffset;
		mTransform.rotation = targetTransform.rotation;

		this.targetAnimatorTransform = target.animator.transform;

		ChangeDir(TargetDir);
		initZ = animatorTransform.localPosition.z;
		initialized = true;
	}
	
	// Update is called once per frame
	void Update () {
		if(!initialized)
			return;

		// A frozen defender stops the teammate through ChangeDir, so curDir tracks the stop.
		if(target.IsFrozen)
			ChangeDir(0);
		else if(OutOfRange)
		{
			// Farther than 2.5 the teammate walks toward the defender, and between 0.5 and 2.5 it
			// stands.
			if(OutOfMaxRange)
				ChangeDir( DirToTarget );
			else
				ChangeDir(0);
		}
		else if(TargetDir != 0)
		{
			// When close and the defender is moving toward the teammate's side, the teammate steps
			// the other way. Example: at local x 0.3 with the defender moving +1, the teammate
			// picks -1.
			if(animatorTransform.localPosition.x > 0 && TargetDir > 0)
				ChangeDir(-1);
			else if(animatorTransform.localPosition.x < 0 && TargetDir < 0)
				ChangeDir(1);
		}
		else{
			ChangeDir(0);
		}

		// Holds local z at the value captured in Initialize, and keeps x.
		animatorTransform.localPosition = new Vector3(animatorTransform.localPosition.x, animatorTransform.position.y, initZ);
	}

	void ChangeDir(int d)
	{
		if(curDir == d)
			return;
		curDir = d;
		animator.SetInteger("Direction", curDir);
	}

	float initZ;

	public void Deinitialize()
	{
		// Unloads unused assets before updates stop.
		Resources.UnloadUnusedAssets();
		initialized = false;
	}

	void OnDrawGizmos()
	{
		if( Application.isPlaying )
		{
			Gizmos.color = Color.magenta;
			// Draws the heading to the defender and a marker that is green when out of range and
			// red otherwise.
			Gizmos.DrawLine(animatorTransform.position, animatorTransform.position + TargetHeading.normalized * strafeDist);
			Gizmos.color = OutOfRange ? Color.green : Color.red;
			Gizmos.DrawLine(animatorTransform.position, animatorTransform.position + animatorTransform.up * 3f);
			Gizmos.DrawSphere(animatorTransform.position + animatorTransform.up * 3f, 0.25f);
		}
	}


}

// Stand-in for UnityEngine.Collider, BoxCollider, SphereCollider, Collider2D, PhysicMaterial, Collision and
// ContactPoint (Unity engine): shapes and flags are kept; Physics' fixed step finds the colliders that meet and
// sends their messages (a Collision with one contact point: the closest point of the other's bounds).
namespace UnityEngine
{
	public class PhysicMaterial : Object
	{
		public PhysicMaterial() { }
		public PhysicMaterial(string name) { this.name = name; }

		public float bounciness { get; set; }
		public float dynamicFriction { get; set; } = 0.6f;
		public float staticFriction { get; set; } = 0.6f;
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public PhysicMaterial sharedMaterial { get; set; }
		public PhysicMaterial material
		{
			get { return sharedMaterial; }
			set { sharedMaterial = value; }
		}

		/// <summary>The rigidbody on this object or its nearest parent that has one.</summary>
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		/// <summary>World-space box around the collider (a point at the transform for a plain collider).</summary>
		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		public override Bounds bounds
		{
			get { return new Bounds(transform.position + transform.rotation * Vector3.Scale(center, transform.lossyScale), Abs(RotatedSize())); }
		}

		Vector3 RotatedSize()
		{
			// The axis-aligned box around the rotated, scaled box.
			Vector3 s = Vector3.Scale(size, transform.lossyScale) * 0.5f;
			Quaternion r = transform.rotation;
			Vector3 ax = Abs(r * new Vector3(s.x, 0f, 0f));
			Vector3 ay = Abs(r * new Vector3(0f, s.y, 0f));
			Vector3 az = Abs(r * new Vector3(0f, 0f, s.z));
			return (ax + ay + az) * 2f;
		}

		static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		public override Bounds bounds
		{
			get
			{
				float d = WorldRadius * 2f;
				return new Bounds(WorldCentre, new Vector3(d, d, d));
			}
		}

		internal Vector3 WorldCentre { get { return transform.position + transform.rotation * Vector3.Scale(center, transform.lossyScale); } }

		internal float WorldRadius
		{
			get
			{
				Vector3 ls = transform.lossyScale;
				return radius * Mathf.Max(Mathf.Abs(ls.x), Mathf.Max(Mathf.Abs(ls.y), Mathf.Abs(ls.z)));
			}
		}
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
	}

	public struct ContactPoint
	{
		public ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider)
		{
			this.point = point;
			this.normal = normal;
			this.thisCollider = thisCollider;
			this.otherCollider = otherCollider;
		}

		public Vector3 point { get; }
		public Vector3 normal { get; }
		public Collider thisCollider { get; }
		public Collider otherCollider { get; }
	}

	/// <summary>What OnCollisionEnter/Exit receives, made by Physics' fixed step for each side of the pair.</summary>
	public class Collision
	{
		public Collision(Collider collider, ContactPoint[] contacts, Vector3 relativeVelocity)
		{
			this.collider = collider;
			this.contacts = contacts ?? new ContactPoint[0];
			this.relativeVelocity = relativeVelocity;
		}

		/// <summary>The other collider that was hit.</summary>
		public Collider collider { get; }
		public ContactPoint[] contacts { get; }
		public Vector3 relativeVelocity { get; }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}
}

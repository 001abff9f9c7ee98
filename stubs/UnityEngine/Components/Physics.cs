// Stand-in for UnityEngine.Physics (Unity engine): a plain physics step, run by EngineLoop in each fixed
// step after FixedUpdate. Each non-kinematic Rigidbody moves by its velocity (with gravity and drag); then
// colliders that overlap (sphere and box by their shapes, any other by its bounds) send OnTriggerEnter/
// Stay/Exit (when either is a trigger) or OnCollisionEnter/Exit to the scripts of both objects, as Unity
// does: at least one of the pair has a Rigidbody (a non-kinematic one for a collision), and disabled
// colliders, inactive objects and ignored layer pairs do not meet. No contact forces; raycasts miss.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		static readonly bool[,] s_IgnoredLayers = new bool[32, 32];
		static readonly List<Contact> s_Contacts = new List<Contact>();

		class Contact
		{
			public Collider a, b;
			public bool trigger;
		}

		public const int DefaultRaycastLayers = -5;

		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Vector3 origin, Vector3 direction) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) { return false; }
		public static bool Raycast(Ray ray) { return false; }
		public static bool Raycast(Ray ray, float maxDistance) { return false; }
		public static bool Raycast(Ray ray, float maxDistance, int layerMask) { return false; }

		public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31)
			{
				Debug.LogError("layer numbers must be between 0 and 31");
				return;
			}
			s_IgnoredLayers[layer1, layer2] = ignore;
			s_IgnoredLayers[layer2, layer1] = ignore;
		}
		public static bool GetIgnoreLayerCollision(int layer1, int layer2)
		{
			if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31) return false;
			return s_IgnoredLayers[layer1, layer2];
		}
	
		// ---------------------------------------------------------------- the step (EngineLoop)
		internal static void FixedStep()
		{
			float dt = Time.fixedDeltaTime;
			bool anyBody = false;
			foreach (Object o in EngineLoop.EnumerateObjects(typeof(Rigidbody), false))
			{
				((Rigidbody)o).Move(dt);
				anyBody = true;
			}

			// colliders that can meet, with their bodies; a pair needs at least one body
			List<Collider> colliders = new List<Collider>();
			List<Rigidbody> bodies = new List<Rigidbody>();
			if (anyBody || s_Contacts.Count > 0)
			{
				foreach (Object o in EngineLoop.EnumerateObjects(typeof(Collider), false))
				{
					Collider c = (Collider)o;
					if (!c.enabled) continue;
					Rigidbody body = c.attachedRigidbody;
					if (body != null && !body.detectCollisions) continue;
					colliders.Add(c);
					bodies.Add(body);
				}
			}
			List<Contact> now = new List<Contact>();
			for (int i = 0; i < colliders.Count; i++)
			{
				if (bodies[i] == null) continue;
				for (int j = 0; j < colliders.Count; j++)
				{
					if (j == i || (bodies[j] != null && j < i) || bodies[j] == bodies[i]) continue;
					Collider a = colliders[i], b = colliders[j];
					if (GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && bodies[i].isKinematic && (bodies[j] == null || bodies[j].isKinematic)) continue;
					if (Overlap(a, b)) now.Add(new Contact { a = a, b = b, trigger = trigger });
				}
			}

			Contact[] before = s_Contacts.ToArray();
			s_Contacts.Clear();
			s_Contacts.AddRange(now);
			foreach (Contact c in now)
			{
				Contact was = Find(before, c);
				if (was == null || was.trigger != c.trigger)
					Send(c, c.trigger ? "OnTriggerEnter" : "OnCollisionEnter");
				else if (c.trigger)
					Send(c, "OnTriggerStay");
			}
			// a pair that still can meet but no longer overlaps has left; one that cannot (a collider disabled,
			// an object deactivated or destroyed) is forgotten without a message
			foreach (Contact c in before)
				if (Find(now, c) == null && colliders.Contains(c.a) && colliders.Contains(c.b))
					Send(c, c.trigger ? "OnTriggerExit" : "OnCollisionExit");
		}

		static Contact Find(IEnumerable<Contact> list, Contact c)
		{
			foreach (Contact x in list)
				if (ReferenceEquals(x.a, c.a) && ReferenceEquals(x.b, c.b)) return x;
			return null;
		}

		// the message to the scripts of each collider's object, and of its body's object when that is another
		static void Send(Contact c, string message)
		{
			SendTo(c.a, c.b, message, c.trigger);
			SendTo(c.b, c.a, message, c.trigger);
		}

		static void SendTo(Collider self, Collider other, string message, bool trigger)
		{
			if (!self || !other) return;
			object value = trigger ? (object)other : MakeCollision(self, other);
			Messages.Send(self.gameObject, message, value);
			Rigidbody body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject) Messages.Send(body.gameObject, message, value);
		}

		static Collision MakeCollision(Collider self, Collider other)
		{
			Vector3 centre = self.bounds.center;
			Vector3 point = other.ClosestPointOnBounds(centre);
			Vector3 normal = (centre - point).normalized;
			Rigidbody mine = self.attachedRigidbody, theirs = other.attachedRigidbody;
			Vector3 relative = (mine != null ? mine.velocity : Vector3.zero) - (theirs != null ? theirs.velocity : Vector3.zero);
			return new Collision(other, new[] { new ContactPoint(point, normal, self, other) }, relative);
		}

		// spheres by their centres and radii, a sphere and a box by the box's closest point, anything else by bounds
		static bool Overlap(Collider a, Collider b)
		{
			SphereCollider sa = a as SphereCollider, sb = b as SphereCollider;
			if (sa != null && sb != null)
				return Vector3.Distance(sa.WorldCentre, sb.WorldCentre) <= sa.WorldRadius + sb.WorldRadius;
			if (sa != null && b is BoxCollider) return SphereMeetsBox(sa, (BoxCollider)b);
			if (sb != null && a is BoxCollider) return SphereMeetsBox(sb, (BoxCollider)a);
			return a.bounds.Intersects(b.bounds);
		}

		static bool SphereMeetsBox(SphereCollider sphere, BoxCollider box)
		{
			Transform t = box.transform;
			Vector3 half = Vector3.Scale(box.size, t.lossyScale) * 0.5f;
			half = new Vector3(Mathf.Abs(half.x), Mathf.Abs(half.y), Mathf.Abs(half.z));
			Vector3 boxCentre = t.position + t.rotation * Vector3.Scale(box.center, t.lossyScale);
			Vector3 local = Quaternion.Inverse(t.rotation) * (sphere.WorldCentre - boxCentre);
			Vector3 closest = new Vector3(Mathf.Clamp(local.x, -half.x, half.x), Mathf.Clamp(local.y, -half.y, half.y), Mathf.Clamp(local.z, -half.z, half.z));
			return Vector3.Distance(local, closest) <= sphere.WorldRadius;
		}
	}
}

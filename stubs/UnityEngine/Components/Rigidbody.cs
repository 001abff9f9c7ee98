// Stand-in for UnityEngine.Rigidbody (Unity engine): the body's state is kept and read back (a velocity set
// is the velocity read). In each fixed step Physics moves a non-kinematic, awake body: gravity (with
// useGravity) and drag change its velocity, then it moves by it. Position and rotation are the transform's.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		Vector3 m_Velocity;
		Vector3 m_AngularVelocity;
		bool m_Sleeping;

		public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; m_Sleeping = false; } }
		public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; m_Sleeping = false; } }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool detectCollisions { get; set; } = true;

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}
		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		/// <summary>Moves the body to the position (at once, not at the next physics step).</summary>
		public void MovePosition(Vector3 position) { transform.position = position; }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		/// <summary>Changes the velocity as one physics step of the force would: force/mass over the fixed step,
		/// acceleration over the fixed step, impulse/mass, or the velocity change itself.</summary>
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			switch (mode)
			{
				case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
				case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				case ForceMode.VelocityChange: velocity += force; break;
			}
		}

		// one physics step: velocity += g*dt, drag as v *= 1/(1 + drag*dt), then position += v*dt
		internal void Move(float dt)
		{
			if (isKinematic || m_Sleeping) return;
			if (useGravity) m_Velocity += Physics.gravity * dt;
			if (drag > 0f) m_Velocity *= 1f / (1f + drag * dt);
			transform.position += m_Velocity * dt;
		}

		/// <summary>Puts the body to sleep: it stops until something wakes it.</summary>
		public void Sleep()
		{
			m_Velocity = Vector3.zero;
			m_AngularVelocity = Vector3.zero;
			m_Sleeping = true;
		}
		public void WakeUp() { m_Sleeping = false; }
		public bool IsSleeping() { return m_Sleeping; }
	}
}

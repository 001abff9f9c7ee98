// Stand-in for UnityEngine.ParticleSystem (Unity engine): play state and module settings are kept and read
// back; no particle is emitted or simulated. Modules, as in Unity, are views onto their system.
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public struct MinMaxCurve
		{
			public MinMaxCurve(float constant)
			{
				this.constant = constant;
				constantMin = constant;
				constantMax = constant;
			}
			public MinMaxCurve(float min, float max)
			{
				constant = max;
				constantMin = min;
				constantMax = max;
			}

			/// <summary>
			/// Here constant and constantMax are separate values, so setting one leaves the other;
			/// in Unity constant is constantMax itself.
			/// </summary>
			public float constant { get; set; }
			public float constantMin { get; set; }
			public float constantMax { get; set; }

			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		public struct MainModule
		{
			readonly ParticleSystem m_System;
			internal MainModule(ParticleSystem system) { m_System = system; }

			public float duration { get { return m_System.m_Duration; } set { m_System.m_Duration = value; } }
			public bool loop { get { return m_System.m_Loop; } set { m_System.m_Loop = value; } }
			public MinMaxCurve startLifetime { get { return m_System.m_StartLifetime; } set { m_System.m_StartLifetime = value; } }
			public MinMaxCurve startSpeed { get { return m_System.m_StartSpeed; } set { m_System.m_StartSpeed = value; } }
			public float simulationSpeed { get { return m_System.m_SimulationSpeed; } set { m_System.m_SimulationSpeed = value; } }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem m_System;
			internal EmissionModule(ParticleSystem system) { m_System = system; }

			public bool enabled { get { return m_System.m_EmissionEnabled; } set { m_System.m_EmissionEnabled = value; } }
			public MinMaxCurve rateOverTime { get { return m_System.m_RateOverTime; } set { m_System.m_RateOverTime = value; } }
		}

		public struct VelocityOverLifetimeModule
		{
			readonly ParticleSystem m_System;
			internal VelocityOverLifetimeModule(ParticleSystem system) { m_System = system; }

			public bool enabled { get { return m_System.m_VelocityEnabled; } set { m_System.m_VelocityEnabled = value; } }
			public MinMaxCurve x { get { return m_System.m_VelocityX; } set { m_System.m_VelocityX = value; } }
			public MinMaxCurve y { get { return m_System.m_VelocityY; } set { m_System.m_VelocityY = value; } }
			public MinMaxCurve z { get { return m_System.m_VelocityZ; } set { m_System.m_VelocityZ = value; } }
			public float xMultiplier { get { return m_System.m_VelocityXMultiplier; } set { m_System.m_VelocityXMultiplier = value; } }
			public float yMultiplier { get { return m_System.m_VelocityYMultiplier; } set { m_System.m_VelocityYMultiplier = value; } }
			public float zMultiplier { get { return m_System.m_VelocityZMultiplier; } set { m_System.m_VelocityZMultiplier = value; } }
		}

		float m_Duration = 5f;
		bool m_Loop = true;
		MinMaxCurve m_StartLifetime = 5f;
		MinMaxCurve m_StartSpeed = 5f;
		float m_SimulationSpeed = 1f;
		bool m_EmissionEnabled = true;
		MinMaxCurve m_RateOverTime = 10f;
		bool m_VelocityEnabled;
		MinMaxCurve m_VelocityX, m_VelocityY, m_VelocityZ;
		float m_VelocityXMultiplier = 1f, m_VelocityYMultiplier = 1f, m_VelocityZMultiplier = 1f;

		bool m_Playing;
		bool m_Paused;

		public MainModule main { get { return new MainModule(this); } }
		public EmissionModule emission { get { return new EmissionModule(this); } }
		public VelocityOverLifetimeModule velocityOverLifetime { get { return new VelocityOverLifetimeModule(this); } }

		/// <summary>Playback time in seconds; it stays where it is set, as nothing is simulated.</summary>
		public float time { get; set; }
		public int particleCount { get { return 0; } }

		public bool isPlaying { get { return m_Playing && !m_Paused; } }
		public bool isPaused { get { return m_Paused; } }
		public bool isStopped { get { return !m_Playing && !m_Paused; } }
		public bool isEmitting { get { return isPlaying && m_EmissionEnabled; } }

		IEnumerable<ParticleSystem> Systems(bool withChildren)
		{
			if (!withChildren) return new ParticleSystem[] { this };
			List<ParticleSystem> list = new List<ParticleSystem>();
			list.Add(this);
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
				if (p != this) list.Add(p);
			return list;
		}

		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				p.m_Playing = true;
				p.m_Paused = false;
			}
		}

		public void Pause() { Pause(true); }
		public void Pause(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren))
				if (p.m_Playing) p.m_Paused = true;
		}

		public void Stop() { Stop(true); }
		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				p.m_Playing = false;
				p.m_Paused = false;
				p.time = 0f;
			}
		}

		/// <summary>Removes all particles (there are none to remove).</summary>
		public void Clear() { }
		public void Clear(bool withChildren) { }
	}
}

// Stand-in for UnityEngine.Random (Unity engine): a seeded xorshift128 generator; Range(int, int) excludes
// the maximum, Range(float, float) and value include it.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Produces pseudo-random numbers from four shared xorshift words, which are seeded from the
	/// tick count when the class is first used and reseeded by InitState; every step runs under one
	/// lock.
	/// </summary>
	public static class Random
	{
		static uint s_X, s_Y, s_Z, s_W;
		static readonly object s_Lock = new object();

		static Random() { InitState(Environment.TickCount); }

		public static void InitState(int seed)
		{
			lock (s_Lock)
			{
				s_X = (uint)seed;
				s_Y = s_X * 1812433253u + 1u;
				s_Z = s_Y * 1812433253u + 1u;
				s_W = s_Z * 1812433253u + 1u;
			}
		}

		[Obsolete("Deprecated. Use InitState() function or Random.state property instead.")]
		public static int seed
		{
			get { lock (s_Lock) return (int)s_X; }
			set { InitState(value); }
		}

		static uint NextUInt()
		{
			lock (s_Lock)
			{
				uint t = s_X ^ (s_X << 11);
				s_X = s_Y;
				s_Y = s_Z;
				s_Z = s_W;
				s_W = s_W ^ (s_W >> 19) ^ t ^ (t >> 8);
				return s_W;
			}
		}

		/// <summary>A float from 0 to 1, both included.</summary>
		public static float value { get { return (NextUInt() & 0x7FFFFFu) / 8388607f; } }

		public static float Range(float min, float max) { return min + (max - min) * value; }

		public static int Range(int min, int max)
		{
			if (min < max) return (int)(min + (long)(NextUInt() % (uint)((long)max - min)));
			if (min > max) return (int)(min - (long)(NextUInt() % (uint)((long)min - max)));
			return min;
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f) return v;
				}
			}
		}
		public static Vector3 onUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = insideUnitSphere;
					if (v.sqrMagnitude > 1E-6f) return v.normalized;
				}
			}
		}
		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					Vector2 v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f) return v;
				}
			}
		}
	}
}

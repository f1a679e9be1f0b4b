// Stand-in for the Unity engine: Random, the engine's global xorshift128 generator (seeded with InitState; fixed seed at start-up).
namespace UnityEngine
{
	public static class Random
	{
		static uint s0, s1, s2, s3;

		static Random() { InitState(0); }

		public static void InitState(int seed)
		{
			s0 = (uint)seed;
			s1 = s0 * 1812433253u + 1u;
			s2 = s1 * 1812433253u + 1u;
			s3 = s2 * 1812433253u + 1u;
		}

		static uint NextUInt()
		{
			uint t = s0 ^ (s0 << 11);
			s0 = s1; s1 = s2; s2 = s3;
			s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
			return s3;
		}

		/// <summary>A float in [0, 1], both ends included.</summary>
		public static float value { get { return (NextUInt() & 0x7FFFFFu) / 8388607f; } }

		/// <summary>A float in [min, max], both ends included.</summary>
		public static float Range(float min, float max) { return min + (max - min) * value; }

		/// <summary>An int in [min, max): max is excluded (returns min when they are equal).</summary>
		public static int Range(int min, int max)
		{
			if (min < max)
				return (int)(min + (long)(NextUInt() % (uint)((long)max - min)));
			if (min > max)
				return (int)(min - (long)(NextUInt() % (uint)((long)min - max)));
			return min;
		}
	}
}

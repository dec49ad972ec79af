// Stand-in for the engine's Random: its own xorshift128 generator, so one seed always gives the same sequence.
using System;

namespace UnityEngine {
	public static class Random {
		static uint s0, s1, s2, s3;
		static Random() { InitState(Environment.TickCount); } // the engine also starts from an arbitrary seed

		public static void InitState(int seed) {
			s0 = (uint)seed; s1 = s0 * 1812433253u + 1u; s2 = s1 * 1812433253u + 1u; s3 = s2 * 1812433253u + 1u;
		}
		public static int seed { set => InitState(value); }

		static uint Next() {
			uint t = s0 ^ (s0 << 11);
			s0 = s1; s1 = s2; s2 = s3;
			s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
			return s3;
		}
		// 0..1, both ends included.
		public static float value => (Next() & 0x7FFFFFu) / 8388607f;
		public static float Range(float min, float max) { float t = value; return min * (1f - t) + max * t; }
		// max excluded; equal bounds give min; reversed bounds are swapped.
		public static int Range(int min, int max) {
			if (min == max) return min;
			if (min > max) (min, max) = (max, min);
			return (int)(min + (long)(Next() % (ulong)((long)max - min)));
		}
		public static Vector2 insideUnitCircle {
			get { float a = value * 2f * MathF.PI, r = MathF.Sqrt(value); return new Vector2(r * MathF.Cos(a), r * MathF.Sin(a)); }
		}
		public static Vector3 onUnitSphere {
			get { float z = Range(-1f, 1f), a = value * 2f * MathF.PI, r = MathF.Sqrt(1f - z * z); return new Vector3(r * MathF.Cos(a), r * MathF.Sin(a), z); }
		}
		public static Vector3 insideUnitSphere => onUnitSphere * MathF.Cbrt(value);
		// Uniform over all rotations (Shoemake's method).
		public static Quaternion rotation {
			get {
				float u1 = value, u2 = value * 2f * MathF.PI, u3 = value * 2f * MathF.PI, a = MathF.Sqrt(1f - u1), b = MathF.Sqrt(u1);
				return new Quaternion(a * MathF.Sin(u2), a * MathF.Cos(u2), b * MathF.Sin(u3), b * MathF.Cos(u3));
			}
		}
	}
}

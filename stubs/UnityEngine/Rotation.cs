// Stand-in for Unity's Quaternion and Space: a transform's rotation kept as a unit quaternion (positions here stay translation-only).
using System;

namespace UnityEngine
{
	public enum Space { Self = 1 }

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		// angle in degrees around the (normalized) axis.
		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			float len = (float)Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
			float half = angle * Mathf.PI / 360, s = len == 0 ? 0 : Mathf.Sin(half) / len;
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
		}

		// a then b, b in a's frame.
		internal static Quaternion Multiply(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}
	}
}

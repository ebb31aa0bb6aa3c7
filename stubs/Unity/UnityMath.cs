// Stand-in for Unity's engine (UnityEngine): the vector, rotation and number helpers the game's
// scripts use, with real math.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float InX, float InY) { x = InX; y = InY; }

		public static Vector2 operator *(Vector2 InV, float InF) { return new Vector2(InV.x * InF, InV.y * InF); }
		public static implicit operator Vector3(Vector2 InV) { return new Vector3(InV.x, InV.y, 0.0f); }
		/// <summary>
		/// Builds the text from each float's default, culture-dependent format, unlike Unity, which
		/// rounds every component to a fixed number of decimals.
		/// </summary>
		public override string ToString() { return "(" + x + ", " + y + ")"; }
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float InX, float InY, float InZ = 0.0f) { x = InX; y = InY; z = InZ; }

		public static Vector3 zero { get { return new Vector3(0.0f, 0.0f, 0.0f); } }
		public static Vector3 one { get { return new Vector3(1.0f, 1.0f, 1.0f); } }

		public static Vector3 operator +(Vector3 InA, Vector3 InB) { return new Vector3(InA.x + InB.x, InA.y + InB.y, InA.z + InB.z); }
		public static Vector3 operator -(Vector3 InA, Vector3 InB) { return new Vector3(InA.x - InB.x, InA.y - InB.y, InA.z - InB.z); }
		public static Vector3 operator *(Vector3 InV, float InF) { return new Vector3(InV.x * InF, InV.y * InF, InV.z * InF); }
		public static Vector3 operator *(float InF, Vector3 InV) { return InV * InF; }
		/// <summary>
		/// Like Vector2, the components are printed unrounded, unlike Unity's fixed-decimal
		/// ToString.
		/// </summary>
		public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
	}

	public struct Vector4
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Vector4(float InX, float InY, float InZ, float InW) { x = InX; y = InY; z = InZ; w = InW; }
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float InX, float InY, float InZ, float InW) { x = InX; y = InY; z = InZ; w = InW; }

		public static Quaternion identity { get { return new Quaternion(0.0f, 0.0f, 0.0f, 1.0f); } }

		static Quaternion AngleAxis(float InDegrees, float InX, float InY, float InZ)
		{
			float half = InDegrees * Mathf.Deg2Rad / 2.0f;
			float s = (float)Math.Sin(half);
			return new Quaternion(InX * s, InY * s, InZ * s, (float)Math.Cos(half));
		}

		// Unity's order: around z, then x, then y.
		public static Quaternion Euler(float InX, float InY, float InZ)
		{
			return AngleAxis(InY, 0, 1, 0) * AngleAxis(InX, 1, 0, 0) * AngleAxis(InZ, 0, 0, 1);
		}

		public static Quaternion Euler(Vector3 InEuler) { return Euler(InEuler.x, InEuler.y, InEuler.z); }

		public Vector3 eulerAngles
		{
			get
			{
				float ex = (float)Math.Asin(Math.Clamp(2.0 * (w * x - y * z), -1.0, 1.0));
				float ey = (float)Math.Atan2(2.0 * (x * z + w * y), 1.0 - 2.0 * (x * x + y * y));
				float ez = (float)Math.Atan2(2.0 * (x * y + w * z), 1.0 - 2.0 * (x * x + z * z));
				return new Vector3(Degrees(ex), Degrees(ey), Degrees(ez));
			}
		}

		static float Degrees(float InRadians)
		{
			float degrees = InRadians * Mathf.Rad2Deg;
			return degrees < 0.0f ? degrees + 360.0f : degrees;
		}

		public static Quaternion operator *(Quaternion InA, Quaternion InB)
		{
			return new Quaternion(
				InA.w * InB.x + InA.x * InB.w + InA.y * InB.z - InA.z * InB.y,
				InA.w * InB.y - InA.x * InB.z + InA.y * InB.w + InA.z * InB.x,
				InA.w * InB.z + InA.x * InB.y - InA.y * InB.x + InA.z * InB.w,
				InA.w * InB.w - InA.x * InB.x - InA.y * InB.y - InA.z * InB.z);
		}

		public static Quaternion Lerp(Quaternion InA, Quaternion InB, float InT)
		{
			float t = Mathf.Clamp01(InT);
			float sign = InA.x * InB.x + InA.y * InB.y + InA.z * InB.z + InA.w * InB.w < 0.0f ? -1.0f : 1.0f;
			Quaternion q = new Quaternion(
				InA.x + (sign * InB.x - InA.x) * t, InA.y + (sign * InB.y - InA.y) * t,
				InA.z + (sign * InB.z - InA.z) * t, InA.w + (sign * InB.w - InA.w) * t);
			float length = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return new Quaternion(q.x / length, q.y / length, q.z / length, q.w / length);
		}
	}

	public static class Mathf
	{
		public const float Deg2Rad = (float)(Math.PI / 180.0);
		public const float Rad2Deg = (float)(180.0 / Math.PI);

		public static int Clamp(int InValue, int InMin, int InMax) { return Math.Min(Math.Max(InValue, InMin), InMax); }
		public static float Clamp01(float InValue) { return Math.Min(Math.Max(InValue, 0.0f), 1.0f); }
		public static float Tan(float InRadians) { return (float)Math.Tan(InRadians); }
	}
}

/*
 * A value-type 3D vector with length, normalization, dot and cross products, and exact equality on
 * all three doubles.
 */
using System;

namespace Brivizo
{
	/// <summary>
	/// A three-dimensional vector with double components.
	/// </summary>
	public struct Vector3 : IEquatable<Vector3>
	{
		public double X, Y, Z;

		public Vector3(double x, double y, double z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public double Length()
		{
			return Math.Sqrt(X * X + Y * Y + Z * Z);
		}

		/// <summary>
		/// A copy scaled to length 1; the zero vector stays zero.
		/// </summary>
		public Vector3 Normalize()
		{
			var length = Length();
			// For length 0, returning this gives back the zero vector itself. (0, 3, 4) normalizes
			// to (0, 0.6, 0.8).
			return length == 0 ? this : new Vector3(X / length, Y / length, Z / length);
		}

		public static double Dot(Vector3 left, Vector3 right)
		{
			return left.X * right.X + left.Y * right.Y + left.Z * right.Z;
		}

		public static Vector3 Cross(Vector3 left, Vector3 right)
		{
			// Argument order matters: Cross((1,0,0), (0,1,0)) is (0,0,1), and swapping the
			// arguments negates it.
			return new Vector3(left.Y * right.Z - left.Z * right.Y, left.Z * right.X - left.X * right.Z, left.X * right.Y - left.Y * right.X);
		}

		public static Vector3 operator -(Vector3 value) { return new Vector3(-value.X, -value.Y, -value.Z); }
		public static bool operator ==(Vector3 left, Vector3 right) { return left.Equals(right); }
		public static bool operator !=(Vector3 left, Vector3 right) { return !left.Equals(right); }

		public bool Equals(Vector3 other)
		{
			return X == other.X && Y == other.Y && Z == other.Z;
		}

		public override bool Equals(object obj)
		{
			return obj is Vector3 && Equals((Vector3)obj);
		}

		public override int GetHashCode()
		{
			// Each component gets its own multiplier, as in Vector2 and RectangleF.
			return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
		}

		public override string ToString()
		{
			return string.Format("{{X:{0} Y:{1} Z:{2}}}", X, Y, Z);
		}
	}
}

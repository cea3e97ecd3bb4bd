/*
 * A mutable value-type 2D vector with component-wise arithmetic operators, length and distance
 * helpers, and a row-vector transform by Matrix4. Equality is exact on both doubles.
 */
using System;

namespace Brivizo
{
	/// <summary>
	/// A two-dimensional vector with double components.
	/// </summary>
	public struct Vector2 : IEquatable<Vector2>
	{
		public double X, Y;

		public Vector2(double x, double y)
		{
			X = x;
			Y = y;
		}

		/// <summary>
		/// Both components set to the same value.
		/// </summary>
		public Vector2(double value)
		{
			X = value;
			Y = value;
		}

		public static readonly Vector2 Zero = new Vector2(0, 0);
		public static readonly Vector2 One = new Vector2(1, 1);

		public double Length()
		{
			return Math.Sqrt(X * X + Y * Y);
		}

		/// <summary>
		/// A copy scaled to length 1; the zero vector stays zero.
		/// </summary>
		public Vector2 Normalize()
		{
			var length = Length();
			// (3, 4) has length 5 and normalizes to (0.6, 0.8); the zero check avoids dividing 0
			// by 0 into NaN.
			return length == 0 ? Zero : new Vector2(X / length, Y / length);
		}

		/// <summary>
		/// Both components rounded down.
		/// </summary>
		public Vector2 Floor()
		{
			// Floors toward negative infinity, so (-1.5, 2.7) becomes (-2, 2).
			return new Vector2(Math.Floor(X), Math.Floor(Y));
		}

		public static Vector2 Floor(Vector2 value)
		{
			return value.Floor();
		}

		public static double Distance(Vector2 value1, Vector2 value2)
		{
			return (value1 - value2).Length();
		}

		public static double Dot(Vector2 value1, Vector2 value2)
		{
			return value1.X * value2.X + value1.Y * value2.Y;
		}

		/// <summary>
		/// The vector as a row vector (x, y, 0, 1) times the matrix.
		/// </summary>
		public static Vector2 Transform(Vector2 position, Matrix4 matrix)
		{
			// Uses rows 1, 2 and 4 of the matrix: z = 0 drops row 3 and w = 1 adds the translation
			// M41 and M42. The result's w is never divided out, so a perspective matrix gives
			// unprojected values.
			return new Vector2(position.X * matrix.M11 + position.Y * matrix.M21 + matrix.M41,
				position.X * matrix.M12 + position.Y * matrix.M22 + matrix.M42);
		}

		/// <summary>
		/// A unit vector in a random direction.
		/// </summary>
		public static Vector2 Random(System.Random random)
		{
			// NextDouble is in [0, 1), so the angle covers [0, 2π) and the result lies on the unit
			// circle.
			var angle = random.NextDouble() * Math.PI * 2;
			return new Vector2(Math.Cos(angle), Math.Sin(angle));
		}

		public static Vector2 operator +(Vector2 left, Vector2 right) { return new Vector2(left.X + right.X, left.Y + right.Y); }
		public static Vector2 operator -(Vector2 left, Vector2 right) { return new Vector2(left.X - right.X, left.Y - right.Y); }
		public static Vector2 operator -(Vector2 value) { return new Vector2(-value.X, -value.Y); }
		/// <summary>
		/// This is the component-wise product, not the dot product; Dot is separate.
		/// </summary>
		public static Vector2 operator *(Vector2 left, Vector2 right) { return new Vector2(left.X * right.X, left.Y * right.Y); }
		public static Vector2 operator *(Vector2 value, double scalar) { return new Vector2(value.X * scalar, value.Y * scalar); }
		public static Vector2 operator *(double scalar, Vector2 value) { return new Vector2(value.X * scalar, value.Y * scalar); }
		/// <summary>
		/// Dividing by zero follows IEEE doubles and yields infinities or NaN rather than an
		/// exception.
		/// </summary>
		public static Vector2 operator /(Vector2 value, double divisor) { return new Vector2(value.X / divisor, value.Y / divisor); }
		public static bool operator ==(Vector2 left, Vector2 right) { return left.Equals(right); }
		public static bool operator !=(Vector2 left, Vector2 right) { return !left.Equals(right); }

		public static explicit operator PointF(Vector2 value)
		{
			return new PointF(value.X, value.Y);
		}

		public bool Equals(Vector2 other)
		{
			// The comparison is exact, so values that differ only by rounding are unequal.
			return X == other.X && Y == other.Y;
		}

		public override bool Equals(object obj)
		{
			return obj is Vector2 && Equals((Vector2)obj);
		}

		public override int GetHashCode()
		{
			return X.GetHashCode() ^ (Y.GetHashCode() * 397);
		}

		public override string ToString()
		{
			return string.Format("{{X:{0} Y:{1}}}", X, Y);
		}
	}
}

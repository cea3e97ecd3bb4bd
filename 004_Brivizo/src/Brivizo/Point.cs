using System;

namespace Brivizo
{
	/// <summary>
	/// An integer position. A class, so that a field can hold null for "no position yet";
	/// two points are equal when their coordinates are.
	/// </summary>
	public sealed class Point : IEquatable<Point>
	{
		public int X, Y;

		public Point(int x, int y)
		{
			X = x;
			Y = y;
		}

		/// <summary>
		/// A new point at the origin on every read.
		/// </summary>
		public static Point Zero
		{
			get { return new Point(0, 0); }
		}

		public static bool operator ==(Point left, Point right)
		{
			return ReferenceEquals(left, null) ? ReferenceEquals(right, null) : left.Equals(right);
		}

		public static bool operator !=(Point left, Point right)
		{
			return !(left == right);
		}

		public bool Equals(Point other)
		{
			return !ReferenceEquals(other, null) && X == other.X && Y == other.Y;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as Point);
		}

		public override int GetHashCode()
		{
			return X ^ (Y * 397);
		}

		public override string ToString()
		{
			return string.Format("{{X:{0} Y:{1}}}", X, Y);
		}
	}
}

/*
 * A value-type rectangle stored as X, Y, Width and Height, with its edges derived from those
 * fields and half-open tests for points and overlap.
 */
using System;

namespace Brivizo
{
	/// <summary>
	/// A rectangle with double coordinates. Left and Top are inside it, Right and Bottom are not.
	/// </summary>
	public struct RectangleF : IEquatable<RectangleF>
	{
		public double X, Y, Width, Height;

		public RectangleF(double x, double y, double width, double height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public RectangleF(PointF location, SizeF size) : this(location.X, location.Y, size.Width, size.Height)
		{
		}

		public RectangleF(Vector2 location, SizeF size) : this(location.X, location.Y, size.Width, size.Height)
		{
		}

		public static readonly RectangleF Empty = new RectangleF();

		public static RectangleF FromLTRB(double left, double top, double right, double bottom)
		{
			// FromLTRB(1, 2, 4, 6) gives X 1, Y 2, Width 3, Height 4; a right edge left of the
			// left edge gives a negative width.
			return new RectangleF(left, top, right - left, bottom - top);
		}

		public double Left { get { return X; } }
		public double Top { get { return Y; } }
		public double Right { get { return X + Width; } }
		public double Bottom { get { return Y + Height; } }

		public PointF Location { get { return new PointF(X, Y); } }

		public bool Contains(double x, double y)
		{
			// With X 0 and Width 10, x = 0 is inside and x = 10 is not; a zero or negative width
			// contains no point.
			return x >= Left && x < Right && y >= Top && y < Bottom;
		}

		public bool Contains(Vector2 point)
		{
			return Contains(point.X, point.Y);
		}

		/// <summary>
		/// True when the two share an area; rectangles that only touch do not intersect.
		/// </summary>
		public bool Intersects(RectangleF other)
		{
			return Intersects(other.Left, other.Top, other.Right, other.Bottom);
		}

		public bool Intersects(double left, double top, double right, double bottom)
		{
			// The comparisons are strict, so a rectangle from 0 to 10 and one from 10 to 20 on the
			// same axis do not intersect.
			return left < Right && Left < right && top < Bottom && Top < bottom;
		}

		public static bool operator ==(RectangleF left, RectangleF right) { return left.Equals(right); }
		public static bool operator !=(RectangleF left, RectangleF right) { return !left.Equals(right); }

		public bool Equals(RectangleF other)
		{
			// This is an exact double comparison: a NaN field makes a rectangle unequal to itself,
			// while 0 and -0 compare equal.
			return X == other.X && Y == other.Y && Width == other.Width && Height == other.Height;
		}

		public override bool Equals(object obj)
		{
			return obj is RectangleF && Equals((RectangleF)obj);
		}

		public override int GetHashCode()
		{
			// Each field's hash is multiplied by a different odd constant before the XOR, so equal
			// values in different fields are less likely to cancel out.
			return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Width.GetHashCode() * 7919) ^ (Height.GetHashCode() * 104729);
		}

		public override string ToString()
		{
			return string.Format("{{X:{0} Y:{1} Width:{2} Height:{3}}}", X, Y, Width, Height);
		}
	}
}

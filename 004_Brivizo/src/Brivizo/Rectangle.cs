using System;
using System.Collections;
using System.Collections.Generic;

namespace Brivizo
{
	/// <summary>
	/// An integer rectangle. Right and Bottom are exclusive: enumerating it gives every cell
	/// from (Left, Top) to (Right - 1, Bottom - 1), row by row.
	/// </summary>
	public struct Rectangle : IEquatable<Rectangle>, IEnumerable<Point>
	{
		public int X, Y, Width, Height;

		public Rectangle(int x, int y, int width, int height)
		{
			X = x;
			Y = y;
			Width = width;
			Height = height;
		}

		public static Rectangle FromLTRB(int left, int top, int right, int bottom)
		{
			return new Rectangle(left, top, right - left, bottom - top);
		}

		public int Left { get { return X; } }
		public int Top { get { return Y; } }
		public int Right { get { return X + Width; } }
		public int Bottom { get { return Y + Height; } }

		public bool Contains(int x, int y)
		{
			return x >= Left && x < Right && y >= Top && y < Bottom;
		}

		public bool Contains(Point point)
		{
			return Contains(point.X, point.Y);
		}

		/// <summary>
		/// True when the two share an area; rectangles that only touch do not intersect.
		/// </summary>
		public bool Intersects(Rectangle other)
		{
			return other.Left < Right && Left < other.Right && other.Top < Bottom && Top < other.Bottom;
		}

		/// <summary>
		/// A copy grown outwards by the given amount on each side.
		/// </summary>
		public Rectangle Inflate(int left, int top, int right, int bottom)
		{
			return FromLTRB(Left - left, Top - top, Right + right, Bottom + bottom);
		}

		public IEnumerator<Point> GetEnumerator()
		{
			for (var y = Top; y < Bottom; y++)
				for (var x = Left; x < Right; x++)
					yield return new Point(x, y);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public static implicit operator RectangleF(Rectangle rect)
		{
			return new RectangleF(rect.X, rect.Y, rect.Width, rect.Height);
		}

		public static bool operator ==(Rectangle left, Rectangle right) { return left.Equals(right); }
		public static bool operator !=(Rectangle left, Rectangle right) { return !left.Equals(right); }

		public bool Equals(Rectangle other)
		{
			return X == other.X && Y == other.Y && Width == other.Width && Height == other.Height;
		}

		public override bool Equals(object obj)
		{
			return obj is Rectangle && Equals((Rectangle)obj);
		}

		public override int GetHashCode()
		{
			return X ^ (Y * 397) ^ (Width * 7919) ^ (Height * 104729);
		}

		public override string ToString()
		{
			return string.Format("{{X:{0} Y:{1} Width:{2} Height:{3}}}", X, Y, Width, Height);
		}
	}
}

using System;

namespace Brivizo
{
	/// <summary>
	/// Four byte colours, one per corner: top left, top right, bottom left, bottom right (also
	/// read by index in that order).
	/// </summary>
	public struct Colors
	{
		public Color TopLeft, TopRight, BottomLeft, BottomRight;

		public Colors(Color topLeft, Color topRight, Color bottomLeft, Color bottomRight)
		{
			TopLeft = topLeft;
			TopRight = topRight;
			BottomLeft = bottomLeft;
			BottomRight = bottomRight;
		}

		/// <summary>
		/// Packed colours as <see cref="Color(uint)"/> takes them.
		/// </summary>
		public Colors(uint topLeft, uint topRight, uint bottomLeft, uint bottomRight)
			: this(new Color(topLeft), new Color(topRight), new Color(bottomLeft), new Color(bottomRight))
		{
		}

		/// <summary>
		/// Packed colours as <see cref="Color(int)"/> takes them.
		/// </summary>
		public Colors(int topLeft, int topRight, int bottomLeft, int bottomRight)
			: this(new Color(topLeft), new Color(topRight), new Color(bottomLeft), new Color(bottomRight))
		{
		}

		/// <summary>
		/// Packed colours, in ARGB order (0xAARRGGBB) when <paramref name="argb"/> is set.
		/// </summary>
		public Colors(int topLeft, int topRight, int bottomLeft, int bottomRight, bool argb)
			: this(new Color(topLeft, argb), new Color(topRight, argb), new Color(bottomLeft, argb), new Color(bottomRight, argb))
		{
		}

		/// <summary>
		/// One packed colour on every corner.
		/// </summary>
		public Colors(int color) : this(color, color, color, color)
		{
		}

		public Color this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return TopLeft;
					case 1: return TopRight;
					case 2: return BottomLeft;
					case 3: return BottomRight;
					default: throw new ArgumentOutOfRangeException("index");
				}
			}
		}

		/// <summary>
		/// Premultiplies every corner in place.
		/// </summary>
		public void Premultiply()
		{
			TopLeft = TopLeft.Premultiply();
			TopRight = TopRight.Premultiply();
			BottomLeft = BottomLeft.Premultiply();
			BottomRight = BottomRight.Premultiply();
		}

		public static implicit operator Colors(Color color)
		{
			return new Colors(color, color, color, color);
		}
	}
}

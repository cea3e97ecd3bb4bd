using System;

namespace Brivizo
{
	/// <summary>
	/// Four colours, one per corner of a quad: top left, top right, bottom left, bottom right
	/// (also read by index in that order).
	/// </summary>
	public struct HdrColors
	{
		public HdrColor TopLeft, TopRight, BottomLeft, BottomRight;

		public HdrColors(HdrColor topLeft, HdrColor topRight, HdrColor bottomLeft, HdrColor bottomRight)
		{
			TopLeft = topLeft;
			TopRight = topRight;
			BottomLeft = bottomLeft;
			BottomRight = bottomRight;
		}

		/// <summary>
		/// The same colour on every corner.
		/// </summary>
		public HdrColors(HdrColor color) : this(color, color, color, color)
		{
		}

		public HdrColor this[int index]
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

		public static implicit operator HdrColors(HdrColor color)
		{
			return new HdrColors(color);
		}

		public static implicit operator HdrColors(Color color)
		{
			return new HdrColors(color);
		}

		public static implicit operator HdrColors(Colors colors)
		{
			return new HdrColors(colors[0], colors[1], colors[2], colors[3]);
		}
	}
}

using Brivizo;

namespace TexturePacker
{
	/// <summary>
	/// A frame offset vector.
	/// </summary>
	public struct FrameOffset
	{
		/// <summary>
		/// The X coordinate.
		/// </summary>
		public readonly int X;
		
		/// <summary>
		/// The Y coordinate.
		/// </summary>
		public readonly int Y;
		
		/// <summary>
		/// Creates a new FrameOffset with the given coordinates.
		/// </summary>
		public FrameOffset(int x, int y)
		{
			this.X = x;
			this.Y = y;
		}
		
		/// <summary>
		/// Converts a FrameOffset to a Vector2.
		/// </summary>
		public static explicit operator Vector2(FrameOffset o)
		{
			// Each int converts to double exactly, so the conversion loses no precision.
			return new Vector2((double)o.X, (double)o.Y);
		}
	}
}

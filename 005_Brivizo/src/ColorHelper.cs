using System;

namespace Brivizo
{
	/// <summary>
	/// Color conversions for drawing on canvases.
	/// </summary>
	public static class ColorHelper
	{
		/// <summary>
		/// Undoes <see cref="Color.Premultiply()"/>: the color channels are divided by alpha, so
		/// (64, 0, 0, 128) gives (128, 0, 0, 128). A transparent color has nothing to divide and
		/// is returned as it is.
		/// </summary>
		public static Color Unmultiply(Color color)
		{
			if (color.A == 0)
			{
				return color;
			}
			double scale = 255.0 / color.A;
			return new Color(
				Math.Min(255, (int)Math.Round(color.R * scale)),
				Math.Min(255, (int)Math.Round(color.G * scale)),
				Math.Min(255, (int)Math.Round(color.B * scale)),
				color.A);
		}
	}
}

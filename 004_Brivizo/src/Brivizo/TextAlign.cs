/*
 * Represents a horizontal and vertical text alignment pair that can be built from text such as
 * "right, bottom", either through Parse or through the implicit conversion from string.
 */
using System;
using Brivizo.Gui.Documentation;

namespace Brivizo
{
	[GuiSupport]
	[Parsable]
	public class TextAlign
	{
		public TextAlign(HAlign horizontal = HAlign.Left, VAlign vertical = VAlign.Top)
		{
			Horizontal = horizontal;
			Vertical = vertical;
		}

		public HAlign Horizontal { get; set; }
		public VAlign Vertical { get; set; }

		public override string ToString()
		{
			return Horizontal.GetName<HAlign>().ToLowerInvariant() + ", " + Vertical.GetName<VAlign>().ToLowerInvariant();
		}

		public static implicit operator TextAlign(string value)
		{
			return Parse(value);
		}

		/// <summary>
		/// A single word selects a preset: left or top give Left/Top, right gives Right/Top, bottom
		/// gives Left/Bottom, and center centers both. Two comma-separated words set the horizontal
		/// value, then the vertical one. Any other count of parts yields Left/Top, as does an
		/// unknown single word. Case and surrounding spaces are ignored.
		/// </summary>
		public static TextAlign Parse(string value)
		{
			var split = value.Split(',');
			if (split.Length == 1)
			{
				switch (split[0].Trim().ToLowerInvariant())
				{
					case "left":
						return new TextAlign(HAlign.Left, VAlign.Top);
					case "top":
						return new TextAlign(HAlign.Left, VAlign.Top);
					case "right":
						return new TextAlign(HAlign.Right, VAlign.Top);
					case "bottom":
						return new TextAlign(HAlign.Left, VAlign.Bottom);
					case "center":
						return new TextAlign(HAlign.Center, VAlign.Center);
				}
			}
			else if (split.Length == 2)
			{
				// Starts from Left/Top so that an unrecognised word in either position keeps its
				// default; for example, "right, middle" gives Right/Top.
				var hAlign = new TextAlign(HAlign.Left, VAlign.Top);
				switch (split[0].Trim().ToLowerInvariant())
				{
					case "left":
						hAlign.Horizontal = HAlign.Left;
						break;
					case "right":
						hAlign.Horizontal = HAlign.Right;
						break;
					case "center":
						hAlign.Horizontal = HAlign.Center;
						break;
				}
				switch (split[1].Trim().ToLowerInvariant())
				{
					case "top":
						hAlign.Vertical = VAlign.Top;
						break;
					case "bottom":
						hAlign.Vertical = VAlign.Bottom;
						break;
					case "center":
						hAlign.Vertical = VAlign.Center;
						break;
				}
				return hAlign;
			}
			return new TextAlign(HAlign.Left, VAlign.Top);
		}

		/// <summary>
		/// Each preset returns a new instance, so changing its properties does not affect later
		/// reads of the preset.
		/// </summary>
		public static TextAlign TopLeft => new TextAlign(HAlign.Left, VAlign.Top);
		public static TextAlign TopRight => new TextAlign(HAlign.Right, VAlign.Top);
		public static TextAlign BottomLeft => new TextAlign(HAlign.Left, VAlign.Bottom);
		public static TextAlign BottomRight => new TextAlign(HAlign.Right, VAlign.Bottom);
		public static TextAlign Center => new TextAlign(HAlign.Center, VAlign.Center);
		public static TextAlign center => Center;
	}
}

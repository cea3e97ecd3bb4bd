/*
 * A widget that fills its screen rectangle with one colour per corner. From Lua it can be coloured
 * either with a single packed colour or with four corner colours.
 */
using System.Runtime.CompilerServices;
using Luna;

namespace Brivizo.Gui
{
	[LuaClass(true)]
	[DefaultMemberReflectability(MemberReflectability.Internal)]
	[Widget("Rectangle")]
	public class RectangleWidget : Widget
	{
		private Colors colors;

		[LuaExport(null)]
		public RectangleWidget(IWidget parent) : base(parent)
		{
			this.colors = Color.Black;
		}

		/// <summary>
		/// Draws after the base render, and opens and closes its own batch on the shared sprite
		/// batch.
		/// </summary>
		public override void Render(object context)
		{
			base.Render(context);
			var sb = WidgetManager.SpriteBatch;
			sb.Begin(BatchSortMode.None, TextureFilter.Linear, TextureWrap.Repeat, null);
			sb.DrawRectangle(new RectangleF(ScreenPos, Size), colors, 0f);
			sb.End();
		}

		[LuaExport("setColors")]
		public void SetColors(uint topLeft, uint topRight, uint bottomLeft, uint bottomRight)
		{
			this.colors = new Colors(topLeft, topRight, bottomLeft, bottomRight);
			this.colors.Premultiply();
		}

		public Color Color
		{
			get
			{
				return colors[0];
			}
			set
			{
				colors = value;
			}
		}

		[LuaExport("color")]
		public uint ColorInt
		{
			get
			{
				// Reports only the first corner's colour.
				return (uint)colors[0].Packed;
			}
			set
			{
				colors = new Color(value).Premultiply();
			}
		}

		[LuaExport("colors")]
		public Colors Colors
		{
			get
			{
				return colors;
			}
			set
			{
				colors = value;
			}
		}
	}
}

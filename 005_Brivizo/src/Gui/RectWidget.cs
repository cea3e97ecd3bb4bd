namespace Brivizo.Gui
{
	/// <summary>
	/// A rectangle filled with a colour per corner, times the widget's Color; transparent until
	/// Colors is set.
	/// </summary>
	public class RectWidget : Widget
	{
		public RectWidget(IWidget parent) : base(parent)
		{
			this.Colors = Color.TransparentBlack;
		}

		public Colors Colors { get; set; }

		public override void RenderSelf(IGuiContext context)
		{
			base.RenderSelf(context);
			var c = Colors;
			SpriteBatch.DrawRectangle(DrawBounds, new Colors(c.TopLeft * Color, c.TopRight * Color, c.BottomLeft * Color, c.BottomRight * Color));
		}
	}
}

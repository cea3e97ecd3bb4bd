namespace Brivizo.Gui
{
	/// <summary>
	/// The screen area a widget took input in when it was last rendered.
	/// </summary>
	public class InputZone
	{
		public readonly IWidget Widget;
		public RectangleF Area;

		public InputZone(IWidget widget)
		{
			this.Widget = widget;
		}
	}
}

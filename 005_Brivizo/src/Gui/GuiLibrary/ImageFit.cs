namespace Brivizo.GuiLibrary
{
	/// <summary>
	/// How an Image draws its texture: stretched over the widget, or at the texture's own size from
	/// the widget's top left corner.
	/// </summary>
	public enum ImageFit
	{
		stretch,
		none
	}
}

namespace Brivizo
{
	/// <summary>
	/// The byte order of a canvas pixel in memory. Canvases hold RGBA.
	/// </summary>
	public enum CanvasPixelDataInternalLayout
	{
		RGBA,
		BGRA,
	}
}

namespace Brivizo
{
	/// <summary>
	/// The depth buffer of a render target.
	/// </summary>
	public enum DepthPrecision
	{
		Bpp16,
	}
}

namespace Brivizo
{
	/// <summary>
	/// Normal waits for every vertical blank; Adaptive lets a late frame swap at once, where the
	/// driver supports it.
	/// </summary>
	public enum VSyncStyle
	{
		Normal,
		Adaptive,
	}
}

using System;

namespace Brivizo
{
	/// <summary>
	/// How texture coordinates outside 0 to 1 are sampled: repeated, or clamped to the edge on the
	/// axes whose flag is set.
	/// </summary>
	[Flags]
	public enum TextureWrap
	{
		Repeat = 0,
		ClampS = 1,
		ClampT = 2,
		Clamp = ClampS | ClampT,
		ClampBoth = Clamp,
		ClampToEdge = Clamp,
	}
}

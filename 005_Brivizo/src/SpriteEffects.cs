using System;

namespace Brivizo
{
	/// <summary>
	/// Mirror swaps the texture left to right, Flip swaps it top to bottom.
	/// </summary>
	[Flags]
	public enum SpriteEffects
	{
		None = 0,
		Mirror = 1,
		Flip = 2,

		MirrorX = Mirror,
		FlipX = Mirror,
		FlipHorizontal = Mirror,
		FlipHorizontally = Mirror,
		MirrorY = Flip,
		FlipY = Flip,
		FlipVertical = Flip,
		FlipVertically = Flip,
	}
}

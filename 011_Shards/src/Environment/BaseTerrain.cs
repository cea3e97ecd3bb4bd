using System;

namespace Shards.Environment
{
	/// <summary>
	/// Marked Flags, but the values are sequential (0 to 5), so combining them gives other members.
	/// </summary>
	[Flags]
	public enum BaseTerrain
	{
		Void,
		Stone,
		Dirt,
		Grass,
		Sand,
		Snow,

		/// <summary>
		/// The renderer's name for Void.
		/// </summary>
		Blank = Void
	}
}

/*
 * Byte-backed wall kinds: None at zero, then Wall and Light.
 */
using System.Diagnostics.CodeAnalysis;

namespace LD32.Editing
{
	[SuppressMessage("Microsoft.Naming", "CA1717:OnlyFlagsEnumsShouldHavePluralNames")]
	public enum WallType : byte
	{
		None = 0,
		Wall = 1,
		Light = 2,
	}
}

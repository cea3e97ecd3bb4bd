/*
 * Pillar kinds: None at zero, then Pillar and Shrub.
 */
using System.Diagnostics.CodeAnalysis;
namespace LD32.Editing
{
	[SuppressMessage("Microsoft.Naming", "CA1717:OnlyFlagsEnumsShouldHavePluralNames")]
	public enum PillarType
	{
		None = 0,
		Pillar = 1,
		Shrub = 2,
	}
}

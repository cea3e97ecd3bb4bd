/*
 * Reference point that a seek offset is measured from: the start, the current position or the end.
 */
using System.Runtime.CompilerServices;

namespace Brivizo
{
	[PreserveMemberCase]
	public enum SeekOrigin
	{
		Begin,
		Current,
		End
	}
}

/*
 * Flags enum: All is zero, and Player and Guest are separate bits.
 */
using System;

namespace LD32
{
	[Flags]
	public enum BlockType
	{
		All = 0,
		Player = 1,
		Guest = 2
	}
}

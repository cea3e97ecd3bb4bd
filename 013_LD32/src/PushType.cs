/*
 * Flags enum: Left, Right, Up, Down, Player and Guest bits, with All as zero.
 */
using System;

namespace LD32
{
	[Flags]
	public enum PushType
	{
		All = 0,
		Left = 1,
		Right = 2,
		Up = 4,
		Down = 8,
		Player = 16,
		Guest = 32
	}
}

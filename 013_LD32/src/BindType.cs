/*
 * Enumerates bindable actions 0 to 8, with Gamepad as a separate high bit.
 */
using System;

namespace LD32
{
	[Flags]
	public enum BindType
	{
		MoveDown = 0,
		MoveUp = 1,
		MoveLeft = 2,
		MoveRight = 3,
		Reset = 4,
		Undo = 5,
		Confirm = 6,
		Cancel = 7,
		Diagram = 8,

		Gamepad = 0x40000000,
	}
}

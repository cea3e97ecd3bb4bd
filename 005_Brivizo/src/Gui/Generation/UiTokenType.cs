/*
 * Lists UI generation token kinds: twelve position and size references to the parent or previous
 * element, then six content kinds.
 */
using System;
using System.Runtime.CompilerServices;

namespace Brivizo.Gui.Generation
{
	[PreserveMemberCase]
    public enum UiTokenType : int
    {
		ParentX,
		ParentY,
		ParentRight,
		ParentBottom,
		ParentWidth,
		ParentHeight,
		PrevX,
		PrevY,
		PrevRight,
		PrevBottom,
		PrevWidth,
		PrevHeight,
        Lua,
        RawString,
        Color,
        MultiColor,
        String,
        Value
    }
}

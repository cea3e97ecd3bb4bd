using System;

namespace Brivizo.Gui
{
	/// <summary>
	/// Marks the static class of a GUI assembly whose public static Main(context) builds the GUI.
	/// GuiLoader calls it with its context.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
	public class GuiEntryPointAttribute : Attribute
	{
	}
}

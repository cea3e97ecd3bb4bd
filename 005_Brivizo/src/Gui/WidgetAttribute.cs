using System;

namespace Brivizo.Gui
{
	/// <summary>
	/// Marks a class as a widget type of the engine's library.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
	public class WidgetAttribute : Attribute
	{
	}
}

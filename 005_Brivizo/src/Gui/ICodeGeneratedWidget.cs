using System;

namespace Brivizo.Gui
{
	/// <summary>
	/// A widget that code generated from a layout can place: the layout's class registers a
	/// callback on each child that sets the child's properties while it is laid out, and one that
	/// runs while it is rendered.
	/// </summary>
	public interface ICodeGeneratedWidget
	{
		void AddLayoutCallback(DelegateWrapper<Action<IGuiContext>> callback);
		void AddRenderCallback(DelegateWrapper<Action<IGuiContext>> callback);
	}
}

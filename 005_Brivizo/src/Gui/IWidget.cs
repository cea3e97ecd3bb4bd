using Brivizo.Gui.FlowLang;

namespace Brivizo.Gui
{
	/// <summary>
	/// A node of the widget tree. Its parent is fixed when it is made; a widget at the top of the
	/// tree gets the manager it is added to, and its children reach that manager through it.
	/// </summary>
	public interface IWidget
	{
		IWidget Parent { get; }
		IWidgetManager Manager { get; set; }
		ChildCollection Children { get; }
		void AddChild(string name, IWidget child);

		/// <summary>
		/// The top left corner on screen: the parent's plus the widget's own position.
		/// </summary>
		Vector2 ScreenPos { get; }
		bool Visible { get; set; }

		/// <summary>
		/// The flow whose view this widget is.
		/// </summary>
		FlowState State { get; set; }
		/// <summary>
		/// The flow is about to leave this view; setting PreventDefault keeps it.
		/// </summary>
		void StateViewChange(FlowEvent e);
		/// <summary>
		/// The flow has shown this view.
		/// </summary>
		void StateViewEnter(FlowEvent e);

		void Layout(IGuiContext context);
		void ConfirmZone(IGuiContext context);
		void BeginRender(IGuiContext context);
		void Render(IGuiContext context);
		void PostRender(IGuiContext context);
	}
}

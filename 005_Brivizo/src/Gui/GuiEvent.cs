namespace Brivizo.Gui
{
	/// <summary>
	/// A mouse or key event as a widget gets it, at a position relative to the widget. A handler
	/// sets PreventDefault to keep the widget's own behaviour from running.
	/// </summary>
	public class GuiEvent
	{
		public bool PreventDefault { get; set; }
		public GuiButton Button { get; set; }
		public double X { get; set; }
		public double Y { get; set; }
	}

	/// <summary>
	/// The button of a GuiEvent.
	/// </summary>
	public class GuiButton
	{
		public ButtonTypes Type { get; set; }
	}

	public enum ButtonTypes
	{
		MouseLeft
	}

	/// <summary>
	/// A key a focused widget is asked to keep for itself.
	/// </summary>
	public class KeyCaptureEvent
	{
		public Key VirtualKey { get; set; }
	}

	public delegate bool CaptureKeyHandler(IWidget sender, KeyCaptureEvent e);
	public delegate void KeyEventHandler(IWidget sender, GuiEvent e);
	public delegate void MouseButtonHandler(IWidget sender, GuiEvent e);
	/// <summary>
	/// Returns the text to copy, or null to leave the clipboard to the widget.
	/// </summary>
	public delegate string CopyHandler(IWidget sender, bool cut);
	public delegate void FocusChangeHandler(IWidget sender, bool focused);
}

namespace Brivizo
{
	/// <summary>
	/// One mouse button's state on this and the previous frame.
	/// </summary>
	public class MouseButton
	{
		public readonly MouseButtons Type;
		public KeyState State;
		public KeyState LastState;

		public MouseButton(MouseButtons button)
		{
			this.Type = button;
		}
	}
}

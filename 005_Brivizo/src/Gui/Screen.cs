namespace Brivizo.Gui
{
	/// <summary>
	/// The area the GUI draws into: the viewport of the current graphics device, or nothing before
	/// there is one. Layouts place widgets against it.
	/// </summary>
	public static class Screen
	{
		public static double X { get { return 0; } }
		public static double Y { get { return 0; } }

		public static double Width
		{
			get { return GraphicsDevice.Current != null ? GraphicsDevice.Current.Viewport.Width : 0; }
		}

		public static double Height
		{
			get { return GraphicsDevice.Current != null ? GraphicsDevice.Current.Viewport.Height : 0; }
		}

		public static double Right { get { return X + Width; } }
		public static double Bottom { get { return Y + Height; } }
	}
}

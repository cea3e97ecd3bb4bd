namespace Brivizo
{
	/// <summary>
	/// An integer width and height.
	/// </summary>
	public struct Size
	{
		public int Width, Height;

		public Size(int width, int height)
		{
			Width = width;
			Height = height;
		}

		public override string ToString()
		{
			return string.Format("{{Width:{0} Height:{1}}}", Width, Height);
		}
	}
}

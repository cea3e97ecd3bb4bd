namespace Brivizo
{
	/// <summary>
	/// A width and height with double values.
	/// </summary>
	public struct SizeF
	{
		public double Width, Height;

		public SizeF(double width, double height)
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

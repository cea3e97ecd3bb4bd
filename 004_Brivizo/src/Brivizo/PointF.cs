namespace Brivizo
{
	/// <summary>
	/// A position with double coordinates.
	/// </summary>
	public struct PointF
	{
		public double X, Y;

		public PointF(double x, double y)
		{
			X = x;
			Y = y;
		}

		public static readonly PointF Zero = new PointF(0, 0);

		public override string ToString()
		{
			return string.Format("{{X:{0} Y:{1}}}", X, Y);
		}
	}
}

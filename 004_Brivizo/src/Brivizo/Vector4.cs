namespace Brivizo
{
	/// <summary>
	/// A four-component vector, as shader parameters take it.
	/// </summary>
	public struct Vector4
	{
		public double X, Y, Z, W;

		public Vector4(double x, double y, double z, double w)
		{
			X = x;
			Y = y;
			Z = z;
			W = w;
		}

		public override string ToString()
		{
			return string.Format("{{X:{0} Y:{1} Z:{2} W:{3}}}", X, Y, Z, W);
		}
	}
}

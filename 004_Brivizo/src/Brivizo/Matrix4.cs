using System;

namespace Brivizo
{
	/// <summary>
	/// A 4x4 matrix for row vectors: a point (x, y, z, 1) is multiplied on the left.
	/// </summary>
	public struct Matrix4
	{
		public double M11, M12, M13, M14;
		public double M21, M22, M23, M24;
		public double M31, M32, M33, M34;
		public double M41, M42, M43, M44;

		public static readonly Matrix4 Identity = new Matrix4 { M11 = 1, M22 = 1, M33 = 1, M44 = 1 };

		/// <summary>
		/// Turns counter-clockwise about the Z axis by the angle in radians.
		/// </summary>
		public static Matrix4 CreateRotationZ(float angle)
		{
			var cos = Math.Cos(angle);
			var sin = Math.Sin(angle);
			var result = Identity;
			result.M11 = cos;
			result.M12 = sin;
			result.M21 = -sin;
			result.M22 = cos;
			return result;
		}

		/// <summary>
		/// Turns about the given axis (normalised here) by the angle in radians.
		/// </summary>
		public static Matrix4 CreateFromAxisAngle(Vector3 axis, float angle)
		{
			axis = axis.Normalize();
			double x = axis.X, y = axis.Y, z = axis.Z;
			var cos = Math.Cos(-angle);
			var sin = Math.Sin(-angle);
			var t = 1.0 - cos;
			var result = Identity;
			result.M11 = t * x * x + cos;
			result.M12 = t * x * y - sin * z;
			result.M13 = t * x * z + sin * y;
			result.M21 = t * x * y + sin * z;
			result.M22 = t * y * y + cos;
			result.M23 = t * y * z - sin * x;
			result.M31 = t * x * z - sin * y;
			result.M32 = t * y * z + sin * x;
			result.M33 = t * z * z + cos;
			return result;
		}
	}
}

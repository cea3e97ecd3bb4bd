using Brivizo.OpenGL.WebGL;

namespace Brivizo
{
	/// <summary>
	/// The channel type of a floating-point render target; the values are the GL types.
	/// </summary>
	public enum FloatType
	{
		Float = GL.FLOAT,
		HalfFloat = GL.HALF_FLOAT,
	}
}

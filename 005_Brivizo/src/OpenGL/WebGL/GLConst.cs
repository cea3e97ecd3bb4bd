namespace Brivizo.OpenGL.WebGL
{
	/// <summary>
	/// Buffer targets under their own class name; the values are those of GL.
	/// </summary>
	public static class GLConst
	{
		public const int ARRAY_BUFFER = GL.ARRAY_BUFFER;
		public const int ELEMENT_ARRAY_BUFFER = GL.ELEMENT_ARRAY_BUFFER;
	}
}

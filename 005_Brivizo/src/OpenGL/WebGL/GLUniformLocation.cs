namespace Brivizo.OpenGL.WebGL
{
	/// <summary>
	/// A uniform location of a linked program. GL.GetUniformLocation gives null for a name the
	/// program does not use, and the GL.Uniform calls ignore a null location.
	/// </summary>
	public class GLUniformLocation
	{
		public readonly int Location;

		public GLUniformLocation(int location)
		{
			Location = location;
		}
	}
}

namespace Brivizo.OpenGL.WebGL
{
	/// <summary>
	/// A GL shader object name, as GL creates it. Handles compare by reference; null stands for name 0.
	/// </summary>
	public class GLShader
	{
		public readonly uint Id;

		public GLShader(uint id)
		{
			Id = id;
		}
	}
}

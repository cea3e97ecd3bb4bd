namespace Brivizo.OpenGL.WebGL
{
	/// <summary>
	/// A GL program object name, as GL creates it. Handles compare by reference; null stands for name 0.
	/// </summary>
	public class GLProgram
	{
		public readonly uint Id;

		public GLProgram(uint id)
		{
			Id = id;
		}
	}
}

namespace Brivizo.OpenGL.WebGL
{
	/// <summary>
	/// A GL renderbuffer name, as GL creates it. Handles compare by reference; null stands for name 0.
	/// </summary>
	public class GLRenderbuffer
	{
		public readonly uint Id;

		public GLRenderbuffer(uint id)
		{
			Id = id;
		}
	}
}

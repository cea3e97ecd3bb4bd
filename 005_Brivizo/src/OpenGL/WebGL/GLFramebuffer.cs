namespace Brivizo.OpenGL.WebGL
{
	/// <summary>
	/// A GL framebuffer name, as GL creates it. Handles compare by reference; null stands for name 0.
	/// </summary>
	public class GLFramebuffer
	{
		public readonly uint Id;

		public GLFramebuffer(uint id)
		{
			Id = id;
		}
	}
}

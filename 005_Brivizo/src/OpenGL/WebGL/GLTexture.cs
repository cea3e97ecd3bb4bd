namespace Brivizo.OpenGL.WebGL
{
	/// <summary>
	/// A GL texture name, as GL creates it. Handles compare by reference; null stands for name 0.
	/// </summary>
	public class GLTexture
	{
		public readonly uint Id;

		public GLTexture(uint id)
		{
			Id = id;
		}
	}
}

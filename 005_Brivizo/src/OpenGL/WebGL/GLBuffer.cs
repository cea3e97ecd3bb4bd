namespace Brivizo.OpenGL.WebGL
{
	/// <summary>
	/// A GL buffer name, as GL creates it. Handles compare by reference; null stands for name 0.
	/// </summary>
	public class GLBuffer
	{
		public readonly uint Id;

		public GLBuffer(uint id)
		{
			Id = id;
		}
	}
}

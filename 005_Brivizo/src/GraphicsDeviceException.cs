using System;

namespace Brivizo
{
	/// <summary>
	/// The GL driver failed or refused: a context, a shader, a program or a framebuffer.
	/// </summary>
	public class GraphicsDeviceException : Exception
	{
		public GraphicsDeviceException(string message) : base(message)
		{
		}
	}
}

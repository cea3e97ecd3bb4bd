using System;
using Brivizo.OpenGL.WebGL;

namespace Brivizo
{
	/// <summary>
	/// The buffers GraphicsDevice.Clear clears; the values are the GL clear bits.
	/// </summary>
	[Flags]
	public enum ClearOptions
	{
		Target = GL.COLOR_BUFFER_BIT,
		DepthBuffer = GL.DEPTH_BUFFER_BIT,
		Stencil = GL.STENCIL_BUFFER_BIT,
	}
}

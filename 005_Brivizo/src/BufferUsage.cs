using Brivizo.OpenGL.WebGL;

namespace Brivizo
{
	/// <summary>
	/// How often a GL buffer is written; the values are the GL usage hints.
	/// </summary>
	public enum BufferUsage
	{
		Static = GL.STATIC_DRAW,
		Stream = GL.STREAM_DRAW,
	}
}

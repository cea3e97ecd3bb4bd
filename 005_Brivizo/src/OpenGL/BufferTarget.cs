using Brivizo.OpenGL.WebGL;

namespace Brivizo.OpenGL
{
	/// <summary>
	/// The GL binding point of a buffer; the values are the GL targets.
	/// </summary>
	public enum BufferTarget
	{
		ArrayBuffer = GL.ARRAY_BUFFER,
		ElementArrayBuffer = GL.ELEMENT_ARRAY_BUFFER,
	}
}

using Brivizo.OpenGL.WebGL;

namespace Brivizo.Vertices
{
	/// <summary>
	/// The type of the components of a vertex attribute; the values are the GL types.
	/// </summary>
	public enum VertexElementType
	{
		Byte = GL.BYTE,
		UnsignedByte = GL.UNSIGNED_BYTE,
		Short = GL.SHORT,
		UnsignedShort = GL.UNSIGNED_SHORT,
		Float = GL.FLOAT,
	}
}

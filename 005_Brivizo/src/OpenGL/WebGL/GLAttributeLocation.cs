namespace Brivizo.OpenGL.WebGL
{
	/// <summary>
	/// A vertex attribute index of a linked program. GL.GetAttribLocation gives null for a name the
	/// program does not use.
	/// </summary>
	public class GLAttributeLocation
	{
		public readonly int Index;

		public GLAttributeLocation(int index)
		{
			Index = index;
		}
	}
}

using Brivizo.OpenGL.WebGL;

namespace Brivizo
{
	/// <summary>
	/// The attribute index of a shader parameter, usable wherever GL takes an attribute location.
	/// </summary>
	public class ShaderParamLocation : GLAttributeLocation
	{
		public ShaderParamLocation(int index) : base(index)
		{
		}
	}
}

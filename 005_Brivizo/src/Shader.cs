using Brivizo.OpenGL.WebGL;

namespace Brivizo
{
	/// <summary>
	/// A compiled vertex or fragment shader. Sources are written in GLSL 1.30 (in, out, texture, a
	/// declared fragment output); the version line that the device's context needs is put in front
	/// unless the source starts with its own.
	/// </summary>
	public class Shader
	{
		internal readonly GLShader Handle;

		public Shader(GraphicsDevice graphicsDevice, int type, string name, string source)
		{
			Name = name;
			Type = type;
			if (!source.StartsWith("#version"))
				source = graphicsDevice.ShaderVersion + source;
			Handle = GL.CreateShader(type);
			GL.ShaderSource(Handle, source);
			GL.CompileShader(Handle);
			if (GL.GetShaderParameter(Handle, GL.COMPILE_STATUS) == 0)
			{
				string log = GL.GetShaderInfoLog(Handle);
				GL.DeleteShader(Handle);
				throw new GraphicsDeviceException((type == GL.VERTEX_SHADER ? "Vertex" : "Fragment") + " shader '" + name + "' did not compile: " + log);
			}
		}

		public string Name { get; private set; }

		/// <summary>
		/// GL.VERTEX_SHADER or GL.FRAGMENT_SHADER.
		/// </summary>
		public int Type { get; private set; }
	}
}

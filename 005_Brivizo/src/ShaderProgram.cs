using System.Collections.Generic;
using Brivizo.OpenGL.WebGL;

namespace Brivizo
{
	/// <summary>
	/// A vertex and a fragment shader linked together. Uniforms and attributes are looked up by
	/// name once and kept.
	/// </summary>
	public class ShaderProgram
	{
		internal readonly GLProgram Program;
		Dictionary<string, ShaderParameter> uniforms = new Dictionary<string, ShaderParameter>();
		Dictionary<string, ShaderParameter> attributes = new Dictionary<string, ShaderParameter>();

		public ShaderProgram(string name, Shader vertexShader, Shader fragmentShader)
		{
			Name = name;
			Program = GL.CreateProgram();
			GL.AttachShader(Program, vertexShader.Handle);
			GL.AttachShader(Program, fragmentShader.Handle);
			GL.LinkProgram(Program);
			if (GL.GetProgramParameter(Program, GL.LINK_STATUS) == 0)
			{
				string log = GL.GetProgramInfoLog(Program);
				GL.DeleteProgram(Program);
				throw new GraphicsDeviceException("Shader program '" + name + "' did not link: " + log);
			}
		}

		public string Name { get; private set; }

		/// <summary>
		/// The uniform of that name; not valid when the program has no such active uniform.
		/// </summary>
		public ShaderParameter GetUniform(string name)
		{
			ShaderParameter parameter;
			if (!uniforms.TryGetValue(name, out parameter))
				uniforms[name] = parameter = new ShaderParameter(this, GL.GetUniformLocation(Program, name));
			return parameter;
		}

		/// <summary>
		/// The attribute of that name; not valid when the program has no such active attribute.
		/// </summary>
		public ShaderParameter GetAttribute(string name)
		{
			ShaderParameter parameter;
			if (!attributes.TryGetValue(name, out parameter))
			{
				var location = GL.GetAttribLocation(Program, name);
				attributes[name] = parameter = new ShaderParameter(location == null ? null : new ShaderParamLocation(location.Index));
			}
			return parameter;
		}

		/// <summary>
		/// The uniform of that name.
		/// </summary>
		public ShaderParameter this[string name]
		{
			get { return GetUniform(name); }
		}
	}
}

using Brivizo.OpenGL.WebGL;

namespace Brivizo
{
	/// <summary>
	/// A uniform or an attribute of a shader program, or a uniform of the same name in every program
	/// of an effect. A uniform is set on its program at once, which leaves that program in use.
	/// Setting a parameter the program does not have does nothing.
	/// </summary>
	public readonly struct ShaderParameter
	{
		readonly ShaderProgram program;
		readonly GLUniformLocation uniform;
		readonly ShaderParameter[] parameters;

		/// <summary>
		/// The index of an attribute; null for a uniform.
		/// </summary>
		public readonly ShaderParamLocation Location;

		internal ShaderParameter(ShaderProgram program, GLUniformLocation uniform)
		{
			this.program = program;
			this.uniform = uniform;
			this.parameters = null;
			this.Location = null;
		}

		internal ShaderParameter(ShaderParamLocation location)
		{
			this.program = null;
			this.uniform = null;
			this.parameters = null;
			this.Location = location;
		}

		internal ShaderParameter(ShaderParameter[] parameters)
		{
			this.program = null;
			this.uniform = null;
			this.parameters = parameters;
			this.Location = null;
		}

		public bool IsValid
		{
			get { return uniform != null || Location != null || (parameters != null && parameters.Length > 0); }
		}

		public void SetValue(float value)
		{
			if (parameters != null)
			{
				foreach (var parameter in parameters)
					parameter.SetValue(value);
			}
			else if (uniform != null)
			{
				GL.UseProgram(program.Program);
				GL.Uniform1f(uniform, value);
			}
		}

		public void SetValue(Vector3 value)
		{
			if (parameters != null)
			{
				foreach (var parameter in parameters)
					parameter.SetValue(value);
			}
			else if (uniform != null)
			{
				GL.UseProgram(program.Program);
				GL.Uniform3f(uniform, (float)value.X, (float)value.Y, (float)value.Z);
			}
		}

		public void SetValue(Vector4 value)
		{
			if (parameters != null)
			{
				foreach (var parameter in parameters)
					parameter.SetValue(value);
			}
			else if (uniform != null)
			{
				GL.UseProgram(program.Program);
				GL.Uniform4f(uniform, (float)value.X, (float)value.Y, (float)value.Z, (float)value.W);
			}
		}

		/// <summary>
		/// Sets a matrix for row vectors (as Matrix4 holds it) for the shader's column vectors.
		/// </summary>
		public void SetValue(Matrix4 m)
		{
			if (parameters != null)
			{
				foreach (var parameter in parameters)
					parameter.SetValue(m);
			}
			else if (uniform != null)
			{
				GL.UseProgram(program.Program);
				GL.UniformMatrix4fv(uniform, false, new float[] {
					(float)m.M11, (float)m.M12, (float)m.M13, (float)m.M14,
					(float)m.M21, (float)m.M22, (float)m.M23, (float)m.M24,
					(float)m.M31, (float)m.M32, (float)m.M33, (float)m.M34,
					(float)m.M41, (float)m.M42, (float)m.M43, (float)m.M44 });
			}
		}

		/// <summary>
		/// Points a sampler uniform at a texture unit.
		/// </summary>
		public void SetSampler(int unit)
		{
			if (parameters != null)
			{
				foreach (var parameter in parameters)
					parameter.SetSampler(unit);
			}
			else if (uniform != null)
			{
				GL.UseProgram(program.Program);
				GL.Uniform1i(uniform, unit);
			}
		}
	}
}

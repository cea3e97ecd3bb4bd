using System;
using System.Runtime.InteropServices;
using System.Text;
using Brivizo.Vertices;

namespace Brivizo.OpenGL.WebGL
{
	/// <summary>
	/// OpenGL under WebGL names, on the entry points FNAGLFunctions.Init loads. Objects are handle
	/// classes, and a null handle stands for GL name 0 (unbind, detach, or nothing to delete).
	/// Arrays are pinned for the length of a call only.
	/// </summary>
	public static unsafe partial class GL
	{
		internal static FNAGLFunctions Functions;

		/// <summary>
		/// ANGLE (ES on top of Direct3D) is available on Windows only.
		/// </summary>
		public static bool CanForceANGLE
		{
			get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
		}

		#region State

		public static int GetError()
		{
			return Functions.glGetError();
		}

		/// <summary>
		/// Reads every pending GL error. With logOnly they are written to the console, otherwise
		/// they are thrown as one InvalidOperationException.
		/// </summary>
		public static void ThrowErrors(bool logOnly)
		{
			string errors = null;
			int error;
			// GL keeps one flag per error kind, so a few reads empty them all.
			for (int i = 0; i < 8 && (error = Functions.glGetError()) != NO_ERROR; i++)
				errors = (errors == null ? "" : errors + ", ") + ErrorName(error);
			if (errors == null)
				return;
			if (logOnly)
				Console.WriteLine("GL error: " + errors);
			else
				throw new InvalidOperationException("GL error: " + errors);
		}

		static string ErrorName(int error)
		{
			switch (error)
			{
				case INVALID_ENUM: return "INVALID_ENUM";
				case INVALID_VALUE: return "INVALID_VALUE";
				case INVALID_OPERATION: return "INVALID_OPERATION";
				case OUT_OF_MEMORY: return "OUT_OF_MEMORY";
				case INVALID_FRAMEBUFFER_OPERATION: return "INVALID_FRAMEBUFFER_OPERATION";
				default: return "0x" + error.ToString("X4");
			}
		}

		public static string GetString(int name)
		{
			IntPtr str = Functions.glGetString(name);
			return str == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(str);
		}

		/// <summary>
		/// Reads the first value of an integer state.
		/// </summary>
		public static int GetParameter(GLGetParameterInt pname)
		{
			// Room for the four values of VIEWPORT and SCISSOR_BOX.
			int* values = stackalloc int[4];
			Functions.glGetIntegerv((int)pname, values);
			return values[0];
		}

		/// <summary>
		/// Reads an integer state of several values, such as VIEWPORT, into result.
		/// </summary>
		public static void GetParameter(GLGetParameterInt pname, int[] result)
		{
			if (result.Length < 4)
				throw new ArgumentException("The result needs room for four values.", "result");
			fixed (int* p = result)
				Functions.glGetIntegerv((int)pname, p);
		}

		public static void Enable(int cap) { Functions.glEnable(cap); }
		public static void Disable(int cap) { Functions.glDisable(cap); }
		public static void Viewport(int x, int y, int width, int height) { Functions.glViewport(x, y, width, height); }
		public static void Scissor(int x, int y, int width, int height) { Functions.glScissor(x, y, width, height); }
		public static void ClearColor(float r, float g, float b, float a) { Functions.glClearColor(r, g, b, a); }
		public static void Clear(int mask) { Functions.glClear(mask); }
		public static void BlendFunc(int sfactor, int dfactor) { Functions.glBlendFunc(sfactor, dfactor); }
		public static void BlendFuncSeparate(int srcRGB, int dstRGB, int srcAlpha, int dstAlpha) { Functions.glBlendFuncSeparate(srcRGB, dstRGB, srcAlpha, dstAlpha); }
		public static void BlendEquation(int mode) { Functions.glBlendEquation(mode); }
		public static void BlendEquationSeparate(int modeRGB, int modeAlpha) { Functions.glBlendEquationSeparate(modeRGB, modeAlpha); }
		public static void DepthFunc(int func) { Functions.glDepthFunc(func); }
		public static void DepthMask(bool flag) { Functions.glDepthMask(flag ? (byte)1 : (byte)0); }

		public static void ColorMask(bool red, bool green, bool blue, bool alpha)
		{
			Functions.glColorMask(red ? (byte)1 : (byte)0, green ? (byte)1 : (byte)0, blue ? (byte)1 : (byte)0, alpha ? (byte)1 : (byte)0);
		}

		public static void PixelStorei(int pname, int param) { Functions.glPixelStorei(pname, param); }
		public static void Flush() { Functions.glFlush(); }
		public static void Finish() { Functions.glFinish(); }

		#endregion

		#region Buffers

		public static GLBuffer CreateBuffer()
		{
			uint id;
			Functions.glGenBuffers(1, &id);
			return new GLBuffer(id);
		}

		public static void BindBuffer(int target, GLBuffer buffer)
		{
			Functions.glBindBuffer(target, buffer == null ? 0 : buffer.Id);
		}

		public static void DeleteBuffers(GLBuffer[] buffers)
		{
			uint* ids = stackalloc uint[buffers.Length];
			int n = 0;
			foreach (var buffer in buffers)
				if (buffer != null)
					ids[n++] = buffer.Id;
			Functions.glDeleteBuffers(n, ids);
		}

		/// <summary>
		/// Gives the bound buffer size bytes of undefined content.
		/// </summary>
		public static void BufferDataNull(int target, int size, int usage)
		{
			Functions.glBufferData(target, (IntPtr)size, null, usage);
		}

		public static void BufferData(int target, int size, IntPtr data, int usage)
		{
			Functions.glBufferData(target, (IntPtr)size, (void*)data, usage);
		}

		public static void BufferData(int target, float[] data, int usage)
		{
			fixed (float* p = data)
				Functions.glBufferData(target, (IntPtr)(data.Length * sizeof(float)), p, usage);
		}

		public static void BufferData(int target, ushort[] data, int usage)
		{
			fixed (ushort* p = data)
				Functions.glBufferData(target, (IntPtr)(data.Length * sizeof(ushort)), p, usage);
		}

		public static void BufferData(int target, uint[] data, int usage)
		{
			fixed (uint* p = data)
				Functions.glBufferData(target, (IntPtr)(data.Length * sizeof(uint)), p, usage);
		}

		public static void BufferData(int target, byte[] data, int usage)
		{
			fixed (byte* p = data)
				Functions.glBufferData(target, (IntPtr)data.Length, p, usage);
		}

		/// <summary>
		/// Writes size bytes from data to the bound buffer, starting at byte offset.
		/// </summary>
		public static void BufferSubData(int target, int offset, int size, IntPtr data)
		{
			Functions.glBufferSubData(target, (IntPtr)offset, (IntPtr)size, (void*)data);
		}

		/// <summary>
		/// Writes the first size bytes of data to the bound buffer, starting at byte offset.
		/// </summary>
		public static void BufferSubData(int target, int offset, int size, float[] data)
		{
			CheckSize(size, data.Length * sizeof(float));
			fixed (float* p = data)
				Functions.glBufferSubData(target, (IntPtr)offset, (IntPtr)size, p);
		}

		/// <inheritdoc cref="BufferSubData(int, int, int, float[])"/>
		public static void BufferSubData(int target, int offset, int size, ushort[] data)
		{
			CheckSize(size, data.Length * sizeof(ushort));
			fixed (ushort* p = data)
				Functions.glBufferSubData(target, (IntPtr)offset, (IntPtr)size, p);
		}

		/// <inheritdoc cref="BufferSubData(int, int, int, float[])"/>
		public static void BufferSubData(int target, int offset, int size, uint[] data)
		{
			CheckSize(size, data.Length * sizeof(uint));
			fixed (uint* p = data)
				Functions.glBufferSubData(target, (IntPtr)offset, (IntPtr)size, p);
		}

		/// <inheritdoc cref="BufferSubData(int, int, int, float[])"/>
		public static void BufferSubData(int target, int offset, int size, byte[] data)
		{
			CheckSize(size, data.Length);
			fixed (byte* p = data)
				Functions.glBufferSubData(target, (IntPtr)offset, (IntPtr)size, p);
		}

		/// <inheritdoc cref="BufferSubData(int, int, int, float[])"/>
		public static void BufferSubData(int target, int offset, int size, VertexBufferData data)
		{
			BufferSubData(target, offset, size, data.Data);
		}

		/// <inheritdoc cref="BufferSubData(int, int, int, float[])"/>
		public static void BufferSubData(int target, int offset, int size, IndexBufferData data)
		{
			if (data.Type == IndexBufferType.UInt16)
				BufferSubData(target, offset, size, data.UInt16Data);
			else
				BufferSubData(target, offset, size, data.UInt32Data);
		}

		/// <summary>
		/// GL reads size bytes from the pinned array, so they must lie inside it.
		/// </summary>
		static void CheckSize(int size, int available)
		{
			if (size < 0 || size > available)
				throw new ArgumentOutOfRangeException("size", "The data holds " + available + " bytes, not " + size + ".");
		}

		#endregion

		#region Textures

		public static GLTexture CreateTexture()
		{
			uint id;
			Functions.glGenTextures(1, &id);
			return new GLTexture(id);
		}

		public static void DeleteTexture(GLTexture texture)
		{
			if (texture == null)
				return;
			uint id = texture.Id;
			Functions.glDeleteTextures(1, &id);
		}

		public static void ActiveTexture(int texture) { Functions.glActiveTexture(texture); }

		public static void BindTexture(int target, GLTexture texture)
		{
			Functions.glBindTexture(target, texture == null ? 0 : texture.Id);
		}

		public static void TexParameter(int target, int pname, int param) { Functions.glTexParameteri(target, pname, param); }

		/// <summary>
		/// Null pixels allocate the level without content.
		/// </summary>
		public static void TexImage2D(int target, int level, int internalFormat, int width, int height, int border, int format, int type, byte[] pixels)
		{
			fixed (byte* p = pixels)
				Functions.glTexImage2D(target, level, internalFormat, width, height, border, format, type, p);
		}

		public static void TexImage2D(int target, int level, int internalFormat, int width, int height, int border, int format, int type, IntPtr pixels)
		{
			Functions.glTexImage2D(target, level, internalFormat, width, height, border, format, type, (void*)pixels);
		}

		public static void TexSubImage2D(int target, int level, int x, int y, int width, int height, int format, int type, byte[] pixels)
		{
			fixed (byte* p = pixels)
				Functions.glTexSubImage2D(target, level, x, y, width, height, format, type, p);
		}

		public static void TexSubImage2D(int target, int level, int x, int y, int width, int height, int format, int type, IntPtr pixels)
		{
			Functions.glTexSubImage2D(target, level, x, y, width, height, format, type, (void*)pixels);
		}

		public static void GenerateMipmap(int target) { Functions.glGenerateMipmap(target); }

		#endregion

		#region Framebuffers

		public static GLFramebuffer CreateFramebuffer()
		{
			uint id;
			Functions.glGenFramebuffers(1, &id);
			return new GLFramebuffer(id);
		}

		public static void DeleteFramebuffer(GLFramebuffer framebuffer)
		{
			if (framebuffer == null)
				return;
			uint id = framebuffer.Id;
			Functions.glDeleteFramebuffers(1, &id);
		}

		public static void BindFramebuffer(int target, GLFramebuffer framebuffer)
		{
			Functions.glBindFramebuffer(target, framebuffer == null ? 0 : framebuffer.Id);
		}

		public static void FramebufferTexture2D(int target, int attachment, int texTarget, GLTexture texture, int level = 0)
		{
			Functions.glFramebufferTexture2D(target, attachment, texTarget, texture == null ? 0 : texture.Id, level);
		}

		public static int CheckFramebufferStatus(int target) { return Functions.glCheckFramebufferStatus(target); }

		public static void DrawBuffers(int[] buffers)
		{
			fixed (int* p = buffers)
				Functions.glDrawBuffers(buffers.Length, p);
		}

		/// <summary>
		/// Reads pixels of the bound read framebuffer into pixels, bottom row first.
		/// </summary>
		public static void ReadPixels(int x, int y, int width, int height, int format, int type, byte[] pixels)
		{
			fixed (byte* p = pixels)
				Functions.glReadPixels(x, y, width, height, format, type, p);
		}

		public static GLRenderbuffer CreateRenderbuffer()
		{
			uint id;
			Functions.glGenRenderbuffers(1, &id);
			return new GLRenderbuffer(id);
		}

		public static void DeleteRenderbuffer(GLRenderbuffer renderbuffer)
		{
			if (renderbuffer == null)
				return;
			uint id = renderbuffer.Id;
			Functions.glDeleteRenderbuffers(1, &id);
		}

		public static void BindRenderbuffer(int target, GLRenderbuffer renderbuffer)
		{
			Functions.glBindRenderbuffer(target, renderbuffer == null ? 0 : renderbuffer.Id);
		}

		public static void RenderbufferStorage(int target, int internalFormat, int width, int height)
		{
			Functions.glRenderbufferStorage(target, internalFormat, width, height);
		}

		public static void FramebufferRenderbuffer(int target, int attachment, int renderbufferTarget, GLRenderbuffer renderbuffer)
		{
			Functions.glFramebufferRenderbuffer(target, attachment, renderbufferTarget, renderbuffer == null ? 0 : renderbuffer.Id);
		}

		#endregion

		#region Shaders and programs

		public static GLShader CreateShader(int type)
		{
			return new GLShader(Functions.glCreateShader(type));
		}

		public static void ShaderSource(GLShader shader, string source)
		{
			byte[] text = Encoding.UTF8.GetBytes(source);
			int length = text.Length;
			fixed (byte* p = text)
			{
				byte* str = p;
				Functions.glShaderSource(shader.Id, 1, &str, &length);
			}
		}

		public static void CompileShader(GLShader shader) { Functions.glCompileShader(shader.Id); }

		/// <summary>
		/// COMPILE_STATUS and DELETE_STATUS give 1 for true and 0 for false.
		/// </summary>
		public static int GetShaderParameter(GLShader shader, int pname)
		{
			int value = 0;
			Functions.glGetShaderiv(shader.Id, pname, &value);
			return value;
		}

		public static string GetShaderInfoLog(GLShader shader)
		{
			int size = GetShaderParameter(shader, INFO_LOG_LENGTH);
			var log = new byte[size + 1];
			int length = 0;
			fixed (byte* p = log)
				Functions.glGetShaderInfoLog(shader.Id, log.Length, &length, p);
			return Encoding.UTF8.GetString(log, 0, length);
		}

		public static void DeleteShader(GLShader shader)
		{
			if (shader != null)
				Functions.glDeleteShader(shader.Id);
		}

		public static GLProgram CreateProgram()
		{
			return new GLProgram(Functions.glCreateProgram());
		}

		public static void AttachShader(GLProgram program, GLShader shader) { Functions.glAttachShader(program.Id, shader.Id); }
		public static void LinkProgram(GLProgram program) { Functions.glLinkProgram(program.Id); }

		/// <summary>
		/// LINK_STATUS gives 1 for true and 0 for false; ACTIVE_UNIFORMS and ACTIVE_ATTRIBUTES give
		/// counts.
		/// </summary>
		public static int GetProgramParameter(GLProgram program, int pname)
		{
			int value = 0;
			Functions.glGetProgramiv(program.Id, pname, &value);
			return value;
		}

		public static string GetProgramInfoLog(GLProgram program)
		{
			int size = GetProgramParameter(program, INFO_LOG_LENGTH);
			var log = new byte[size + 1];
			int length = 0;
			fixed (byte* p = log)
				Functions.glGetProgramInfoLog(program.Id, log.Length, &length, p);
			return Encoding.UTF8.GetString(log, 0, length);
		}

		public static void UseProgram(GLProgram program)
		{
			Functions.glUseProgram(program == null ? 0 : program.Id);
		}

		public static void DeleteProgram(GLProgram program)
		{
			if (program != null)
				Functions.glDeleteProgram(program.Id);
		}

		/// <summary>
		/// Null when the program has no active attribute of that name.
		/// </summary>
		public static GLAttributeLocation GetAttribLocation(GLProgram program, string name)
		{
			int index = GetLocation(Functions.glGetAttribLocation, program, name);
			return index < 0 ? null : new GLAttributeLocation(index);
		}

		/// <summary>
		/// Null when the program has no active uniform of that name.
		/// </summary>
		public static GLUniformLocation GetUniformLocation(GLProgram program, string name)
		{
			int location = GetLocation(Functions.glGetUniformLocation, program, name);
			return location < 0 ? null : new GLUniformLocation(location);
		}

		static int GetLocation(FNAGLFunctions.GetLocationFunc function, GLProgram program, string name)
		{
			// A null-terminated copy of the name.
			byte[] text = new byte[Encoding.UTF8.GetByteCount(name) + 1];
			Encoding.UTF8.GetBytes(name, 0, name.Length, text, 0);
			fixed (byte* p = text)
				return function(program.Id, p);
		}

		// A null location is -1, which GL ignores.
		static int Location(GLUniformLocation location) { return location == null ? -1 : location.Location; }

		public static void Uniform1f(GLUniformLocation location, float x) { Functions.glUniform1f(Location(location), x); }
		public static void Uniform2f(GLUniformLocation location, float x, float y) { Functions.glUniform2f(Location(location), x, y); }
		public static void Uniform3f(GLUniformLocation location, float x, float y, float z) { Functions.glUniform3f(Location(location), x, y, z); }
		public static void Uniform4f(GLUniformLocation location, float x, float y, float z, float w) { Functions.glUniform4f(Location(location), x, y, z, w); }
		public static void Uniform1i(GLUniformLocation location, int x) { Functions.glUniform1i(Location(location), x); }

		/// <summary>
		/// Sets one 4x4 matrix per 16 values, column-major unless transpose is set.
		/// </summary>
		public static void UniformMatrix4fv(GLUniformLocation location, bool transpose, float[] value)
		{
			fixed (float* p = value)
				Functions.glUniformMatrix4fv(Location(location), value.Length / 16, transpose ? (byte)1 : (byte)0, p);
		}

		#endregion

		#region Vertex attributes and drawing

		/// <summary>
		/// Points the attribute at the bound array buffer, from byte offset on.
		/// </summary>
		public static void VertexAttribPointer(GLAttributeLocation location, int size, int type, bool normalized, int stride, int offset)
		{
			Functions.glVertexAttribPointer((uint)location.Index, size, type, normalized ? (byte)1 : (byte)0, stride, (IntPtr)offset);
		}

		public static void EnableVertexAttribArray(GLAttributeLocation location) { Functions.glEnableVertexAttribArray((uint)location.Index); }
		public static void DisableVertexAttribArray(GLAttributeLocation location) { Functions.glDisableVertexAttribArray((uint)location.Index); }

		/// <summary>
		/// Draws count indices of the bound element buffer, from byte offset on.
		/// </summary>
		public static void DrawElements(int mode, int count, int type, int offset)
		{
			Functions.glDrawElements(mode, count, type, (IntPtr)offset);
		}

		public static void DrawArrays(int mode, int first, int count) { Functions.glDrawArrays(mode, first, count); }

		#endregion
	}
}

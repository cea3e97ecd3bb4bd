/*
 * Binds each GL function the code uses to a delegate over the address SDL reports for it, then
 * installs the filled instance as GL.Functions so the static GL calls reach the driver. Init needs
 * a GL context current on the calling thread, because the addresses belong to that context; the
 * fields stay null until Init assigns them. A missing function throws out of Init before
 * GL.Functions is set, so GL keeps whatever functions it had. On a desktop core-profile context,
 * Init also creates and binds one vertex array object.
 */
using System;
using System.Runtime.InteropServices;

using SDL2;

using Brivizo.OpenGL.WebGL;

namespace Brivizo
{
	/// <summary>
	/// The GL entry points of the current SDL GL context, loaded through SDL_GL_GetProcAddress.
	/// Init loads them all and hands this instance to the static GL class, which calls through it.
	/// The delegates take only blittable arguments, so no call needs marshalling work.
	/// </summary>
	public unsafe class FNAGLFunctions
	{
		/// <summary>
		/// There is one delegate type per native signature, shared by every function with that
		/// argument list, so IntFunc serves glEnable, glClear and the other one-int calls.
		/// </summary>
		internal delegate void VoidFunc();
		internal delegate void IntFunc(int a);
		internal delegate void Int2Func(int a, int b);
		internal delegate void Int3Func(int a, int b, int c);
		internal delegate void Int4Func(int a, int b, int c, int d);
		internal delegate void UintFunc(uint a);
		internal delegate void Uint2Func(uint a, uint b);
		/// <summary>
		/// The target enum comes first, then an object name from a gen call; under GL rules, name 0
		/// unbinds.
		/// </summary>
		internal delegate void BindFunc(int target, uint id);
		/// <summary>
		/// A count and a pointer to that many object names: gen calls write the names, delete calls
		/// read them.
		/// </summary>
		internal delegate void NamesFunc(int n, uint* ids);
		internal delegate int GetErrorFunc();
		/// <summary>
		/// Returns a pointer to a null-terminated string owned by the driver, which the caller must
		/// not free.
		/// </summary>
		internal delegate IntPtr GetStringFunc(int name);
		internal delegate void GetIntegervFunc(int pname, int* data);
		/// <summary>
		/// Sizes and offsets are IntPtr because GL's size and offset types are pointer-sized.
		/// </summary>
		internal delegate void BufferDataFunc(int target, IntPtr size, void* data, int usage);
		internal delegate void BufferSubDataFunc(int target, IntPtr offset, IntPtr size, void* data);
		internal delegate void TexImage2DFunc(int target, int level, int internalFormat, int width, int height, int border, int format, int type, void* pixels);
		internal delegate void TexSubImage2DFunc(int target, int level, int x, int y, int width, int height, int format, int type, void* pixels);
		internal delegate void ReadPixelsFunc(int x, int y, int width, int height, int format, int type, void* pixels);
		internal delegate void FramebufferTexture2DFunc(int target, int attachment, int texTarget, uint texture, int level);
		internal delegate void FramebufferRenderbufferFunc(int target, int attachment, int renderbufferTarget, uint renderbuffer);
		internal delegate int CheckFramebufferStatusFunc(int target);
		internal delegate void DrawBuffersFunc(int n, int* buffers);
		internal delegate uint CreateShaderFunc(int type);
		internal delegate uint CreateProgramFunc();
		/// <summary>
		/// Takes an array of count pointers to source text plus optional lengths; GL treats a null
		/// lengths pointer as meaning null-terminated strings.
		/// </summary>
		internal delegate void ShaderSourceFunc(uint shader, int count, byte** strings, int* lengths);
		internal delegate void GetObjectivFunc(uint obj, int pname, int* param);
		/// <summary>
		/// Writes at most bufSize bytes of log into log, and the number of bytes written into
		/// length.
		/// </summary>
		internal delegate void GetInfoLogFunc(uint obj, int bufSize, int* length, byte* log);
		internal delegate int GetLocationFunc(uint program, byte* name);
		internal delegate void Uniform1fFunc(int location, float x);
		internal delegate void Uniform2fFunc(int location, float x, float y);
		internal delegate void Uniform3fFunc(int location, float x, float y, float z);
		internal delegate void Uniform4fFunc(int location, float x, float y, float z, float w);
		internal delegate void Uniform1iFunc(int location, int x);
		/// <summary>
		/// GL booleans travel as a byte, 0 for false and 1 for true.
		/// </summary>
		internal delegate void UniformMatrix4fvFunc(int location, int count, byte transpose, float* value);
		internal delegate void VertexAttribPointerFunc(uint index, int size, int type, byte normalized, int stride, IntPtr pointer);
		/// <summary>
		/// With an element buffer bound, indices is a byte offset into that buffer rather than an
		/// address.
		/// </summary>
		internal delegate void DrawElementsFunc(int mode, int count, int type, IntPtr indices);
		internal delegate void ClearColorFunc(float r, float g, float b, float a);
		internal delegate void ByteFunc(byte a);
		internal delegate void Byte4Func(byte r, byte g, byte b, byte a);

		/// <summary>
		/// The profile query and its core bit, used only by Init; GL's constant list does not carry
		/// them.
		/// </summary>
		const int CONTEXT_PROFILE_MASK = 0x9126;
		const int CONTEXT_CORE_PROFILE_BIT = 0x1;

		/// <summary>
		/// These are null until Init runs, and calling one earlier throws NullReferenceException.
		/// </summary>
		internal GetErrorFunc glGetError;
		internal GetStringFunc glGetString;
		internal GetIntegervFunc glGetIntegerv;
		/// <summary>
		/// Calls without arguments: glFlush submits queued commands, and glFinish also waits for
		/// them to complete.
		/// </summary>
		internal VoidFunc glFlush, glFinish;
		internal IntFunc glEnable, glDisable, glClear, glActiveTexture, glGenerateMipmap, glDepthFunc, glBlendEquation;
		internal Int2Func glBlendFunc, glBlendEquationSeparate, glPixelStorei;
		internal Int3Func glTexParameteri, glDrawArrays;
		internal Int4Func glBlendFuncSeparate, glViewport, glScissor, glRenderbufferStorage;
		internal ClearColorFunc glClearColor;
		internal ByteFunc glDepthMask;
		internal Byte4Func glColorMask;

		/// <summary>
		/// Gen and delete for each object kind share NamesFunc, so both are called with a count and
		/// an array of names.
		/// </summary>
		internal NamesFunc glGenBuffers, glDeleteBuffers, glGenTextures, glDeleteTextures;
		internal NamesFunc glGenFramebuffers, glDeleteFramebuffers, glGenRenderbuffers, glDeleteRenderbuffers;
		internal BindFunc glBindBuffer, glBindTexture, glBindFramebuffer, glBindRenderbuffer;
		internal BufferDataFunc glBufferData;
		internal BufferSubDataFunc glBufferSubData;
		internal TexImage2DFunc glTexImage2D;
		internal TexSubImage2DFunc glTexSubImage2D;
		internal ReadPixelsFunc glReadPixels;
		internal FramebufferTexture2DFunc glFramebufferTexture2D;
		internal FramebufferRenderbufferFunc glFramebufferRenderbuffer;
		internal CheckFramebufferStatusFunc glCheckFramebufferStatus;
		internal DrawBuffersFunc glDrawBuffers;

		internal CreateShaderFunc glCreateShader;
		internal CreateProgramFunc glCreateProgram;
		internal ShaderSourceFunc glShaderSource;
		internal UintFunc glCompileShader, glLinkProgram, glUseProgram, glDeleteShader, glDeleteProgram;
		internal Uint2Func glAttachShader;
		internal GetObjectivFunc glGetShaderiv, glGetProgramiv;
		internal GetInfoLogFunc glGetShaderInfoLog, glGetProgramInfoLog;
		internal GetLocationFunc glGetAttribLocation, glGetUniformLocation;
		internal Uniform1fFunc glUniform1f;
		internal Uniform2fFunc glUniform2f;
		internal Uniform3fFunc glUniform3f;
		internal Uniform4fFunc glUniform4f;
		internal Uniform1iFunc glUniform1i;
		internal UniformMatrix4fvFunc glUniformMatrix4fv;

		internal VertexAttribPointerFunc glVertexAttribPointer;
		internal UintFunc glEnableVertexAttribArray, glDisableVertexAttribArray;
		internal DrawElementsFunc glDrawElements;

		/// <summary>
		/// Loads every entry point from the context current on this thread and makes GL use them.
		/// A desktop core-profile context has no default vertex array object, so one is created
		/// and left bound; ES3 and compatibility contexts have their own.
		/// </summary>
		public void Init(bool useES3)
		{
			// The loads run in order and stop at the first missing name, leaving the earlier
			// fields assigned and the later ones null.
			Load("glGetError", out glGetError);
			Load("glGetString", out glGetString);
			Load("glGetIntegerv", out glGetIntegerv);
			Load("glFlush", out glFlush);
			Load("glFinish", out glFinish);
			Load("glEnable", out glEnable);
			Load("glDisable", out glDisable);
			Load("glClear", out glClear);
			Load("glActiveTexture", out glActiveTexture);
			Load("glGenerateMipmap", out glGenerateMipmap);
			Load("glDepthFunc", out glDepthFunc);
			Load("glBlendEquation", out glBlendEquation);
			Load("glBlendFunc", out glBlendFunc);
			Load("glBlendEquationSeparate", out glBlendEquationSeparate);
			Load("glPixelStorei", out glPixelStorei);
			Load("glTexParameteri", out glTexParameteri);
			Load("glDrawArrays", out glDrawArrays);
			Load("glBlendFuncSeparate", out glBlendFuncSeparate);
			Load("glViewport", out glViewport);
			Load("glScissor", out glScissor);
			Load("glRenderbufferStorage", out glRenderbufferStorage);
			Load("glClearColor", out glClearColor);
			Load("glDepthMask", out glDepthMask);
			Load("glColorMask", out glColorMask);

			Load("glGenBuffers", out glGenBuffers);
			Load("glDeleteBuffers", out glDeleteBuffers);
			Load("glGenTextures", out glGenTextures);
			Load("glDeleteTextures", out glDeleteTextures);
			Load("glGenFramebuffers", out glGenFramebuffers);
			Load("glDeleteFramebuffers", out glDeleteFramebuffers);
			Load("glGenRenderbuffers", out glGenRenderbuffers);
			Load("glDeleteRenderbuffers", out glDeleteRenderbuffers);
			Load("glBindBuffer", out glBindBuffer);
			Load("glBindTexture", out glBindTexture);
			Load("glBindFramebuffer", out glBindFramebuffer);
			Load("glBindRenderbuffer", out glBindRenderbuffer);
			Load("glBufferData", out glBufferData);
			Load("glBufferSubData", out glBufferSubData);
			Load("glTexImage2D", out glTexImage2D);
			Load("glTexSubImage2D", out glTexSubImage2D);
			Load("glReadPixels", out glReadPixels);
			Load("glFramebufferTexture2D", out glFramebufferTexture2D);
			Load("glFramebufferRenderbuffer", out glFramebufferRenderbuffer);
			Load("glCheckFramebufferStatus", out glCheckFramebufferStatus);
			Load("glDrawBuffers", out glDrawBuffers);

			Load("glCreateShader", out glCreateShader);
			Load("glCreateProgram", out glCreateProgram);
			Load("glShaderSource", out glShaderSource);
			Load("glCompileShader", out glCompileShader);
			Load("glLinkProgram", out glLinkProgram);
			Load("glUseProgram", out glUseProgram);
			Load("glDeleteShader", out glDeleteShader);
			Load("glDeleteProgram", out glDeleteProgram);
			Load("glAttachShader", out glAttachShader);
			Load("glGetShaderiv", out glGetShaderiv);
			Load("glGetProgramiv", out glGetProgramiv);
			Load("glGetShaderInfoLog", out glGetShaderInfoLog);
			Load("glGetProgramInfoLog", out glGetProgramInfoLog);
			Load("glGetAttribLocation", out glGetAttribLocation);
			Load("glGetUniformLocation", out glGetUniformLocation);
			Load("glUniform1f", out glUniform1f);
			Load("glUniform2f", out glUniform2f);
			Load("glUniform3f", out glUniform3f);
			Load("glUniform4f", out glUniform4f);
			Load("glUniform1i", out glUniform1i);
			Load("glUniformMatrix4fv", out glUniformMatrix4fv);

			Load("glVertexAttribPointer", out glVertexAttribPointer);
			Load("glEnableVertexAttribArray", out glEnableVertexAttribArray);
			Load("glDisableVertexAttribArray", out glDisableVertexAttribArray);
			Load("glDrawElements", out glDrawElements);

			// Only the desktop path asks about the profile; with useES3 set, no vertex array
			// object is made.
			if (!useES3)
			{
				int profile = 0;
				// profile is a local, so its address stays fixed for the call without pinning. It
				// stays 0 if the query fails, which reads as not core.
				glGetIntegerv(CONTEXT_PROFILE_MASK, &profile);
				// Contexts older than 3.2 reject the query; its error is cleared here.
				glGetError();
				if ((profile & CONTEXT_CORE_PROFILE_BIT) != 0)
				{
					// These are loaded only on this path and kept in locals, so contexts that
					// never need vertex arrays are not required to export them.
					NamesFunc glGenVertexArrays;
					UintFunc glBindVertexArray;
					Load("glGenVertexArrays", out glGenVertexArrays);
					Load("glBindVertexArray", out glBindVertexArray);
					uint vao;
					// The generated name is kept nowhere, so this class never deletes or rebinds
					// it.
					glGenVertexArrays(1, &vao);
					glBindVertexArray(vao);
				}
			}

			// Set last, so GL only ever receives an instance whose fields were all loaded.
			GL.Functions = this;
		}

		static void Load<T>(string name, out T function) where T : Delegate
		{
			// The name must match the driver's export exactly; SDL returns IntPtr.Zero when the
			// driver has none.
			IntPtr address = SDL.SDL_GL_GetProcAddress(name);
			if (address == IntPtr.Zero)
				throw new EntryPointNotFoundException("The OpenGL driver does not provide " + name + ".");
			// T must match the native signature, because GetDelegateForFunctionPointer does not
			// check the argument list against the driver.
			function = (T)Marshal.GetDelegateForFunctionPointer(address, typeof(T));
		}
	}
}

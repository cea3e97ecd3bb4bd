/*
 * Creates an OpenGL context through SDL on the given window, records which GL profile SDL reports,
 * and logs the driver's renderer, version and vendor strings. The glGetString entry point is
 * fetched by address before any string is read, and the function table is set up last, once the
 * ES3 flag is known. Requests to delete GL objects are queued, and the deletions only run when
 * FinalizeGLCalls drains the queue. SwapBuffers presents the window and Dispose deletes the
 * context.
 */
using System;

using SDL2;

using Brivizo.SafeMarshal;
using Brivizo.DotNet;
using Brivizo.OpenGL.WebGL;

namespace Brivizo {
	internal class FNAGraphicsDevice : IGraphicsDeviceProvider, IDisposable {
		public FNAGLFunctions GLFunctions;
		public FNAWindow Window;
		IntPtr glContext;

		bool useES3;
		bool useANGLE;
		bool useCoreProfile;

		const int GL_RENDERER = 0x1F01;
		const int GL_VERSION = 0x1F02;
		const int GL_VENDOR = 0x1F00;
		const int GL_EXTENSIONS = 0x1F03;

		/// <summary>
		/// The Finalize overloads fill this and FinalizeGLCalls empties it; the lock-free queue
		/// lets enqueues come from other threads while a drain runs.
		/// </summary>
		LockFreeQueue<Action> finalizers = new LockFreeQueue<Action>();

		delegate IntPtr GetString(int pname);
		GetString INTERNAL_glGetString;

		public FNAGraphicsDevice(FNAWindow window) {
			glContext = SDL.SDL_GL_CreateContext(window.Window.Handle);
			Window = window;

			int flags;
			// The profile mask is a bit set, and a profile counts as on only if all of its bits
			// are set in the value SDL reports.
			int ES3_FLAG = (int)SDL.SDL_GLprofile.SDL_GL_CONTEXT_PROFILE_ES;
			SDL.SDL_GL_GetAttribute(SDL.SDL_GLattr.SDL_GL_CONTEXT_PROFILE_MASK, out flags);
			useES3 = (flags & ES3_FLAG) == ES3_FLAG;

			int CORE_FLAG = (int)SDL.SDL_GLprofile.SDL_GL_CONTEXT_PROFILE_CORE;
			useCoreProfile = (flags & CORE_FLAG) == CORE_FLAG;

			// ANGLE is used only when the platform allows it and both environment variables are
			// exactly "1"; otherwise useANGLE stays false.
			if (	GL.CanForceANGLE &&
				Environment.GetEnvironmentVariable("FNA_OPENGL_FORCE_ES3") == "1" &&
				Environment.GetEnvironmentVariable("SDL_OPENGL_ES_DRIVER") == "1"
			) {
				useANGLE = true;
			}

			LoadGLGetString();
			string glVersionVersionString = glGetString(GL_VERSION);
			string glVendorString = glGetString(GL_VENDOR);
			string glRendererString = glGetString(GL_RENDERER);

			Console.WriteLine("IGLDevice: OpenGLDevice");
			Console.WriteLine("OpenGL Device: " + glRendererString);
			Console.WriteLine("OpenGL Driver: " + glVersionVersionString);
			Console.WriteLine("OpenGL Vendor: " + glVendorString);

			GLFunctions = new FNAGLFunctions();
			GLFunctions.Init(useES3);
		}

		void LoadGLGetString() {
			try {
				IntPtr glGetStringPtr = SDL.SDL_GL_GetProcAddress("glGetString");
				// Any failure to get or wrap the pointer is rethrown as a GraphicsDeviceException.
				INTERNAL_glGetString = (GetString)Marshal.GetDelegateForFunctionPointer(glGetStringPtr, typeof(GetString));
			} catch { throw new GraphicsDeviceException("GRAPHICS DRIVER IS EXTREMELY BROKEN!"); }
		}

		/// <summary>
		/// Reads the driver's null-terminated byte string, so LoadGLGetString must have run first.
		/// </summary>
		unsafe string glGetString(int pname) { return new string((sbyte*)INTERNAL_glGetString(pname)); }

		public void SwapBuffers() {
			SDL.SDL_GL_SwapWindow(Window.Window.Handle);
		}

		/// <summary>
		/// Runs queued deletions in queue order until the queue is empty; GL calls need this
		/// device's context current on the calling thread.
		/// </summary>
		public void FinalizeGLCalls() {
			while (!finalizers.IsEmpty) {
				var act = finalizers.Dequeue();
				act();
			}
		}
		public void Finalize(GLBuffer[] buffers) { finalizers.Enqueue(() => GL.DeleteBuffers(buffers)); }
		public void Finalize(GLTexture texture) { finalizers.Enqueue(() => GL.DeleteTexture(texture)); }
		public void Finalize(GLFramebuffer framebuffer) { finalizers.Enqueue(() => GL.DeleteFramebuffer(framebuffer)); }
		public void Finalize(GLRenderbuffer renderbuffer) { finalizers.Enqueue(() => GL.DeleteRenderbuffer(renderbuffer)); }
		public void Finalize(GLShader shader) { finalizers.Enqueue(() => GL.DeleteShader(shader)); }
		public void Finalize(GLProgram program) { finalizers.Enqueue(() => GL.DeleteProgram(program)); }

		public bool AdaptiveVsyncSupported {
			get {
				if (	SDL.SDL_GetPlatform().Equals("Mac OS X") ||
					SDL.SDL_GetPlatform().Equals("WinRT") ||
					Environment.GetEnvironmentVariable("FNA_OPENGL_DISABLE_LATESWAPTEAR") == "1"
				) 
					return false;
				else
					return true;
			}
		}

		public bool UseES3 { get { return useES3; } }
		public bool UseANGLE { get { return useANGLE; } }
		public bool UseCoreProfile { get { return useCoreProfile; } }

		/// <summary>
		/// Deletes the GL context, and with it every GL object made in it.
		/// </summary>
		public void Dispose() {
			SDL.SDL_GL_DeleteContext(glContext);
		}
	}
}

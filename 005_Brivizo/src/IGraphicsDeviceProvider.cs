using Brivizo.OpenGL.WebGL;

namespace Brivizo
{
	/// <summary>
	/// The platform side of a GraphicsDevice: its GL context, buffer swaps, and the deletes of GL
	/// objects that finalizers hand over to run on the thread that owns the context.
	/// </summary>
	internal interface IGraphicsDeviceProvider
	{
		void SwapBuffers();
		void FinalizeGLCalls();

		void Finalize(GLBuffer[] buffers);
		void Finalize(GLTexture texture);
		void Finalize(GLFramebuffer framebuffer);
		void Finalize(GLRenderbuffer renderbuffer);
		void Finalize(GLShader shader);
		void Finalize(GLProgram program);

		bool AdaptiveVsyncSupported { get; }
		bool UseES3 { get; }
		bool UseANGLE { get; }
		bool UseCoreProfile { get; }
	}
}

/*
 * A texture that can also be drawn into through its framebuffer, with color attachments tracked in
 * Attachments. SetAttachment wires a texture into a color slot and refreshes the draw-buffer list,
 * and Dispose releases attached textures along with the target.
 */
using System;
using Brivizo.OpenGL.WebGL;

namespace Brivizo {
	public class RenderTarget : Texture
	{
		public readonly RenderAttachments Attachments;
		private bool disposed = false;
		/// <summary>
		/// Without an explicit format, the target is RGBA with unsigned bytes and a 16-bit depth
		/// buffer.
		/// </summary>
		public RenderTarget(int width, int height, bool mipmapped = true)
			: base(width, height, true, mipmapped, GL.RGBA, GL.UNSIGNED_BYTE, DepthPrecision.Bpp16)
		{
			renderTarget = true;
			Attachments = new RenderAttachments(this);
		}

		public RenderTarget(int width, int height, bool stencilBuffer, bool mipmapped) : base(width, height, true, mipmapped, GL.RGBA, GL.UNSIGNED_BYTE, DepthPrecision.Bpp16, stencilBuffer)
		{
			renderTarget = true;
			Attachments = new RenderAttachments(this);
		}

		public RenderTarget(int width, int height, int dataFormat, int type, DepthPrecision depthBits, bool mipmapped = true)
			: base(width, height, true, mipmapped, dataFormat, type, depthBits)
		{
			Attachments = new RenderAttachments(this);
		}

		public RenderTarget(int width, int height, int dataFormat, FloatType type, DepthPrecision depthBits, bool mipmapped = true)
			: base(width, height, true, mipmapped, dataFormat, type, depthBits)
		{
			Attachments = new RenderAttachments(this);
		}

		public void SetAttachment(int index, Texture texture, TextureFilter filter = TextureFilter.Nearest)
		{
			// Slots map to COLOR_ATTACHMENT0 through COLOR_ATTACHMENT0 + 15.
			if (index < 0 || index > 15)
				throw new ArgumentOutOfRangeException("RenderTarget attachment indices range from 0 through 15");
			Attachments[index] = texture;
			GL.BindFramebuffer(GL.FRAMEBUFFER, framebuffer);
			GL.BindTexture(GL.TEXTURE_2D, (GLTexture)texture);
			var filterMode = GL.NEAREST;
			switch (filter)
			{
				case TextureFilter.Linear:
					filterMode = GL.LINEAR;
					break;
				default:
				case TextureFilter.Nearest:
					filterMode = GL.NEAREST;
					break;
			}
			GL.TexParameter(GL.TEXTURE_2D, GL.TEXTURE_MIN_FILTER, filterMode);
			GL.TexParameter(GL.TEXTURE_2D, GL.TEXTURE_MAG_FILTER, filterMode);
			GL.FramebufferTexture2D(GL.FRAMEBUFFER, GL.COLOR_ATTACHMENT0 + index, GL.TEXTURE_2D, (GLTexture)texture);
			// Draw buffers are reset to every slot now in Attachments, so fragment output reaches
			// all of them.
			GL.DrawBuffers(Attachments.GetIndices());
			GL.ThrowErrors(false);
			// Both bindings are cleared afterwards, so a framebuffer bound before this call is no
			// longer bound.
			GL.BindTexture(GL.TEXTURE_2D, null);
			GL.BindFramebuffer(GL.FRAMEBUFFER, null);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposed)
				return;
			if (disposing)
			{
				foreach (var item in Attachments)
				{
					// Slot 0 is skipped; every other attached texture is disposed with the target,
					// which therefore owns them.
					if (item.Key == 0)
						continue;
					item.Value.Dispose();
				}
			}
			disposed = true;
			base.Dispose(disposing);
		}

		public GLFramebuffer Framebuffer => framebuffer;

		public GLRenderbuffer Renderbuffer => renderbuffer;

		public bool StencilBuffer => stencilBuffer;

		public DepthPrecision DepthType => depthPrecision;
	}
}

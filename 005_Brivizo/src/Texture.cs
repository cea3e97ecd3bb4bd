using System;
using Brivizo.OpenGL.WebGL;

namespace Brivizo
{
	/// <summary>
	/// An image on the graphics device. Textures are made from a Canvas, whose pixels are sent to
	/// GL, or as the colour buffer of a RenderTarget. A texture whose canvas is kept can send a
	/// region of it again with UpdateRegion. A ContentManager loads one from an image file
	/// (LoadTexture); it has its size and pixels once Loaded.
	/// </summary>
	public class Texture : IDisposable, IAsset
	{
		GLTexture glTexture;
		Canvas canvas;
		bool premultiplyAlpha;
		bool mipmapped;
		GraphicsDevice graphicsDevice;
		bool disposed;

		protected bool renderTarget;
		protected GLFramebuffer framebuffer;
		protected GLRenderbuffer renderbuffer;
		protected bool stencilBuffer;
		protected DepthPrecision depthPrecision;

		/// <summary>
		/// Sends the canvas to the device. premultiplyAlpha multiplies each colour by its alpha on
		/// the way, as the device blends; mipmapped adds the smaller levels; disposeCanvas frees the
		/// canvas afterwards, otherwise the texture keeps it for UpdateRegion and GetPixelData.
		/// </summary>
		public Texture(Canvas canvas, bool premultiplyAlpha = true, bool mipmapped = false, bool disposeCanvas = true)
		{
			graphicsDevice = GraphicsDevice.Current;
			this.premultiplyAlpha = premultiplyAlpha;
			this.mipmapped = mipmapped;
			Upload(canvas, disposeCanvas);
		}

		/// <summary>
		/// A texture that a ContentManager loads.
		/// </summary>
		internal Texture()
		{
		}

		void Upload(Canvas canvas, bool disposeCanvas)
		{
			Width = canvas.Width;
			Height = canvas.Height;
			glTexture = GL.CreateTexture();
			GL.BindTexture(GL.TEXTURE_2D, glTexture);
			GL.TexImage2D(GL.TEXTURE_2D, 0, GL.RGBA, Width, Height, 0, GL.RGBA, GL.UNSIGNED_BYTE, GetPixels(canvas, new Rectangle(0, 0, Width, Height)));
			SetDefaultParameters();
			GL.BindTexture(GL.TEXTURE_2D, null);

			if (disposeCanvas)
				canvas.Dispose();
			else
				this.canvas = canvas;
			Loaded = true;
		}

		#region IAsset

		/// <summary>
		/// The decoded image of a file, which File.Load gives a loading texture.
		/// </summary>
		[LoadableFrom(FileType.Canvas)]
		class ImageFile : IFileResult
		{
			public readonly Canvas Canvas;

			public ImageFile(Canvas canvas)
			{
				Canvas = canvas;
			}
		}

		AssetLoadedHandler onLoad;

		/// <summary>
		/// Raised when the texture has loaded; a handler added to a texture already loaded is called
		/// at once, since a texture is often shared and was loaded before.
		/// </summary>
		public event AssetLoadedHandler OnLoad
		{
			add
			{
				onLoad += value;
				if (Loaded && value != null)
					value(this);
			}
			remove { onLoad -= value; }
		}

		public string Name { get; private set; }

		public bool Ready
		{
			get { return Loaded; }
		}

		/// <summary>
		/// Reads the image file on a loading thread and makes the texture when File hands it over,
		/// on the game's thread. args are premultiplyAlpha, mipmapped and disposeCanvas, as many as
		/// given (defaults true, false, true).
		/// </summary>
		public void Load(ContentManager content, string file, string name, params object[] args)
		{
			graphicsDevice = content.GraphicsDevice;
			Name = name;
			premultiplyAlpha = args.Length > 0 ? (bool)args[0] : true;
			mipmapped = args.Length > 1 && (bool)args[1];
			bool disposeCanvas = args.Length > 2 ? (bool)args[2] : true;
			File.Load<ImageFile>(file, result =>
			{
				Upload(((FileResult<ImageFile>)result).Value.Canvas, disposeCanvas);
				if (onLoad != null)
					onLoad(this);
			});
		}

		public void FinalizeContent()
		{
		}

		#endregion

		/// <summary>
		/// An empty texture of the given GL format and type; a render target also gets a framebuffer
		/// with this texture as its first colour attachment, and a depth (and stencil) buffer.
		/// </summary>
		protected Texture(int width, int height, bool isRenderTarget, bool mipmapped, int dataFormat, int type, DepthPrecision depthPrecision, bool stencilBuffer = false)
			: this(width, height, isRenderTarget, mipmapped, dataFormat, dataFormat, type, depthPrecision, stencilBuffer)
		{
		}

		protected Texture(int width, int height, bool isRenderTarget, bool mipmapped, int dataFormat, FloatType type, DepthPrecision depthPrecision)
			: this(width, height, isRenderTarget, mipmapped, type == FloatType.Float ? GL.RGBA32F : GL.RGBA16F, dataFormat, (int)type, depthPrecision, false)
		{
		}

		Texture(int width, int height, bool isRenderTarget, bool mipmapped, int internalFormat, int dataFormat, int type, DepthPrecision depthPrecision, bool stencilBuffer)
		{
			graphicsDevice = GraphicsDevice.Current;
			Width = width;
			Height = height;
			this.renderTarget = isRenderTarget;
			this.mipmapped = mipmapped;
			this.depthPrecision = depthPrecision;
			this.stencilBuffer = stencilBuffer;

			glTexture = GL.CreateTexture();
			GL.BindTexture(GL.TEXTURE_2D, glTexture);
			GL.TexImage2D(GL.TEXTURE_2D, 0, internalFormat, width, height, 0, dataFormat, type, IntPtr.Zero);
			SetDefaultParameters();
			GL.BindTexture(GL.TEXTURE_2D, null);

			if (isRenderTarget)
			{
				framebuffer = GL.CreateFramebuffer();
				GL.BindFramebuffer(GL.FRAMEBUFFER, framebuffer);
				GL.FramebufferTexture2D(GL.FRAMEBUFFER, GL.COLOR_ATTACHMENT0, GL.TEXTURE_2D, glTexture);
				renderbuffer = GL.CreateRenderbuffer();
				GL.BindRenderbuffer(GL.RENDERBUFFER, renderbuffer);
				GL.RenderbufferStorage(GL.RENDERBUFFER, stencilBuffer ? GL.DEPTH24_STENCIL8 : GL.DEPTH_COMPONENT16, width, height);
				GL.FramebufferRenderbuffer(GL.FRAMEBUFFER, stencilBuffer ? GL.DEPTH_STENCIL_ATTACHMENT : GL.DEPTH_ATTACHMENT, GL.RENDERBUFFER, renderbuffer);
				GL.BindRenderbuffer(GL.RENDERBUFFER, null);
				int status = GL.CheckFramebufferStatus(GL.FRAMEBUFFER);
				var current = graphicsDevice.RenderTarget;
				GL.BindFramebuffer(GL.FRAMEBUFFER, current == null ? null : current.Framebuffer);
				if (status != GL.FRAMEBUFFER_COMPLETE)
					throw new GraphicsDeviceException("The " + width + "x" + height + " render target is incomplete (status 0x" + status.ToString("X4") + ").");
			}
			Loaded = true;
		}

		void SetDefaultParameters()
		{
			GL.TexParameter(GL.TEXTURE_2D, GL.TEXTURE_MIN_FILTER, mipmapped ? GL.LINEAR_MIPMAP_LINEAR : GL.LINEAR);
			GL.TexParameter(GL.TEXTURE_2D, GL.TEXTURE_MAG_FILTER, GL.LINEAR);
			if (mipmapped)
				GL.GenerateMipmap(GL.TEXTURE_2D);
		}

		/// <summary>
		/// The pixels of a region of the canvas, premultiplied when the texture is.
		/// </summary>
		byte[] GetPixels(Canvas canvas, Rectangle region)
		{
			var pixels = (byte[])new CanvasPixelData(canvas, region);
			if (premultiplyAlpha)
			{
				for (int i = 0; i < pixels.Length; i += 4)
				{
					int alpha = pixels[i + 3];
					pixels[i] = (byte)((pixels[i] * alpha + 127) / 255);
					pixels[i + 1] = (byte)((pixels[i + 1] * alpha + 127) / 255);
					pixels[i + 2] = (byte)((pixels[i + 2] * alpha + 127) / 255);
				}
			}
			return pixels;
		}

		/// <summary>
		/// Sends a region of the kept canvas to the device again, or all of it for null.
		/// </summary>
		public void UpdateRegion(Rectangle? region)
		{
			var rect = Rectangle.FromLTRB(0, 0, Width, Height);
			if (region != null)
				rect = Rectangle.FromLTRB(region.Value.Left, region.Value.Top, Math.Min(Width, region.Value.Right), Math.Min(Height, region.Value.Bottom));
			GL.BindTexture(GL.TEXTURE_2D, glTexture);
			GL.TexSubImage2D(GL.TEXTURE_2D, 0, rect.X, rect.Y, rect.Width, rect.Height, GL.RGBA, GL.UNSIGNED_BYTE, GetPixels(Canvas, rect));
			if (mipmapped)
				GL.GenerateMipmap(GL.TEXTURE_2D);
			GL.BindTexture(GL.TEXTURE_2D, null);
		}

		/// <summary>
		/// Makes the smaller levels again from the first, after drawing into a render target.
		/// </summary>
		internal void UpdateMipmaps()
		{
			GL.BindTexture(GL.TEXTURE_2D, glTexture);
			GL.GenerateMipmap(GL.TEXTURE_2D);
			GL.BindTexture(GL.TEXTURE_2D, null);
		}

		/// <summary>
		/// The canvas kept for UpdateRegion and GetPixelData.
		/// </summary>
		internal Canvas Canvas
		{
			get
			{
				if (canvas == null)
					throw new InvalidOperationException("The texture was made without keeping its canvas.");
				return canvas;
			}
		}

		public int Width { get; private set; }

		public int Height { get; private set; }

		public bool Loaded { get; protected set; }

		public bool Mipmapped
		{
			get { return mipmapped; }
		}

		public bool IsPowerOfTwo
		{
			get { return (Width & (Width - 1)) == 0 && (Height & (Height - 1)) == 0; }
		}

		public bool IsRenderTarget
		{
			get { return renderTarget; }
		}

		public static implicit operator GLTexture(Texture texture)
		{
			return texture == null ? null : texture.glTexture;
		}

		public static implicit operator SubTexture(Texture texture)
		{
			return texture == null ? null : new SubTexture(texture);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposed)
				return;
			// Without the GL context (finalizer thread), the device deletes the GL objects later.
			if (disposing)
			{
				GL.DeleteTexture(glTexture);
				GL.DeleteFramebuffer(framebuffer);
				GL.DeleteRenderbuffer(renderbuffer);
				if (canvas != null)
					canvas.Dispose();
			}
			else if (graphicsDevice != null)
			{
				graphicsDevice.Finalize(glTexture);
				if (framebuffer != null)
					graphicsDevice.Finalize(framebuffer);
				if (renderbuffer != null)
					graphicsDevice.Finalize(renderbuffer);
			}
			disposed = true;
		}

		~Texture()
		{
			Dispose(false);
		}
	}
}

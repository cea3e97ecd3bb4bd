using System.Collections.Generic;
using Brivizo.OpenGL.WebGL;

namespace Brivizo
{
	/// <summary>
	/// The GL context of a game window as the drawing code sees it: the render target and viewport
	/// drawn into, clearing, and the built-in shaders and textures. Blending is for premultiplied
	/// alpha. Viewports are given in pixels from the top left corner of the target.
	/// </summary>
	public class GraphicsDevice
	{
		Rectangle viewport;
		RenderTarget renderTarget;

		internal GraphicsDevice(IGraphicsDeviceProvider provider, int backbufferWidth, int backbufferHeight)
		{
			Provider = provider;
			BackbufferWidth = backbufferWidth;
			BackbufferHeight = backbufferHeight;
			Current = this;

			GL.Enable(GL.BLEND);
			GL.BlendFunc(GL.ONE, GL.ONE_MINUS_SRC_ALPHA);
			Viewport = new Rectangle(0, 0, backbufferWidth, backbufferHeight);

			BuiltinAssets = CreateBuiltinAssets();
			SpriteBatch.InitializeIndexBuffer();
		}

		/// <summary>
		/// The device of the running game, which textures and buffers made without one belong to.
		/// </summary>
		public static GraphicsDevice Current { get; internal set; }

		internal IGraphicsDeviceProvider Provider { get; private set; }

		public BuiltinAssets BuiltinAssets { get; private set; }

		/// <summary>
		/// The atlas the fonts loaded by the content manager render their glyphs into.
		/// </summary>
		public SpriteFontManager DefaultFontManager { get; set; }

		public int BackbufferWidth { get; private set; }

		public int BackbufferHeight { get; private set; }

		public int MaxTextureSize
		{
			get { return GL.GetParameter(GLGetParameterInt.MAX_TEXTURE_SIZE); }
		}

		/// <summary>
		/// The area of the render target drawn into. SetRenderTarget sets it to the whole target.
		/// </summary>
		public Rectangle Viewport
		{
			get { return viewport; }
			set
			{
				viewport = value;
				ApplyViewport(value);
			}
		}

		/// <summary>
		/// Sets the GL viewport, whose origin is the bottom left corner of the framebuffer.
		/// </summary>
		internal void ApplyViewport(Rectangle area)
		{
			int targetHeight = renderTarget != null ? renderTarget.Height : BackbufferHeight;
			GL.Viewport(area.X, targetHeight - area.Y - area.Height, area.Width, area.Height);
		}

		/// <summary>
		/// The target drawn into; null for the window.
		/// </summary>
		public RenderTarget RenderTarget
		{
			get { return renderTarget; }
		}

		/// <summary>
		/// Draws into the target from now on, or into the window for null, over its whole area. A
		/// mipmapped target left behind gets its smaller levels made again.
		/// </summary>
		public void SetRenderTarget(RenderTarget target)
		{
			var previous = renderTarget;
			renderTarget = target;
			GL.BindFramebuffer(GL.FRAMEBUFFER, target == null ? null : target.Framebuffer);
			if (previous != null && previous != target && previous.Mipmapped)
				previous.UpdateMipmaps();
			Viewport = target == null ? new Rectangle(0, 0, BackbufferWidth, BackbufferHeight) : new Rectangle(0, 0, target.Width, target.Height);
		}

		/// <summary>
		/// As SetRenderTarget, clearing the target when clearColor is set. The state returned puts
		/// back the target and viewport before the call when it is disposed.
		/// </summary>
		public RenderTargetState SetRenderTarget(RenderTarget target, bool clearColor)
		{
			var state = new RenderTargetState(this);
			SetRenderTarget(target);
			if (clearColor)
				Clear();
			return state;
		}

		/// <summary>
		/// Clears the viewport to transparent black; the rest of the target keeps its pixels.
		/// </summary>
		public void Clear()
		{
			Clear(Color.TransparentBlack);
		}

		public void Clear(Color color)
		{
			Clear(color, ClearOptions.Target | ClearOptions.DepthBuffer | ClearOptions.Stencil);
		}

		public void Clear(ClearOptions options)
		{
			Clear(Color.TransparentBlack, options);
		}

		public void Clear(Color color, ClearOptions options)
		{
			int targetHeight = renderTarget != null ? renderTarget.Height : BackbufferHeight;
			GL.Enable(GL.SCISSOR_TEST);
			GL.Scissor(viewport.X, targetHeight - viewport.Y - viewport.Height, viewport.Width, viewport.Height);
			GL.ClearColor(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f);
			GL.Clear((int)options);
			GL.Disable(GL.SCISSOR_TEST);
		}

		/// <summary>
		/// Follows a new window size: the viewport of the window becomes all of it.
		/// </summary>
		internal void SetBackbufferSize(int width, int height)
		{
			BackbufferWidth = width;
			BackbufferHeight = height;
			if (renderTarget == null)
				Viewport = new Rectangle(0, 0, width, height);
		}

		internal void Finalize(GLBuffer[] buffers) { Provider.Finalize(buffers); }
		internal void Finalize(GLTexture texture) { Provider.Finalize(texture); }
		internal void Finalize(GLFramebuffer framebuffer) { Provider.Finalize(framebuffer); }
		internal void Finalize(GLRenderbuffer renderbuffer) { Provider.Finalize(renderbuffer); }

		/// <summary>
		/// The version line for shader sources: GLSL ES 3.00, 1.50 for a core profile, else 1.30.
		/// </summary>
		internal string ShaderVersion
		{
			get
			{
				if (Provider.UseES3)
					return "#version 300 es\nprecision highp float;\n";
				return Provider.UseCoreProfile ? "#version 150\n" : "#version 130\n";
			}
		}

		#region Built-in assets

		// Positions are in pixels from the top left of the viewport; each vertex turns about its
		// rotation centre by the angle, clockwise on screen for a positive angle.
		const string SpriteVertexSource = @"
uniform mat4 matProj;
in vec3 inputPosition;
in vec3 inputRotation;
in vec4 inputColor;
in vec2 inputTexCoords;
out vec4 color;
out vec2 texCoords;
void main()
{
	vec2 offset = inputPosition.xy - inputRotation.xy;
	float s = sin(inputRotation.z);
	float c = cos(inputRotation.z);
	vec2 position = inputRotation.xy + vec2(offset.x * c - offset.y * s, offset.x * s + offset.y * c);
	gl_Position = matProj * vec4(position, inputPosition.z, 1.0);
	color = inputColor;
	texCoords = inputTexCoords;
}
";

		// Fragments whose alpha is below testAlpha are discarded.
		const string TextureFragmentSource = @"
uniform sampler2D texSampler;
uniform float testAlpha;
in vec4 color;
in vec2 texCoords;
out vec4 fragColor;
void main()
{
	vec4 result = texture(texSampler, texCoords) * color;
	if (result.a < testAlpha)
		discard;
	fragColor = result;
}
";

		const string RectangleFragmentSource = @"
uniform float testAlpha;
in vec4 color;
out vec4 fragColor;
void main()
{
	if (color.a < testAlpha)
		discard;
	fragColor = color;
}
";

		BuiltinAssets CreateBuiltinAssets()
		{
			var shaders = new Dictionary<BuiltinShader, Shader>();
			shaders[BuiltinShader.SpriteVertex] = new Shader(this, GL.VERTEX_SHADER, "sprite", SpriteVertexSource);
			shaders[BuiltinShader.TextureFragment] = new Shader(this, GL.FRAGMENT_SHADER, "default", TextureFragmentSource);
			shaders[BuiltinShader.RectangleFragment] = new Shader(this, GL.FRAGMENT_SHADER, "rectangle", RectangleFragmentSource);

			var programs = new Dictionary<BuiltinProgram, ShaderProgram>();
			programs[BuiltinProgram.Default] = new ShaderProgram("default", shaders[BuiltinShader.SpriteVertex], shaders[BuiltinShader.TextureFragment]);
			programs[BuiltinProgram.Rectangle] = new ShaderProgram("rectangle", shaders[BuiltinShader.SpriteVertex], shaders[BuiltinShader.RectangleFragment]);

			var basicEffect = new Effect(new Dictionary<string, ShaderProgram> {
				{ "default", programs[BuiltinProgram.Default] },
				{ "rectangle", programs[BuiltinProgram.Rectangle] },
			}, new List<string> { "default" });

			var none = new Canvas(1, 1);
			var white = new Canvas(1, 1);
			var pixel = new CanvasPixelData(1, 1);
			for (int i = 0; i < 4; i++)
				pixel[0, 0, i] = 255;
			white.SetPixelData(pixel);

			// Fonts draw white atlas glyphs with the default program, so there is no font effect.
			return new BuiltinAssets(shaders, programs, basicEffect, null, new Texture(none), new Texture(white));
		}

		#endregion
	}
}

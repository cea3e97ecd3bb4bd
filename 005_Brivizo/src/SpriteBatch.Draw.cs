using Brivizo.DrawBucketing;
using Brivizo.OpenGL.WebGL;

namespace Brivizo
{
	public partial class SpriteBatch
	{
		static readonly string[] attributeNames = { "inputPosition", "inputRotation", "inputColor", "inputTexCoords" };

		/// <summary>
		/// Draws one call's triangles from the bound buffers with each of its programs in turn. The
		/// projection maps the call's viewport in pixels, y down, onto the target.
		/// </summary>
		protected virtual void Draw(BatchDrawCall drawCall)
		{
			if (drawCall.Viewport != lastViewport)
			{
				lastViewport = drawCall.Viewport;
				graphicsDevice.ApplyViewport(lastViewport);
				matProj = Matrix4.Identity;
				matProj.M11 = 2.0 / lastViewport.Width;
				matProj.M22 = -2.0 / lastViewport.Height;
				matProj.M41 = -1;
				matProj.M42 = 1;
			}

			if (drawCall.Texture != null && drawCall.Texture != lastTexture)
			{
				new SamplerState(new Sampler("texSampler", 0), drawCall.Texture, drawCall.Filter, drawCall.Wrap).Set(customEffect ?? basicEffect);
				lastTexture = drawCall.Texture;
			}

			foreach (var program in drawCall.Programs)
			{
				GL.UseProgram(program.Program);
				lastProgram = program;
				program.GetUniform("matProj").SetValue(matProj);
				EnableVertexAttributes(program, drawCall);
				GL.DrawElements(GL.TRIANGLES, drawCall.Items, GL.UNSIGNED_SHORT, drawCall.Offset * 2);

				// Arrays left enabled would be read past their data by the next program.
				foreach (var name in attributeNames)
				{
					var attribute = program.GetAttribute(name);
					if (attribute.IsValid)
						GL.DisableVertexAttribArray(attribute.Location);
				}
			}
		}

		/// <summary>
		/// Begin under the parameter names of the games' XNA-style calls. The batch always blends
		/// premultiplied alpha and draws every triangle, so blendState and rasterizerState are not
		/// used.
		/// </summary>
		public void Begin(TextureFilter samplerState, BatchSortMode sortMode = BatchSortMode.None, Effect effect = null,
			object blendState = null, object rasterizerState = null)
		{
			Begin(sortMode, samplerState, TextureWrap.Repeat, effect);
		}

		// Overloads that draw in white

		public void Draw(Texture texture, Vector2 dest)
		{
			Draw(texture, dest, HdrColor.White);
		}

		public void Draw(Texture texture, RectangleF dest)
		{
			Draw(texture, dest, HdrColor.White);
		}

		public void Draw(SubTexture texture, Vector2 dest, SpriteEffects effects = SpriteEffects.None)
		{
			Draw(texture, dest, HdrColor.White, effects);
		}

		public void DrawSrc(SubTexture texture, RectangleF src, Vector2 dest)
		{
			DrawSrc(texture, src, dest, HdrColor.White);
		}
	}
}

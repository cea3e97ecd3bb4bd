/*
 * Collects 2D quads, textured or plain colour, into streaming vertex buffers and turns them into a
 * list of GL draw calls. Callers bracket drawing with Begin and End. Each Draw overload funnels
 * into DrawTextured or DrawRectangle, which call CheckFlush and then AddQuad to append four
 * vertices. Flush closes the run of quads since the last draw call into a BatchDrawCall carrying
 * its texture, programs, filter, wrap and viewport, and DrawAll binds the buffers, issues every
 * recorded call and resets all offsets. FrontToBack mode defers quads until End replays them by
 * depth. Texture mode routes each further texture to a pooled child SpriteBatch that is ended
 * after the parent, and one static index buffer is shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brivizo.OpenGL.WebGL;

using Brivizo.OpenGL;

namespace Brivizo
{
	[System.Runtime.CompilerServices.DefaultMemberReflectabilityAttribute(System.Runtime.CompilerServices.MemberReflectability.PublicAndProtected)]
	public partial class SpriteBatch : IDisposable
	{
		public const int MaxDepthSwitches = 0x4000;
		/// <summary>
		/// Vertex and index offsets are UInt16. With the four-vertex check in CheckFlush, the
		/// vertex count stops at 43688 (10922 quads), which gives at most 65532 indices and still
		/// fits.
		/// </summary>
		public const int MaxVertices = 43690;
		/// <summary>
		/// Starting size in vertices for each streaming buffer. Each *Capacity constant below
		/// multiplies this or MaxVertices by the floats per vertex, e.g. 43690 * 3 = 131070
		/// position floats.
		/// </summary>
		public const int InitialItemCapacity = 4;

		public const int VertexComponentCount = 3;
		public const int VertexDataCapacity = MaxVertices * VertexComponentCount;
		public const int InitialVertexCapacity = InitialItemCapacity * VertexComponentCount;

		public const int UvComponentCount = 2;
		public const int UvDataCapacity = MaxVertices * UvComponentCount;
		public const int InitialUvCapacity = InitialItemCapacity * UvComponentCount;

		public const int ColorComponentCount = 4;
		public const int ColorDataCapacity = MaxVertices * ColorComponentCount;
		public const int InitialColorCapacity = InitialItemCapacity * ColorComponentCount;

		public const int RotComponentCount = 3;
		public const int RotDataCapacity = MaxVertices * RotComponentCount;
		public const int InitialRotCapacity = InitialItemCapacity * RotComponentCount;

		/// <summary>
		/// Written to each program's testAlpha uniform in the constructor and, for custom effects,
		/// in Begin.
		/// </summary>
		public const float DefaultTestAlpha = 0.0f;

		/// <summary>
		/// Supplies the viewport used for culling and recorded in each draw call, and is handed to
		/// every child batch.
		/// </summary>
		GraphicsDevice graphicsDevice;

		Effect basicEffect;
		/// <summary>
		/// Set by Begin and cleared by End; when non-null, Flush takes programs from it instead of
		/// the built-in lists.
		/// </summary>
		Effect customEffect;

		// shader requirements

		BatchSortMode sortMode;
		/// <summary>
		/// The quads held back in FrontToBack mode, with their depth.
		/// </summary>
		readonly List<KeyValuePair<float, Action>> depthSorted = new List<KeyValuePair<float, Action>>();
		/// <summary>
		/// Filter and wrap are chosen in Begin and copied into every draw call and every child
		/// batch.
		/// </summary>
		TextureFilter filter;
		TextureWrap wrap;


		// current segment data

		TypedBuffer<System.Single> vertexBuffer;
		/// <summary>
		/// Parallel per-vertex streams indexed by vertexOffset times their component count: RGBA
		/// colour, texture UV, and rotation centre x, y plus angle.
		/// </summary>
		TypedBuffer<System.Single> colorBuffer;
		TypedBuffer<System.Single> uvBuffer;
		TypedBuffer<System.Single> rotBuffer;

		// count of currently loaded data

		protected UInt16 vertexOffset;
		protected UInt16 indexOffset;



		/// <summary>
		/// Texture of the open run of quads; null means plain rectangles. Flush resets it to null.
		/// </summary>
		Texture texture;

		Matrix4 matProj;
		/// <summary>
		/// Filled by Flush; issued and then cleared by DrawAll.
		/// </summary>
		List<BatchDrawCall> drawCalls;

		/// <summary>
		/// Marks where the last Flush stopped. The span from here up to vertexOffset and
		/// indexOffset is what the next Flush turns into one draw call.
		/// </summary>
		protected int glVertexOffset;
		protected int glIndexOffset;

		// currently bound shaders

		List<ShaderProgram> programs;
		/// <summary>
		/// Single-entry lists built from the built-in effect's "rectangle" and "default" programs,
		/// used when no custom effect is set.
		/// </summary>
		List<ShaderProgram> rectPrograms;
		List<ShaderProgram> texturePrograms;
		/// <summary>
		/// Name of the custom program to use; null or empty means all of the custom effect's
		/// programs in ProgramOrder.
		/// </summary>
		string currentProgram;

		/// <summary>
		/// Child batches for Texture sort mode, kept across frames for reuse. textureBatches maps
		/// each texture to its index here, and batchIndex is the next free slot.
		/// </summary>
		List<SpriteBatch> batches;
		Dictionary<Texture, int> textureBatches;
		int batchIndex;

		/// <summary>
		/// The program list built for this name, reused by Flush while currentProgram stays the
		/// same. Both fields are reset in Begin and End.
		/// </summary>
		string cachedCustomProgram;
		List<ShaderProgram> cachedCustomProgramList;

		/// <summary>
		/// Shared by every SpriteBatch; its contents are fixed because each quad uses the same
		/// six-index pattern.
		/// </summary>
		static TypedBuffer<UInt16> indexBuffer;

		/// <summary>
		/// lastViewport, lastTexture and lastProgram are reset by DrawAll after each round of draw
		/// calls, the viewport to a (-1, -1, 0, 0) rectangle.
		/// </summary>
		Rectangle lastViewport;
		Texture lastTexture;
		ShaderProgram lastProgram;

		bool disposed;

		/// <summary>
		/// When true, quads far outside the viewport are dropped before they reach the buffers; the
		/// constructor turns it on.
		/// </summary>
		public bool IntersectionOptimization;


		#region Initializers

		/// <summary>
		/// Releases the shared index buffer; InitializeIndexBuffer can build it again afterwards.
		/// </summary>
		internal static void DestroyIndexBuffer()
		{
			if (indexBuffer != null)
				indexBuffer.Dispose();
			indexBuffer = null;
		}

		internal static void InitializeIndexBuffer()
		{
			if (indexBuffer == null)
			{
				const int VerticesPerBatch = 4;
				const int IndicesPerBatch = 6;
				// Capacity is ceil(43690 / 4.0) = 10923 quads times 6, which is 65538 indices.
				int indexBufferCapacity = Calc.Ceiling(MaxVertices / 4.0) * IndicesPerBatch;
				indexBuffer = new TypedBuffer<UInt16>(indexBufferCapacity, indexBufferCapacity,
					BufferTarget.ElementArrayBuffer, BufferUsage.Static, 1);

				int indicesIndex = 0;
				// Stops once fewer than four vertices remain, so 10922 quads are filled and the
				// last starts at vertex 43684. Each quad uses vertices TL, TR, BL, BR in the order
				// AddQuad writes them, split into triangles (0, 1, 2) and (1, 3, 2).
				for (int i = 0; i + 3 < MaxVertices; i += VerticesPerBatch)
				{
					indexBuffer[indicesIndex + 0] = (UInt16)(i + 0);
					indexBuffer[indicesIndex + 1] = (UInt16)(i + 1);
					indexBuffer[indicesIndex + 2] = (UInt16)(i + 2);
					indexBuffer[indicesIndex + 3] = (UInt16)(i + 1);
					indexBuffer[indicesIndex + 4] = (UInt16)(i + 3);
					indexBuffer[indicesIndex + 5] = (UInt16)(i + 2);

					indicesIndex += IndicesPerBatch;
				}

				indexBuffer.Bind(0, indexBufferCapacity);
			}
		}

		/// <summary>
		/// Each stream is created with its initial and maximum capacity. The index buffer is not
		/// created here, so InitializeIndexBuffer has to run before the first DrawAll, which binds
		/// it.
		/// </summary>
		public SpriteBatch(GraphicsDevice graphicsDevice)
		{
			// we cache the viewport and all parameters
			this.graphicsDevice = graphicsDevice;
			this.drawCalls = new List<BatchDrawCall>();

			this.basicEffect = graphicsDevice.BuiltinAssets.BasicEffect;
			this.programs = new List<ShaderProgram>();


			// current vertex data
			this.vertexBuffer = new TypedBuffer<float>(
				InitialVertexCapacity, VertexDataCapacity, BufferTarget.ArrayBuffer, BufferUsage.Stream);
			this.colorBuffer = new TypedBuffer<float>(
				InitialColorCapacity, ColorDataCapacity, BufferTarget.ArrayBuffer, BufferUsage.Stream);
			this.uvBuffer = new TypedBuffer<float>(
				InitialUvCapacity, UvDataCapacity, BufferTarget.ArrayBuffer, BufferUsage.Stream);
			this.rotBuffer = new TypedBuffer<float>(
				InitialRotCapacity, RotDataCapacity, BufferTarget.ArrayBuffer, BufferUsage.Stream);

			this.rectPrograms = new List<ShaderProgram>() {
				basicEffect.Programs["rectangle"]
			};
			this.rectPrograms[0].GetUniform("testAlpha").SetValue(DefaultTestAlpha);

			this.texturePrograms = new List<ShaderProgram>() {
				basicEffect.Programs["default"]
			};
			this.texturePrograms[0].GetUniform("testAlpha").SetValue(DefaultTestAlpha);

			this.batches = new List<SpriteBatch>();
			this.textureBatches = new Dictionary<Texture, int>();

			this.IntersectionOptimization = true;
		}

		#endregion

		#region Drawing
		/// <summary>
		/// Stores the mode and sampler settings for this frame and zeroes all offsets. With a
		/// custom effect, every program is added to programs, and any program exposing testAlpha
		/// gets DefaultTestAlpha.
		/// </summary>
		public virtual void Begin(BatchSortMode sortMode = BatchSortMode.None, TextureFilter filter = TextureFilter.Linear, TextureWrap wrapping = TextureWrap.Repeat,
			Effect effect = null)
		{
			this.sortMode = sortMode;
			this.filter = filter;
			this.wrap = wrapping;
			this.customEffect = effect;

			this.cachedCustomProgram = null;
			this.cachedCustomProgramList = null;

			this.vertexOffset = 0;
			this.indexOffset = 0;
			this.glVertexOffset = 0;
			this.glIndexOffset = 0;

			if (customEffect != null)
			{
				this.programs.AddRange(this.customEffect.Programs.Values);

				foreach (var program in this.programs)
				{
					ShaderParameter uAlpha;
					if ((uAlpha = program.GetUniform("testAlpha")).IsValid)
						uAlpha.SetValue(DefaultTestAlpha);
				}
			}
		}

		/// <summary>
		/// Order matters: deferred quads are replayed first, then the open run is flushed, then
		/// DrawAll issues this batch's calls, and only then are child batches ended, so their quads
		/// are issued after the parent's.
		/// </summary>
		public virtual void End()
		{
			if (sortMode == BatchSortMode.FrontToBack)
			{
				sortMode = BatchSortMode.None;
				// sortMode is switched to None before replaying, so each replayed draw appends to
				// the buffers instead of queueing itself again. Highest z runs first; e.g. keys 2,
				// -1, 0 replay as 2, 0, -1, so lower z is drawn later.
				foreach (var quad in depthSorted.OrderByDescending(q => q.Key).ToList())
					quad.Value();
				depthSorted.Clear();
			}
			// After a replay sortMode is None here too, so FrontToBack also flushes.
			if (sortMode == BatchSortMode.None || sortMode == BatchSortMode.Texture)
			{
				// push information to the buffer, to finish the list
				Flush();
			}

			// make all GL draw calls to render this batch
			DrawAll();

			// reset shader data
			this.customEffect = null;
			this.programs.Clear();

			this.cachedCustomProgram = null;
			this.cachedCustomProgramList = null;

			// batchIndex returns to 0 while batches is kept, so the next frame reuses the same
			// child SpriteBatch objects.
			if (this.sortMode == BatchSortMode.Texture)
			{
				// end all other subbatches
				foreach (var i in this.textureBatches.Values)
				{
					this.batches[i].End();
				}
				this.textureBatches.Clear();
				this.batchIndex = 0;
			}
		}

		/// <summary>
		/// Returns early when nothing was appended since Begin or the last DrawAll, or when no quad
		/// was added since the previous Flush.
		/// </summary>
		protected virtual void Flush()
		{
			if (vertexOffset == 0)
				return;

			var uintVertexCount = (int)(vertexOffset - glVertexOffset);
			var uintIndexCount = (int)(indexOffset - glIndexOffset);

			if (uintIndexCount == 0)
				return;

			// If the pending span would pass MaxVertices, the calls recorded so far are issued
			// first.
			if (glVertexOffset + uintVertexCount > MaxVertices)
			{
				DrawAll();
			}

			// Without a custom effect, the built-in texture or rectangle list is used. With one,
			// all programs in ProgramOrder are used when currentProgram is empty, otherwise only
			// the named program. Either custom list is cached against currentProgram, so repeated
			// flushes with the same name skip rebuilding it.
			List<ShaderProgram> programs;
			// either use the builtin program, or find a custom one
			if (customEffect == null)
			{
				if (this.texture != null)
					programs = this.texturePrograms;
				else
					programs = this.rectPrograms;
			}
			else if (currentProgram.IsNullOrEmpty())
			{
				if (this.cachedCustomProgramList != null && this.currentProgram == this.cachedCustomProgram)
					programs = this.cachedCustomProgramList;
				else
				{
					programs = new List<ShaderProgram>();
					for (int i = 0; i < this.customEffect.ProgramOrder.Count; i++)
					{
						programs.Add(this.customEffect.Programs[this.customEffect.ProgramOrder[i]]);
					}
					this.cachedCustomProgram = this.currentProgram;
					this.cachedCustomProgramList = programs;
				}
			}
			else if (this.cachedCustomProgramList != null && this.currentProgram == this.cachedCustomProgram)
				programs = this.cachedCustomProgramList;
			else
			{
				programs = new List<ShaderProgram>() { customEffect.Programs[currentProgram] };
				this.cachedCustomProgram = this.currentProgram;
				this.cachedCustomProgramList = programs;
			}
				
			// The call records the current viewport, the index count and the first index of this
			// run; e.g. two quads after a previous one-quad run give uintIndexCount 12 and
			// glIndexOffset 6.
			drawCalls.Add(new BatchDrawCall(texture, programs, filter, wrap, this.graphicsDevice.Viewport,
				uintIndexCount, glIndexOffset));

			// With texture cleared, the next draw, even with the same texture, goes through
			// CheckFlush's null-texture case. The gl offsets advance so the next run starts after
			// this one.
			texture = null;
			glVertexOffset = vertexOffset;
			glIndexOffset = indexOffset;
		}

		/// <summary>
		/// Returns when no Flush has recorded data. Streams are bound only up to glVertexOffset
		/// vertices, and the UV stream only when the first draw call is textured.
		/// </summary>
		protected virtual void DrawAll()
		{
			if (glVertexOffset == 0)
				return;
			bool usesTextures = drawCalls.Count > 0 && drawCalls[0].Texture != null;

			// Bind the buffers to their attributes
			vertexBuffer.Bind(0, glVertexOffset * VertexComponentCount);
			rotBuffer.Bind(0, glVertexOffset * RotComponentCount);
			colorBuffer.Bind(0, glVertexOffset * ColorComponentCount);
			if (usesTextures)
				uvBuffer.Bind(0, glVertexOffset * UvComponentCount);
			indexBuffer.Bind();

			// Execute draw calls
			foreach (var drawCall in drawCalls)
				Draw(drawCall);
			drawCalls.Clear();

			// Reset state
			glVertexOffset = 0;
			// All offsets go back to zero, so the next quads are written from the start of each
			// stream.
			glIndexOffset = 0;
			vertexOffset = 0;
			indexOffset = 0;

			lastTexture = null;
			lastProgram = null;
			lastViewport = new Rectangle(-1, -1, 0, 0);

			// Swap buffers
			vertexBuffer.SwapBuffers();
			rotBuffer.SwapBuffers();
			colorBuffer.SwapBuffers();
			if (usesTextures)
				uvBuffer.SwapBuffers();
		}

		/// <summary>
		/// Looks up each named attribute and enables the matching stream only where the program has
		/// it, so a program without e.g. inputRotation still works. Texture coordinates and sampler
		/// unit 0 for texSampler are set only for textured calls.
		/// </summary>
		protected virtual void EnableVertexAttributes(ShaderProgram program, BatchDrawCall drawCall)
		{
			ShaderParameter attribute;
			ShaderParamLocation aPosition = null;
			ShaderParamLocation aTexCoord = null;
			ShaderParamLocation aColor = null;
			ShaderParamLocation aRotation = null;

			if ((attribute = program.GetAttribute("inputPosition")).IsValid)
				aPosition = (ShaderParamLocation)attribute.Location;
			if ((attribute = program.GetAttribute("inputColor")).IsValid)
				aColor = (ShaderParamLocation)attribute.Location;
			if ((attribute = program.GetAttribute("inputRotation")).IsValid)
				aRotation = (ShaderParamLocation)attribute.Location;

			if (aPosition != null)
				vertexBuffer.EnableVertexAttribute((GLAttributeLocation)aPosition, VertexComponentCount, 0, 0);
			if (aRotation != null)
				rotBuffer.EnableVertexAttribute((GLAttributeLocation)aRotation, RotComponentCount, 0, 0);
			if (aColor != null)
				colorBuffer.EnableVertexAttribute((GLAttributeLocation)aColor, ColorComponentCount, 0, 0);

			if (drawCall.Texture != null)
			{
				if ((attribute = program.GetAttribute("inputTexCoords")).IsValid)
					aTexCoord = (ShaderParamLocation)attribute.Location;
				if (aTexCoord != null)
					uvBuffer.EnableVertexAttribute((GLAttributeLocation)aTexCoord, UvComponentCount, 0, 0);
				program["texSampler"].SetSampler(0);
			}
		}

		/// <summary>
		/// Runs before each quad is appended. redirectBatch is non-null only in Texture mode when
		/// the quad belongs to a child batch, and the caller must then draw there instead.
		/// Otherwise this batch's texture state is brought in line with the new quad and room for
		/// four more vertices is ensured.
		/// </summary>
		[System.Runtime.CompilerServices.Reflectable(false)]
		protected void CheckFlush(Texture texture, out SpriteBatch redirectBatch)
		{
			if (this.texture != texture)
			{
				// Switching between plain and textured quads issues everything recorded so far
				// with DrawAll before adopting the new texture.
				if (this.texture == null || texture == null)
				{
					// we either do not have a texture yet
					// or we want to draw a rectangle
					Flush();
					DrawAll();
					this.texture = texture;
				}
				else
				{
					// we are changing texture
					if (this.sortMode == BatchSortMode.Texture && this.texture != null)
					{
						int batchIndex;
						if (textureBatches.TryGetValue(texture, out batchIndex))
						{
							// we found a batch, so redirect
							redirectBatch = batches[batchIndex];
							return;
						}
						if (this.batchIndex == batches.Count)
						{
							batches.Add(new SpriteBatch(graphicsDevice));
						}
						redirectBatch = batches[this.batchIndex];
						redirectBatch.Begin(this.sortMode, this.filter, this.wrap, customEffect);
						redirectBatch.CurrentProgram = CurrentProgram;

						this.textureBatches[texture] = this.batchIndex;
						this.batchIndex++;
						return;
					}
					else
					{
						// Other modes close the current run as one draw call and continue in the
						// same buffers.
						Flush();
						this.texture = texture;
					}
				}
			}

			redirectBatch = null;
			// A quad needs four vertices; e.g. at vertexOffset 43688 the test 43692 > 43690 sends
			// the data first. The texture is set again because Flush cleared it.
			if (this.vertexOffset + 4 > MaxVertices)
			{
				Flush();
				DrawAll();
				this.texture = texture;
			}

		}

		/// <summary>
		/// Draws a rectangle at the given destination
		/// </summary>
		/// <param name="src">The source rectangle in pixel space</param>
		/// <param name="dest">The destination rectangle in world space</param>
		/// <param name="colors">The color modifier</param>
		/// <param name="effects">Any sprite effects to apply</param>
		/// <param name="z">The depth values of the rectangle</param>
		protected void DrawTextured(Texture texture, RectangleF src, RectangleF dest, HdrColors colors,
			SpriteEffects effects, Vector2 origin, float angle, float z)
		{
			// FrontToBack only stores a closure keyed by depth; End replays it once sortMode is
			// None.
			if (sortMode == BatchSortMode.FrontToBack)
			{
				depthSorted.Add(new KeyValuePair<float, Action>(z, () => DrawTextured(texture, src, dest, colors, effects, origin, angle, z)));
				return;
			}
			if (IntersectionOptimization)
			{
				// note: dest.Size does not consider origin (+ maximum angle offset)
				Double checkBorder = Math.Max(dest.Width, dest.Height) * 1.5;
				// The culling margin is 1.5 times the longer side, e.g. a 100 x 40 quad gets a
				// margin of 150 around the viewport. Quads outside it are skipped entirely.
				if (!dest.Intersects(-checkBorder, -checkBorder,
					graphicsDevice.Viewport.Width + checkBorder, graphicsDevice.Viewport.Height + checkBorder))
					return;
			}

			// flush the batch if needed
			SpriteBatch redirectBatch;
			CheckFlush(texture, out redirectBatch);
			// The child batch repeats the whole path, including its own CheckFlush.
			if (redirectBatch != null)
			{
				redirectBatch.DrawTextured(texture, src, dest, colors, effects, origin, angle, z);
				return;
			}

			// flip and mirror accordingly
			if (effects != SpriteEffects.None)
			{
				// Mirror negates the width from the right edge: (10, 0, 20, 5) becomes (30, 0,
				// -20, 5), so Left is 30 and Right is 10. Flip does the same vertically.
				if (effects.HasFlag(SpriteEffects.Mirror))
				{
					src = new RectangleF(src.Right, src.Top, -src.Width, src.Height);
				}
				if (effects.HasFlag(SpriteEffects.Flip))
				{
					src = new RectangleF(src.Left, src.Bottom, src.Width, -src.Height);
				}
			}

			// add the given vertices to the buffer
			var u1 = (float)src.Left / this.texture.Width;
			var u2 = (float)src.Right / this.texture.Width;
			var v1 = (float)src.Top / this.texture.Height;
			var v2 = (float)src.Bottom / this.texture.Height;

			// Render Textures are upside down, so flip them up again.
			if (texture.IsRenderTarget)
			{
				// For example, v1 0.25 and v2 0.5 become 0.75 and 0.5. Both branches write the
				// four UVs in AddQuad's TL, TR, BL, BR order, at the current vertexOffset, before
				// AddQuad advances it.
				v1 = 1f - v1;
				v2 = 1f - v2;

				uvBuffer.SetData(vertexOffset * UvComponentCount,
					u1, v1,
					u2, v1,
					u1, v2,
					u2, v2);
			}
			else
				uvBuffer.SetData(vertexOffset * UvComponentCount,
					u1, v1,
					u2, v1,
					u1, v2,
					u2, v2);

			AddQuad(dest, colors, z, origin, angle);
		}

		/// <summary>
		/// Draws a color on top of a whole area, optimized for this purpose
		/// </summary>
		/// <param name="dest">The destination rectangle</param>
		/// <param name="colors">The color rendered in all 4 corners</param>
		/// <param name="angle">Rotation (in radians) used when calculating the destination</param>
		/// <param name="origin">Origin of the sprite, from where rotation is used (depending on dest)</param>
		/// <param name="z">Depth value of the rectangle (-Z will be in front)</param>
		public void DrawRectangle(RectangleF dest, HdrColors colors, float angle, Vector2 origin, float z = 0)
		{
			// Same deferral and culling as DrawTextured. CheckFlush gets null, so its redirect
			// stays null and is not checked.
			if (sortMode == BatchSortMode.FrontToBack)
			{
				depthSorted.Add(new KeyValuePair<float, Action>(z, () => DrawRectangle(dest, colors, angle, origin, z)));
				return;
			}
			if (IntersectionOptimization)
			{
				// note: dest.Size does not consider origin (+ maximum angle offset)
				Double checkBorder = Math.Max(dest.Width, dest.Height) * 1.5;
				if (!dest.Intersects(-checkBorder, -checkBorder,
					graphicsDevice.Viewport.Width + checkBorder, graphicsDevice.Viewport.Height + checkBorder))
					return;
			}

			// flush the batch if needed
			SpriteBatch redirectBatch;
			CheckFlush(null, out redirectBatch);

			// add the given vertices to the buffer
			AddQuad(dest, colors, z, origin, angle);
		}

		/// <summary>
		/// Writes one quad at vertexOffset into the position, rotation and colour streams, then
		/// advances by 4 vertices and 6 indices. Any UVs must already be written by the caller at
		/// the same offset.
		/// </summary>
		protected void AddQuad(RectangleF rect, HdrColors colors, float z, Vector2 origin, float angle)
		{
			// positive angle is always clock-wise
			angle = (float)Calc.Wrap(angle, -Math.PI, Math.PI);

			// add the given vertex data to the buffer
			vertexBuffer.SetData(vertexOffset * VertexComponentCount,
				(float)rect.Left, (float)rect.Top, z,
				(float)rect.Right, (float)rect.Top, z,
				(float)rect.Left, (float)rect.Bottom, z,
				(float)rect.Right, (float)rect.Bottom, z);

			// Every vertex carries the same rotation centre, the rect's top-left plus origin, and
			// the wrapped angle; e.g. a rect at (100, 50) with origin (8, 8) gives centre (108,
			// 58).
			var rotationCenterX = (float)(rect.Left + origin.X);
			var rotationCenterY = (float)(rect.Top + origin.Y);

			rotBuffer.SetData(vertexOffset * RotComponentCount,
				rotationCenterX, rotationCenterY, angle,
				rotationCenterX, rotationCenterY, angle,
				rotationCenterX, rotationCenterY, angle,
				rotationCenterX, rotationCenterY, angle);

			// Colours follow the vertex order: top-left, top-right, bottom-left, bottom-right.
			colorBuffer.SetData(vertexOffset * ColorComponentCount,
				(float)colors.TopLeft.R, (float)colors.TopLeft.G, (float)colors.TopLeft.B, (float)colors.TopLeft.A,
				(float)colors.TopRight.R, (float)colors.TopRight.G, (float)colors.TopRight.B, (float)colors.TopRight.A,
				(float)colors.BottomLeft.R, (float)colors.BottomLeft.G, (float)colors.BottomLeft.B, (float)colors.BottomLeft.A,
				(float)colors.BottomRight.R, (float)colors.BottomRight.G, (float)colors.BottomRight.B, (float)colors.BottomRight.A);

			vertexOffset += 4;
			indexOffset += 6;
		}
		#endregion

		#region Draw Overloads
		// SpriteBatch overloads
		public void Draw(Texture texture, Vector2 dest, HdrColors colors, SpriteEffects effects = SpriteEffects.None, float z = 0)
		{
			// Vector2 overloads size the destination from the texture, or from src in DrawSrc, so
			// the sprite keeps its pixel size.
			DrawTextured(texture, new RectangleF(0, 0, texture.Width, texture.Height), new RectangleF(dest.X, dest.Y, texture.Width, texture.Height),
				colors, effects, Vector2.Zero, 0f, z);
		}

		public void Draw(Texture texture, RectangleF dest, HdrColors colors, SpriteEffects effects = SpriteEffects.None, float z = 0)
		{
			DrawTextured(texture, new RectangleF(0, 0, texture.Width, texture.Height), dest,
				colors, effects, Vector2.Zero, 0f, z);
		}


		public void Draw(Texture texture, Vector2 dest, HdrColors colors, float angle, Vector2 origin, SpriteEffects effects = SpriteEffects.None, float z = 0)
		{
			DrawTextured(texture, new RectangleF(0, 0, texture.Width, texture.Height), new RectangleF(dest.X, dest.Y, texture.Width, texture.Height),
				colors, effects, origin, angle, z);
		}

		public void Draw(Texture texture, RectangleF dest, HdrColors colors, float angle, Vector2 origin, SpriteEffects effects = SpriteEffects.None, float z = 0)
		{
			DrawTextured(texture, new RectangleF(0, 0, texture.Width, texture.Height), dest,
				colors, effects, origin, angle, z);
		}

		public void DrawSrc(Texture texture, RectangleF src, Vector2 dest, HdrColors colors, SpriteEffects effects = SpriteEffects.None, float z = 0)
		{
			DrawTextured(texture, src, new RectangleF(dest.X, dest.Y, src.Width, src.Height),
				colors, effects, Vector2.Zero, 0f, z);
		}

		public void DrawSrc(Texture texture, RectangleF src, RectangleF dest, HdrColors colors, SpriteEffects effects = SpriteEffects.None, float z = 0)
		{
			DrawTextured(texture, src, dest,
				colors, effects, Vector2.Zero, 0f, z);
		}

		public void DrawSrc(Texture texture, RectangleF src, Vector2 dest, HdrColors colors, float angle, Vector2 origin, SpriteEffects effects = SpriteEffects.None, float z = 0)
		{
			DrawTextured(texture, src, new RectangleF(dest.X, dest.Y, src.Width, src.Height),
				colors, effects, origin, angle, z);
		}

		public void DrawSrc(Texture texture, RectangleF src, RectangleF dest, HdrColors colors, float angle, Vector2 origin, SpriteEffects effects = SpriteEffects.None, float z = 0)
		{
			DrawTextured(texture, src, dest,
				colors, effects, origin, angle, z);
		}

		public void DrawRectangle(RectangleF dest, HdrColors colors, float z = 0f)
		{
			DrawRectangle(dest, colors, 0, Vector2.Zero, z);
		}


		// Overloads

		public void Draw(SubTexture texture, Vector2 dest, HdrColors colors, SpriteEffects effects = SpriteEffects.None, float z = 0)
		{
			// SubTexture overloads read from BaseTexture, using Source as the region.
			DrawTextured(texture.BaseTexture, (RectangleF)texture.Source, new RectangleF(dest.X, dest.Y, texture.Width, texture.Height),
				colors, effects, Vector2.Zero, 0f, z);
		}

		public void Draw(SubTexture texture, RectangleF dest, HdrColors colors, SpriteEffects effects = SpriteEffects.None, float z = 0)
		{
			DrawTextured(texture.BaseTexture, (RectangleF)texture.Source, dest,
				colors, effects, Vector2.Zero, 0f, z);
		}


		public void Draw(SubTexture texture, Vector2 dest, HdrColors colors, float angle, Vector2 origin, SpriteEffects effects = SpriteEffects.None, float z = 0)
		{
			DrawTextured(texture.BaseTexture, (RectangleF)texture.Source, new RectangleF(dest.X, dest.Y, texture.Width, texture.Height),
				colors, effects, origin, angle, z);
		}

		public void Draw(SubTexture texture, RectangleF dest, HdrColors colors, float angle, Vector2 origin, SpriteEffects effects = SpriteEffects.None, float z = 0)
		{
			DrawTextured(texture.BaseTexture, (RectangleF)texture.Source, dest,
				colors, effects, origin, angle, z);
		}

		public void DrawSrc(SubTexture texture, RectangleF src, Vector2 dest, HdrColors colors, SpriteEffects effects = SpriteEffects.None, float z = 0)
		{
			// Here src is relative to the SubTexture; e.g. Source at (64, 32) and src (8, 8, 16,
			// 16) address (72, 40, 16, 16) in the base texture.
			DrawTextured(texture.BaseTexture, new RectangleF(src.Left + texture.Source.Left, src.Top + texture.Source.Top, src.Width, src.Height),
				new RectangleF(dest.X, dest.Y, src.Width, src.Height),
				colors, effects, Vector2.Zero, 0f, z);
		}

		public void DrawSrc(SubTexture texture, RectangleF src, RectangleF dest, HdrColors colors, SpriteEffects effects = SpriteEffects.None, float z = 0)
		{
			DrawTextured(texture.BaseTexture, new RectangleF(src.Left + texture.Source.Left, src.Top + texture.Source.Top, src.Width, src.Height),
				dest,
				colors, effects, Vector2.Zero, 0f, z);
		}

		public void DrawSrc(SubTexture texture, RectangleF src, Vector2 dest, HdrColors colors, float angle, Vector2 origin, SpriteEffects effects = SpriteEffects.None, float z = 0)
		{
			DrawTextured(texture.BaseTexture, new RectangleF(src.Left + texture.Source.Left, src.Top + texture.Source.Top, src.Width, src.Height),
				new RectangleF(dest.X, dest.Y, src.Width, src.Height),
				colors, effects, origin, angle, z);
		}

		public void DrawSrc(SubTexture texture, RectangleF src, RectangleF dest, HdrColors colors, float angle, Vector2 origin, SpriteEffects effects = SpriteEffects.None, float z = 0)
		{
			DrawTextured(texture.BaseTexture, new RectangleF(src.Left + texture.Source.Left, src.Top + texture.Source.Top, src.Width, src.Height),
				dest,
				colors, effects, origin, angle, z);
		}
		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only the explicit path releases the four streams and every child batch; the finalizer
		/// path just marks this instance disposed. The shared index buffer is left to
		/// DestroyIndexBuffer.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposed) return;
			if (disposing)
			{
				vertexBuffer.Dispose();
				colorBuffer.Dispose();
				uvBuffer.Dispose();
				rotBuffer.Dispose();
				
				foreach (var batch in batches)
					batch.Dispose();
			}
			disposed = true;
		}

		~SpriteBatch()
		{
			Dispose(false);
		}

		#endregion

		#region Properties
		public GraphicsDevice GraphicsDevice { get { return graphicsDevice; } }

		/// <summary>
		/// Changing the name flushes first, so quads already appended keep the previous program,
		/// then passes the name on to every child batch in use.
		/// </summary>
		public string CurrentProgram { 
			get { 
				return currentProgram; 
			} 
			set {
				if (currentProgram != value)
				{
					Flush();
					currentProgram = value;
					foreach (var i in this.textureBatches.Values)
						this.batches[i].CurrentProgram = value;
				}
			} 
		}
		#endregion
	}
}

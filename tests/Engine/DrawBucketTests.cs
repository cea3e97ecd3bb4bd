/*
 * Checks that DrawBucket sorts added calls by CompareTo and merges neighbours that CanMergeWith
 * accepts. It copies their vertices and indices into shared buffers through SetData with a base
 * vertex, then draws each merged run through DrawElements. Further tests cover how calls beyond a
 * 16-bit index split or throw, and how a VertexArrayObject replays and undoes its bindings. Mesh
 * draws with the static program, so Program must run on the frame's device before any draw. The
 * "Window" xUnit collection keeps these tests from running in parallel with others in it.
 */
using System;
using System.Linq;
using Brivizo.DrawBucketing;
using Brivizo.OpenGL;
using Brivizo.OpenGL.WebGL;
using Brivizo.Vertices;
using Xunit;

namespace Brivizo.Tests.Engine
{
	[Collection("Window")]
	public class DrawBucketTests
	{
		const string VertexSource = "in vec2 position;\nin vec4 color;\nout vec4 vColor;\nvoid main() { gl_Position = vec4(position, 0.0, 1.0); vColor = color; }\n";
		const string FragmentSource = "in vec4 vColor;\nout vec4 fragColor;\nvoid main() { fragColor = vColor; }\n";

		// Position and colour of each vertex, as floats; the third element is not in the program.
		static readonly VertexSpec Spec = new VertexSpec(
			new VertexElement("position", 2, VertexElementType.Float, false, 24, 0),
			new VertexElement("color", 4, VertexElementType.Float, false, 24, 8),
			new VertexElement("inputTexCoords", 2, VertexElementType.Float, false, 24, 0));

		/// <summary>
		/// Set by Program and read by Mesh.DrawElements.
		/// </summary>
		static ShaderProgram program;

		static ShaderProgram Program(GraphicsDevice device)
		{
			return program = new ShaderProgram("bucket", new Shader(device, GL.VERTEX_SHADER, "bucket", VertexSource),
				new Shader(device, GL.FRAGMENT_SHADER, "bucket", FragmentSource));
		}

		/// <summary>
		/// Vertices (clip-space x, y, then r, g, b, a) and indices, drawn in order of Order; meshes of
		/// one group and index type merge. Each draw sets the blending the bucket must put back.
		/// </summary>
		class Mesh : IDrawCall
		{
			/// <summary>
			/// Six floats per vertex, which is what VertexCount divides by.
			/// </summary>
			readonly float[] vertices;
			readonly int[] indices;
			readonly int order, group;

			public Mesh(int order, int group, IndexBufferType type, float[] vertices, params int[] indices)
			{
				this.order = order;
				this.group = group;
				this.vertices = vertices;
				this.indices = indices;
				IndexType = type;
			}

			/// <summary>
			/// The pixels from (x, y) on of an 8x8 target, top row first.
			/// </summary>
			public static Mesh Rect(int order, int group, IndexBufferType type, int x, int y, int size, Color c)
			{
				// Maps the 8-pixel target onto clip space -1 to 1 with y flipped: x=6, size=2
				// gives l=0.5 and r=1, and y=6 gives t=-0.5 and b=-1.
				float l = x / 4f - 1, r = (x + size) / 4f - 1, t = 1 - y / 4f, b = 1 - (y + size) / 4f;
				float[] rgba = { c.R / 255f, c.G / 255f, c.B / 255f, c.A / 255f };
				var corners = new[] { l, t, r, t, r, b, l, b };
				// Four vertices of six floats each, 24 in all: each corner's x and y followed by
				// the colour.
				var vertices = Enumerable.Range(0, 4).SelectMany(i => new[] { corners[2 * i], corners[2 * i + 1] }.Concat(rgba)).ToArray();
				// Two triangles over the four corners.
				return new Mesh(order, group, type, vertices, 0, 1, 2, 0, 2, 3);
			}

			/// <summary>
			/// Counts floats, not vertices.
			/// </summary>
			public int VertexComponents { get { return vertices.Length; } }
			public int VertexCount { get { return vertices.Length / 6; } }
			public int IndexCount { get { return indices.Length; } }
			public IndexBufferType IndexType { get; private set; }
			public VertexSpec VertexSpec { get { return Spec; } }

			public bool CanMergeWith(IDrawCall other)
			{
				var mesh = (Mesh)other;
				// Order plays no part here; merging relies on the sort to put one group's calls
				// side by side.
				return mesh.group == group && mesh.IndexType == IndexType;
			}

			public int CompareTo(IDrawCall other)
			{
				return order.CompareTo(((Mesh)other).order);
			}

			/// <summary>
			/// Writes at each buffer's Offset and advances it. Adding baseVertex makes indices
			/// point at this mesh's vertices in the shared buffer: with baseVertex 4 the quad
			/// writes 4, 5, 6, 4, 6, 7.
			/// </summary>
			public void SetData(VertexBufferData vertexData, IndexBufferData indexData, int baseVertex)
			{
				foreach (var v in vertices)
					vertexData[vertexData.Offset++] = v;
				foreach (var i in indices)
					indexData[indexData.Offset++] = baseVertex + i;
			}

			public void DrawElements(int elements, int indexOffset)
			{
				GL.UseProgram(program.Program);
				var vao = new VertexArrayObject();
				VertexArrayObject.CurrentProgram = program;
				vao.EnableVertexAttribArray(Spec);
				// ONE, ZERO makes each pixel take the drawn colour exactly, which the pixel checks
				// rely on.
				GL.BlendFunc(GL.ONE, GL.ZERO);
				GL.DrawElements(GL.TRIANGLES, elements, IndexType == IndexBufferType.UInt16 ? GL.UNSIGNED_SHORT : GL.UNSIGNED_INT, indexOffset);
				vao.Unbind();
			}
		}

		[Fact]
		public void SortedCallsMergeIntoBatchesAndDraw()
		{
			byte[] drawn = null;
			OneFrame.Run(device =>
			{
				Program(device);
				var target = new RenderTarget(8, 8, false);
				using (var bucket = new DrawBucket())
				using (device.SetRenderTarget(target, true))
				{
					// Added out of order: the cover and the UInt32 square go over the tiles.
					bucket.Add(Mesh.Rect(3, 3, IndexBufferType.UInt32, 6, 6, 2, Color.White));
					bucket.Add(Mesh.Rect(2, 2, IndexBufferType.UInt16, 2, 2, 2, Color.Blue));
					// 64 tiles of one group outgrow the first vertex array and GL buffer.
					for (int y = 0; y < 8; y++)
						for (int x = 0; x < 8; x++)
							bucket.Add(Mesh.Rect(1, 1, IndexBufferType.UInt16, x, y, 1, new Color(32 * x, 32 * y, 100)));
					// After sorting, the tiles (order 1) are calls 0 to 63, the blue square is 64
					// and the white square is 65.
					bucket.Sort();

					var batches = bucket.GetBatches().Select(b => b.Calls.Select(c => Tuple.Create(c.CallIndex, c.Elements, c.IndexOffset)).ToArray()).ToArray();
					// The 64 tiles merge into one call of 64×6 = 384 elements, reported under the
					// last index, 63. The blue square shares the UInt16 batch but is another
					// group, so it is a second call at byte offset 384×2 = 768.
					Assert.Equal(new[] { Tuple.Create(63, 384, 0), Tuple.Create(64, 6, 768) }, batches[0]);
					// The UInt32 square cannot share a UInt16 batch and gets its own.
					Assert.Equal(new[] { Tuple.Create(65, 6, 0) }, batches[1]);
					Assert.Equal(2, batches.Length);

					bucket.Draw();
					Assert.Equal(2, bucket.BatchCount);
					Assert.Equal(3, bucket.DrawCallCount);
					// After drawing, the destination blend factor is back to ONE_MINUS_SRC_ALPHA,
					// although every Mesh set ZERO.
					Assert.Equal(GL.ONE_MINUS_SRC_ALPHA, GL.GetParameter(GLGetParameterInt.BLEND_DST_RGB));
					drawn = OneFrame.ReadPixels(target);
				}
			});

			// Tile (x, y) has colour (32x, 32y, 100), so (5, 1) is (160, 32, 100) and (7, 5) is
			// (224, 160, 100). The squares, drawn later by order, cover pixels 2–3 and 6–7.
			Assert.Equal(new Color(0, 0, 100), OneFrame.Pixel(drawn, 8, 0, 0));
			Assert.Equal(new Color(160, 32, 100), OneFrame.Pixel(drawn, 8, 5, 1));
			Assert.Equal(new Color(224, 160, 100), OneFrame.Pixel(drawn, 8, 7, 5));
			Assert.Equal(Color.Blue, OneFrame.Pixel(drawn, 8, 3, 2));
			Assert.Equal(Color.White, OneFrame.Pixel(drawn, 8, 6, 7));
		}

		[Fact]
		public void CallsBeyondTheIndexRangeSplitOrThrow()
		{
			OneFrame.Run(device =>
			{
				using (var bucket = new DrawBucket())
				{
					// Two merging calls that a UInt16 index cannot both reach go to two batches, one draw each.
					bucket.Add(new Mesh(0, 1, IndexBufferType.UInt16, new float[40000 * 6], 0, 1, 2));
					bucket.Add(new Mesh(0, 1, IndexBufferType.UInt16, new float[30000 * 6], 0, 1, 2));
					Assert.Equal(new[] { 0, 1 }, bucket.GetBatches().Select(b => b.Calls.Single().CallIndex).ToArray());

					bucket.Clear();
					// With UInt32 indices, 65537 vertices fit in one batch.
					bucket.Add(new Mesh(0, 1, IndexBufferType.UInt32, new float[65537 * 6], 0, 1, 2));
					Assert.Single(bucket.GetBatches());
					// The indexer replaces the call. As UInt16, even a single call of 65537
					// vertices is out of reach, so GetBatches throws with the count in the
					// message.
					bucket[0] = new Mesh(0, 1, IndexBufferType.UInt16, new float[65537 * 6], 0, 1, 2);
					var overflow = Assert.Throws<OverflowException>(() => bucket.GetBatches().ToList());
					Assert.Contains("65537 vertices", overflow.Message);
				}
			});
		}

		[Fact]
		public void AVertexArrayObjectReplaysItsSetupAndUndoesIt()
		{
			byte[] disabled = null, replayed = null;
			OneFrame.Run(device =>
			{
				Program(device);
				var target = new RenderTarget(8, 8, false);
				var quad = Mesh.Rect(0, 0, IndexBufferType.UInt16, 0, 0, 8, Color.Red);
				// Room for 24 floats (four vertices) and six UInt16 indices, which SetData fills
				// with base vertex 0.
				var vertices = new VertexBufferData(24);
				var indices = new IndexBufferData(IndexBufferType.UInt16, 6);
				quad.SetData(vertices, indices, 0);
				var vbo = GL.CreateBuffer();
				var ibo = GL.CreateBuffer();
				GL.BindBuffer(GL.ARRAY_BUFFER, vbo);
				// Allocates the buffer empty, then uploads the ByteOffset bytes that SetData's
				// writes advanced to.
				GL.BufferData(GL.ARRAY_BUFFER, vertices.ByteLength, IntPtr.Zero, GL.STATIC_DRAW);
				GL.BufferSubData(GL.ARRAY_BUFFER, 0, vertices.ByteOffset, vertices);
				GL.BindBuffer(GL.ELEMENT_ARRAY_BUFFER, ibo);
				GL.BufferData(GL.ELEMENT_ARRAY_BUFFER, indices.ByteLength, IntPtr.Zero, GL.STATIC_DRAW);
				GL.BufferSubData(GL.ELEMENT_ARRAY_BUFFER, 0, indices.ByteOffset, indices);
				// Unbinding here means any bindings seen later come from the VertexArrayObject.
				GL.BindBuffer(GL.ARRAY_BUFFER, null);
				GL.BindBuffer(GL.ELEMENT_ARRAY_BUFFER, null);
				GL.UseProgram(program.Program);

				// The program made current before the object is made stays current.
				VertexArrayObject.CurrentProgram = program;
				var vao = new VertexArrayObject();
				vao.BindBuffer(BufferTarget.ArrayBuffer, vbo);
				vao.BindBuffer(GL.ELEMENT_ARRAY_BUFFER, ibo);
				vao.EnableVertexAttribArray(Spec);
				// A framebuffer target is not handled and throws.
				Assert.Throws<NotImplementedException>(() => vao.BindBuffer(GL.FRAMEBUFFER, vbo));

				vao.Unbind();
				// Unbind leaves no array or element buffer bound.
				Assert.Equal(0, GL.GetParameter(GLGetParameterInt.ARRAY_BUFFER_BINDING));
				Assert.Equal(0, GL.GetParameter(GLGetParameterInt.ELEMENT_ARRAY_BUFFER_BINDING));
				using (device.SetRenderTarget(target, true))
				{
					// The attributes are off: every vertex is at the origin and nothing is drawn.
					GL.BindBuffer(GL.ARRAY_BUFFER, vbo);
					GL.BindBuffer(GL.ELEMENT_ARRAY_BUFFER, ibo);
					GL.DrawElements(GL.TRIANGLES, 6, GL.UNSIGNED_SHORT, 0);
					disabled = OneFrame.ReadPixels(target);

					GL.BindBuffer(GL.ARRAY_BUFFER, null);
					GL.BindBuffer(GL.ELEMENT_ARRAY_BUFFER, null);
					// Bind restores both buffer bindings and the enabled attributes, so the same
					// draw now fills the target.
					vao.Bind();
					Assert.Equal((int)vbo.Id, GL.GetParameter(GLGetParameterInt.ARRAY_BUFFER_BINDING));
					Assert.Equal((int)ibo.Id, GL.GetParameter(GLGetParameterInt.ELEMENT_ARRAY_BUFFER_BINDING));
					GL.DrawElements(GL.TRIANGLES, 6, GL.UNSIGNED_SHORT, 0);
					replayed = OneFrame.ReadPixels(target);
					vao.Unbind();
				}
				GL.DeleteBuffers(new[] { vbo, ibo });
			});

			// With attributes off every pixel stays transparent black; after Bind the target-sized
			// red quad covers all 64.
			Assert.All(Enumerable.Range(0, 64), i => Assert.Equal(Color.TransparentBlack, OneFrame.Pixel(disabled, 8, i % 8, i / 8)));
			Assert.All(Enumerable.Range(0, 64), i => Assert.Equal(Color.Red, OneFrame.Pixel(replayed, 8, i % 8, i / 8)));
		}
	}
}

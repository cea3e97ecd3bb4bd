/*
 * Describes one batched draw: which texture, shader programs, filter, wrap and viewport to use,
 * and which run of queued items to draw, starting at Offset and spanning Items.
 */
using System.Collections.Generic;

namespace Brivizo
{
	/// <summary>
	/// Structure for a single batching draw call
	/// </summary>
	public readonly struct BatchDrawCall
	{
		public readonly Texture Texture;
		public readonly List<ShaderProgram> Programs;
		public readonly TextureFilter Filter;
		public readonly TextureWrap Wrap;
		public readonly Rectangle Viewport;
		public readonly int Offset;
		public readonly int Items;

		/// <summary>
		/// The constructor takes items before offset, which is the reverse of the field order, so
		/// callers must pass arguments in this order.
		/// </summary>
		public BatchDrawCall(
			Texture texture,
			List<ShaderProgram> programs,
			TextureFilter filter,
			TextureWrap wrap,
			Rectangle viewport,
			int items,
			int offset
		)
		{
			Texture = texture;
			Programs = programs;
			Filter = filter;
			Wrap = wrap;
			Viewport = viewport;
			Items = items;
			Offset = offset;
		}
	}
}

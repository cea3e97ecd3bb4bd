using System.Collections.Generic;

namespace Brivizo.Vertices
{
	/// <summary>
	/// The layout of a vertex buffer. Draw calls that share one VertexSpec object share a vertex
	/// buffer in a DrawBucket.
	/// </summary>
	public class VertexSpec
	{
		public VertexSpec(params VertexElement[] elements)
		{
			Elements = elements;
		}

		public IList<VertexElement> Elements { get; private set; }
	}
}

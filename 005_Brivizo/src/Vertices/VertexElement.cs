namespace Brivizo.Vertices
{
	/// <summary>
	/// One vertex attribute of a vertex buffer: the shader attribute it feeds, its components, and
	/// where it lies in the buffer (stride and offset in bytes).
	/// </summary>
	public readonly struct VertexElement
	{
		public readonly string Attribute;
		public readonly int ComponentCount;
		public readonly VertexElementType Type;
		/// <summary>
		/// Integer components are read as 0..1 (or -1..1 when signed) instead of as whole numbers.
		/// </summary>
		public readonly bool IsNormalized;
		public readonly int Stride;
		public readonly int Offset;

		public VertexElement(string attribute, int componentCount, VertexElementType type, bool isNormalized, int stride, int offset)
		{
			Attribute = attribute;
			ComponentCount = componentCount;
			Type = type;
			IsNormalized = isNormalized;
			Stride = stride;
			Offset = offset;
		}
	}
}

namespace Brivizo.Vertices
{
	/// <summary>
	/// The integer type of the indices in an index buffer.
	/// </summary>
	public enum IndexBufferType
	{
		UInt16,
		UInt32,
	}
}

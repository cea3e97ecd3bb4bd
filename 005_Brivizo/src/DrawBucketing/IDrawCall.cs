using System;
using Brivizo.Vertices;

namespace Brivizo.DrawBucketing
{
    /// <summary>
    /// An indexed mesh queued in a DrawBucket. The bucket sorts calls by their order, writes
    /// neighbouring ones into one vertex and index buffer, and has each call draw its part.
    /// </summary>
    public interface IDrawCall : IComparable<IDrawCall>
    {
        /// <summary>
        /// The number of vertex components SetData writes: vertices times components per vertex.
        /// </summary>
        int VertexComponents { get; }
        int VertexCount { get; }
        int IndexCount { get; }
        IndexBufferType IndexType { get; }
        /// <summary>
        /// Calls with the same VertexSpec object can share a vertex buffer.
        /// </summary>
        VertexSpec VertexSpec { get; }

        /// <summary>
        /// True when the next call's indices can be drawn together with this call's, by DrawElements
        /// on that next call.
        /// </summary>
        bool CanMergeWith(IDrawCall other);

        /// <summary>
        /// Writes VertexComponents components and IndexCount indices at the offsets of the data,
        /// moves both offsets past them, and adds baseVertex to each index.
        /// </summary>
        void SetData(VertexBufferData vertexData, IndexBufferData indexData, int baseVertex);

        /// <summary>
        /// Draws elements indices of the bound index buffer from byte indexOffset on, with the
        /// vertices of the bound vertex buffer.
        /// </summary>
        void DrawElements(int elements, int indexOffset);
    }
}

using System.Collections.Generic;
using Brivizo.Vertices;

namespace Brivizo.DrawBucketing
{
    /// <summary>
    /// The vertices and indices of neighbouring draw calls, with the draws to make from them.
    /// </summary>
    public readonly struct BucketBatch
    {
        public readonly VertexBufferData VertexData;
        public readonly IndexBufferData IndexData;
        public readonly List<BucketBatchCall> Calls;

        public BucketBatch(VertexBufferData vertexData, IndexBufferData indexData, List<BucketBatchCall> calls)
        {
            VertexData = vertexData;
            IndexData = indexData;
            Calls = calls;
        }
    }
}

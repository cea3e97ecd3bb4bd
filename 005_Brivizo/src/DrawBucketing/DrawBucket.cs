using System;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using Brivizo.Vertices;
using Microsoft.Xna.Framework.Harness;
using Microsoft.Xna.Framework;
using Brivizo.OpenGL.WebGL;

namespace Brivizo.DrawBucketing
{
    /// <summary>
    /// Holds queued draw calls in order. GetBatches groups neighbouring calls into batches, and
    /// Draw uploads each batch to the current GL buffer pair and issues its draws.
    /// </summary>
    public class DrawBucket : IEnumerable<IDrawCall>, IDisposable
    {
        #region Fields
        #region Protected fields
        protected List<IDrawCall> calls;
        #endregion

        #region Private fields

        VertexBufferData vertexData;
        IndexBufferData indexDataUInt, indexDataUShort;
        public BufferUsage BufferUsage = BufferUsage.Stream;

        GLBuffer[] vertexBuffers, indexBuffers;
        /// <summary>
        /// Two GL buffers of each kind alternate: after a batch is uploaded, the next upload goes
        /// to the other buffer.
        /// </summary>
        const int bufferCount = 2;
        int curBuffer = 0;

        int maxVertexBufferSize = defaultBufferSize;
        int maxIndexBufferSize = defaultBufferSize;
        const int defaultBufferSize = 1024;

        private List<BucketBatchCall> drawCalls;        
        GraphicsDevice graphicsDevice;
        bool disposed = false;
        #endregion

        #endregion

        #region Constructor and destructor
        protected DrawBucket(List<IDrawCall> calls)
        {
            // Set the call list
            this.calls = calls;            

            // Create the vertex and index buffers
            vertexData = new VertexBufferData(defaultBufferSize/4);
            // With the default of 1024, the UInt32 and vertex arrays start at 256 and the UInt16
            // array at 512.
            indexDataUInt = new IndexBufferData(IndexBufferType.UInt32, defaultBufferSize/4);
            indexDataUShort = new IndexBufferData(IndexBufferType.UInt16, defaultBufferSize/2);

            vertexBuffers = new GLBuffer[bufferCount];
            indexBuffers = new GLBuffer[bufferCount];
            for (int i = 0; i < bufferCount; i++) {
                vertexBuffers[i] = GL.CreateBuffer();
                indexBuffers[i] = GL.CreateBuffer();
            }

            // Every GL buffer needs storage of the current maximum size before the first Draw,
            // because later uploads only use BufferSubData at offset 0.
            InitGLBuffers();
            

            drawCalls = new List<BucketBatchCall>(128);

            // The device is captured here so the finalizer can pass the buffers to it.
            graphicsDevice = GraphicsDevice.Current;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DrawBucket"/> class.
        /// </summary>
        public DrawBucket()
            : this(new List<IDrawCall>())
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DrawBucket"/> class.
        /// </summary>
        /// <param name="capacity">The initial capacity.</param>
        public DrawBucket(int capacity)
            : this(new List<IDrawCall>(capacity))
        {

        }
        #endregion

        #region Public interface
        public void Add(IDrawCall item)
        {
            calls.Add(item);
        }

        public void Clear()
        {
            calls.Clear();
        }

        /// <summary>
        /// Only neighbouring calls are batched or merged, so the order of calls decides how many
        /// batches and draws result.
        /// </summary>
        public void Sort()
        {
            calls.Sort();
        }

        /// <summary>
        /// Sets the IDrawCalls vertices and indices in the vertex data and the specified index data.
        /// </summary>
        /// <param name="call">The IDrawCall to set.</param>
        /// <param name="indexData">The index data to set.</param>
        /// <param name="vertices">The number of vertices already in the batch.</param>
        protected virtual void SetData(IDrawCall call, IndexBufferData indexData, int vertices)
        {
            // Resize the vertex array to prevent overflows
            while (vertexData.Offset + call.VertexComponents >= vertexData.Length) {
                // Doubling uses >=, so afterwards there is strictly more room than needed: Offset
                // 200 plus 56 components on Length 256 grows it to 512.
                vertexData.Resize(vertexData.Length * 2);
            }

            // Resize the index array to prevent overflows
            while (indexData.Offset + call.IndexCount >= indexData.Length) {
                indexData.Resize(indexData.Length * 2);
            }

            // Add the IDrawCalls vertices and indices
            call.SetData(vertexData, indexData, vertices);
        }

        /// <summary>
        /// Returns a batch of draw calls to rendering.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<BucketBatch> GetBatches()
        {
            #region Principle
            #region 1. Batch the draw calls
            #region Layer one: Set Arrays
            // Clear the draw calls
            drawCalls.Clear();

            // Each pass of the outer loop builds and yields exactly one batch, starting at the
            // first call not yet used.
            int index = 0;
            while (index < calls.Count) {
                #region Layer two: single batch
                // Set batching variables
                int indexCount = 0;
                int indexOffset = 0;
                int vertices = 0;
                // Each batch writes from offset 0 into the same shared arrays, so a yielded batch
                // is only valid until the enumerator is advanced again.
                vertexData.Offset = 0;                
                indexDataUShort.Offset = 0;
                indexDataUInt.Offset = 0;

                // Get the index data matching the index type
                var indexData = calls[index].IndexType == IndexBufferType.UInt16 ? indexDataUShort : indexDataUInt;

                while (index < calls.Count) {
                    #region Layer three: Add IDrawCall to batch
                    // Get the draw call
                    IDrawCall curCall = calls[index];

                    // Check if the index format is compatible
                    if (curCall.IndexType != indexData.Type)                    
                        break;                    

                    // Check if we are going over maximum vertex count
                    if (vertices + curCall.VertexCount > indexData.MaxVertices) {
                        // Check if we actually have added any draw calls before failing
                        if (vertices != 0)
                            break;

                        // If not (which should happen very rarely), throw an overflowexception
                        throw new OverflowException(string.Format("IDrawCall contained {0} vertices but has an index buffer which holds at most {1}.", curCall.VertexCount, indexData.MaxVertices));
                    }

                    // Add vertices to the batch
                    SetData(curCall, indexData, vertices);
                    // The running vertex count is the base that the next call's indices are offset
                    // by.
                    vertices += curCall.VertexCount;
                    indexCount += curCall.IndexCount;

                    // Check if it is valid to merge this and next calls into one batch                     
                    if (!(index < (calls.Count - 1) && curCall.CanMergeWith(calls[index + 1]))) {
                        // Create the draw call
                        drawCalls.Add(new BucketBatchCall(indexOffset, indexCount, index));

                        // Set the offsets
                        indexCount = 0;
                        indexOffset = indexData.ByteOffset;
                    }

                    // Check if we're going to get some new vertex buffer                     
                    if (++index < calls.Count && curCall.VertexSpec != calls[index].VertexSpec)
                        break;
                    #endregion
                }

                // Calls merged so far whose merge the batch's end cuts off are drawn by the last of them.
                if (indexCount != 0)
                    drawCalls.Add(new BucketBatchCall(indexOffset, indexCount, index - 1));

                // Report the batch
                yield return new BucketBatch(vertexData, indexData, drawCalls);

                // Clear the draw call array
                drawCalls.Clear();
                #endregion
            }
            #endregion
            #endregion
            #endregion
        }

        #region Rendering
        void InitGLBuffers()
        {
            for (int i = 0; i < bufferCount; i++) {
                // Vertices
                GL.BindBuffer(GLConst.ARRAY_BUFFER, vertexBuffers[i]);
                GL.BufferDataNull(GLConst.ARRAY_BUFFER, maxVertexBufferSize, (int)BufferUsage);
            }

            for (int i = 0; i < bufferCount; i++) {
                // Indices
                GL.BindBuffer(GLConst.ELEMENT_ARRAY_BUFFER, indexBuffers[i]);
                GL.BufferDataNull(GLConst.ELEMENT_ARRAY_BUFFER, maxIndexBufferSize, (int)BufferUsage);
            }
        }
        /// <summary>
        /// Buffers only ever grow, by doubling: a maximum of 1024 and a request of 3000 give 4096.
        /// Both alternates are resized so that either can take the batch.
        /// </summary>
        void ResizeGLBuffers(int vertexSize, int indexSize)
        {
            if (vertexSize > maxVertexBufferSize) {
                // Resize until we have a suitable size
                while (vertexSize > maxVertexBufferSize) {
                    maxVertexBufferSize *= 2;
                }

                // Resize the buffers
                for (int i = 0; i < bufferCount; i++) {
                    // Vertices
                    GL.BindBuffer(GLConst.ARRAY_BUFFER, vertexBuffers[i]);
                    GL.BufferDataNull(GLConst.ARRAY_BUFFER, maxVertexBufferSize, (int)BufferUsage);
                }

                Console.WriteLine("Bucket vertex buffer size: " + maxVertexBufferSize);
            }
            if (indexSize > maxIndexBufferSize) {
                // Resize until we have a suitable size
                while (indexSize > maxIndexBufferSize) {
                    maxIndexBufferSize *= 2;
                }

                // Resize the buffers
                for (int i = 0; i < bufferCount; i++) {
                    // Indices
                    GL.BindBuffer(GLConst.ELEMENT_ARRAY_BUFFER, indexBuffers[i]);
                    GL.BufferDataNull(GLConst.ELEMENT_ARRAY_BUFFER, maxIndexBufferSize, (int)BufferUsage);
                }

                Console.WriteLine("Bucket index buffer size: " + maxIndexBufferSize);
            }
        }

        public void SwapBuffers()
        {
            // Move to next buffer
            ++curBuffer;
            if (curBuffer >= bufferCount)
                curBuffer = 0;
        }

        /// <summary>
        /// Draws this instance.
        /// </summary>
        public virtual void Draw()
        {
            // Get GL states
            int srcColor = GL.GetParameter(GLGetParameterInt.BLEND_SRC_RGB);
            int dstColor = GL.GetParameter(GLGetParameterInt.BLEND_DST_RGB);
            int srcAlpha = GL.GetParameter(GLGetParameterInt.BLEND_SRC_ALPHA);
            int dstAlpha = GL.GetParameter(GLGetParameterInt.BLEND_DST_ALPHA);
            int modeRgb = GL.GetParameter(GLGetParameterInt.BLEND_EQUATION_RGB);
            int modeAlpha = GL.GetParameter(GLGetParameterInt.BLEND_EQUATION_ALPHA);

            // Set batch and draw call counts
            BatchCount = 0;
            DrawCallCount = 0;
         

            // Go through all batches            
            foreach (var batch in GetBatches()) {
                #region Upload data
                bool hasBufferData = false;
                // A batch with no vertex or index bytes is not uploaded, and it does not cause a
                // buffer swap.
                if (batch.VertexData.ByteOffset > 0 && batch.IndexData.ByteOffset > 0) {
                    // Resize buffers if necessary
                    ResizeGLBuffers(batch.VertexData.ByteLength, batch.IndexData.ByteLength);

                    // Set the vertex buffer data
                    GL.BindBuffer(GLConst.ARRAY_BUFFER, CurrentVertexBuffer);                    
                    GL.BufferSubData(GLConst.ARRAY_BUFFER, 0, batch.VertexData.ByteOffset, batch.VertexData);

                    // Set the index buffer data
                    GL.BindBuffer(GLConst.ELEMENT_ARRAY_BUFFER, CurrentIndexBuffer);                    
                    GL.BufferSubData(GLConst.ELEMENT_ARRAY_BUFFER, 0, batch.IndexData.ByteOffset, batch.IndexData);

                    // Indicate that we have buffer data so we can swap buffers
                    hasBufferData = true;
                }
                #endregion

                // Go through all calls of the current batch
                foreach (var call in batch.Calls) {
                    // Draw with this call
                    calls[call.CallIndex].DrawElements(call.Elements, call.IndexOffset);
                        
                    ++DrawCallCount;
                }

                // Swap buffers if necessary
                if (hasBufferData)
                    SwapBuffers();
                ++BatchCount;
            }

            // Restore GL states
            GL.BlendFuncSeparate(srcColor, dstColor, srcAlpha, dstAlpha);
            GL.BlendEquationSeparate(modeRgb, modeAlpha);
        }
        #endregion

        /// <summary>
        /// Replacing a call takes effect at the next GetBatches or Draw.
        /// </summary>
        public IDrawCall this[int index] {
            get {
                return calls[index];
            }
            set {
                calls[index] = value;
            }
        }

        public int BatchCount { get; protected set; }
        public int DrawCallCount { get; protected set; }
        #endregion

        #region IEnumerable / IList implementations
        public List<IDrawCall>.Enumerator GetEnumerator()
        {
            return calls.GetEnumerator();
        }

        IEnumerator<IDrawCall> IEnumerable<IDrawCall>.GetEnumerator()
        {
            return calls.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return calls.GetEnumerator();
        }
        #endregion

        #region Disposing
        /// <summary>
        /// Releases the resources and GC handles allocated by this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // This makes repeated Dispose calls, or finalizing after Dispose, do nothing.
            if (disposed) return;

            // GL is called directly only on explicit disposal. The finalizer hands the buffers to
            // the graphics device instead.
            if (disposing) {
                // Delete GL buffers
                GL.DeleteBuffers(vertexBuffers);
                GL.DeleteBuffers(indexBuffers);
            }

            disposed = true;
        }

        ~DrawBucket()
        {
            Dispose(false);
                        
            // ToArray passes copies of the buffer arrays.
            graphicsDevice.Finalize(vertexBuffers.ToArray());
            graphicsDevice.Finalize(indexBuffers.ToArray());
        }
        #endregion

        #region Buffer accessors
        public GLBuffer CurrentVertexBuffer {
            get {
                return vertexBuffers[curBuffer];
            }
        }

        public GLBuffer CurrentIndexBuffer {
            get {
                return indexBuffers[curBuffer];
            }
        }
        #endregion

        #region List<IDrawCall> implementation

        public int Count {
            get { return calls.Count; }
        }

        #endregion

    }
}

namespace Brivizo.DrawBucketing
{
    /// <summary>
    /// One draw of a batch: Elements indices from byte IndexOffset on, drawn by the call at
    /// CallIndex in the bucket.
    /// </summary>
    public readonly struct BucketBatchCall
    {
        public readonly int IndexOffset;
        public readonly int Elements;
        public readonly int CallIndex;

        public BucketBatchCall(int indexOffset, int indexCount, int callIndex)
        {
            IndexOffset = indexOffset;
            Elements = indexCount;
            CallIndex = callIndex;
        }
    }
}

namespace Brivizo
{
    /// <summary>
    /// A delegate used for ParallelTick. 
    /// </summary>
    /// <param name="resumable">The object being ticked.</param>
    public delegate void TickDelegate(Resumable resumable);
}

namespace Buffers
{
    /// <summary>
    /// One extent: the file offset in blocks, the first disk block, and the block count.
    /// </summary>
    internal struct ExtentEntry
    {
        public ulong Offset;
        public ulong StartBlock;
        public uint BlockCount;
    }
}

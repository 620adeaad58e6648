namespace Buffers
{
    /// <summary>
    /// One run of a run list: the first block (or cluster) and the number of blocks it covers.
    /// </summary>
    internal struct DataRun
    {
        public uint FirstBlock;
        public uint BlockCount;
    }
}

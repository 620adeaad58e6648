namespace Buffers
{
    // Walks a byte range chunk by chunk (InitChunkCursor / HasChunkRemaining / AdvanceChunkCursor).
    // ChunkIndex/ChunkOffset/ChunkLength describe the current chunk; StartOffset/TotalLength the whole range.
    internal struct ClusterRange
    {
        public uint ChunkIndex;
        public uint ChunkOffset;
        public uint ChunkLength;
        public uint ChunkSize;
        public ulong StartOffset;
        public ulong TotalLength;
        public ulong Remaining;
    }
}

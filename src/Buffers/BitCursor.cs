namespace Buffers
{
    // Walks a byte range unit by unit (InitBitCursor / HasBitsRemaining / AdvanceBitCursor).
    // SectorIndex/SectorOffset/SectorLength describe the current unit; StartOffset/TotalLength the whole range.
    internal struct BitCursor
    {
        public uint SectorIndex;
        public uint SectorOffset;
        public uint SectorLength;
        public uint UnitSize;
        public uint StartOffset;
        public uint TotalLength;
        public uint Remaining;
    }
}

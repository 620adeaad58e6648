using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// A 16-byte header; PacketList steps through these by HeaderSize().
    /// </summary>
    internal class CompactHeader
    {
        public BufferPointer Data;

        private static uint recordSize = 16u;
        public static uint HeaderSize() { uint size = CompactHeader.recordSize; return size; }

        public CompactHeader(BufferPointer buffer) { this.Data = buffer; }

        public static BufferPointer ToBuffer(CompactHeader record) { BufferPointer buffer = record.Data; return buffer; }
    }
}

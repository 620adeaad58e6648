using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// A 16-byte record; SegmentList2 steps through these by RecordSize().
    /// </summary>
    internal class Quote
    {
        public BufferPointer Data;

        private static uint recordSize = 16u;
        public static uint RecordSize() { uint size = Quote.recordSize; return size; }

        public Quote(BufferPointer buffer) { this.Data = buffer; }

        public static BufferPointer ToBuffer(Quote record) { BufferPointer buffer = record.Data; return buffer; }
    }
}

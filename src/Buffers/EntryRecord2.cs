using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// A 32-byte entry record; BlockList2 steps through these by RecordSize().
    /// </summary>
    internal class EntryRecord2
    {
        public BufferPointer Data;

        private static uint recordSize = 32u;
        public static uint RecordSize() { uint size = EntryRecord2.recordSize; return size; }

        public EntryRecord2(BufferPointer buffer) { this.Data = buffer; }

        public static BufferPointer ToBuffer(EntryRecord2 record) { BufferPointer buffer = record.Data; return buffer; }
    }
}

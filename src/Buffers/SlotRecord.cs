using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// One 16-byte cell of the 26-column slot grid in LargeRecord2.
    /// </summary>
    internal class SlotRecord
    {
        public BufferPointer Buffer;

        private static uint recordSize = 16u;
        public static uint RecordSize() { uint size = SlotRecord.recordSize; return size; }

        public SlotRecord(BufferPointer buffer) { this.Buffer = buffer; }
    }
}

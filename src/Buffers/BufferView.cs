using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// The 248-byte HFS+ catalog file record (ByteSearch.HfsLvmTokens.cs reads it whole); EntryView and
    /// EntrySpan2 step through these by GetRecordSize().
    /// </summary>
    internal class BufferView
    {
        public BufferPointer Data;

        private static uint recordSize = 248u;
        public static uint GetRecordSize() { uint size = BufferView.recordSize; return size; }

        public BufferView(BufferPointer buffer) { this.Data = buffer; }

        public static BufferPointer GetBufferView(BufferView record) { BufferPointer buffer = record.Data; return buffer; }
        public static BytePointer ToBytePointer(BufferView record) { BytePointer pointer = BufferPointer.ToBytePointer(ref record.Data); return pointer; }
    }
}

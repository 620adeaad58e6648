using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// A 40-byte frame header; EntryList3 steps through these by BufferSize().
    /// </summary>
    internal class FrameHeader
    {
        public BufferPointer Buffer;

        private static uint recordSize = 40u;
        public static uint BufferSize() { uint size = FrameHeader.recordSize; return size; }

        public FrameHeader(BufferPointer buffer) { this.Buffer = buffer; }

        public static BufferPointer ToBuffer(FrameHeader record) { BufferPointer buffer = record.Buffer; return buffer; }
    }
}

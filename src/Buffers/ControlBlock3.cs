using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// A 32-byte control header; ChunkList4 steps through these by HeaderSize().
    /// </summary>
    internal class ControlBlock3
    {
        public BufferPointer Data;

        private static uint recordSize = 32u;
        public static uint HeaderSize() { uint size = ControlBlock3.recordSize; return size; }

        public ControlBlock3(BufferPointer buffer) { this.Data = buffer; }

        public static BufferPointer ToBuffer(ControlBlock3 record) { BufferPointer buffer = record.Data; return buffer; }
    }
}

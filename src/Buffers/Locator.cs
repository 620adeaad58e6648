using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// A 24-byte locator entry (code, data space, data length, reserved, 64-bit data offset).
    /// </summary>
    internal class Locator
    {
        public BufferPointer Handle;

        private static uint recordSize = 24u;
        public static uint GetSize() { uint size = Locator.recordSize; return size; }

        public Locator(BufferPointer buffer) { this.Handle = buffer; }

        public static BufferPointer ToPointer(Locator record) { BufferPointer buffer = record.Handle; return buffer; }
        public static BytePointer ToBytePointer(Locator record) { BytePointer pointer = BufferPointer.ToBytePointer(ref record.Handle); return pointer; }
    }
}

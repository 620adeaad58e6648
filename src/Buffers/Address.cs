using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// An 8-byte address record; consecutive records sit GetSize() bytes apart.
    /// </summary>
    internal class Address
    {
        public BufferPointer Handle;

        private static uint recordSize = 8u;
        public static uint GetSize() { uint size = Address.recordSize; return size; }

        public Address(BufferPointer buffer) { this.Handle = buffer; }

        public static BufferPointer ToPointer(Address record) { BufferPointer buffer = record.Handle; return buffer; }
        public static BytePointer ToBytePointer(Address record) { BytePointer pointer = BufferPointer.ToBytePointer(ref record.Handle); return pointer; }
    }
}

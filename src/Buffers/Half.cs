using System;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// A 2-byte name length (in UTF-16 units) inside an HFS+ thread record.
    /// </summary>
    internal class Half
    {
        public BufferPointer Buffer;

        public ushort Value {
            get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); ShortCursor cursor = ShortCursor.FromBuffer(ref field); return ShortCursor.ToReader(ref cursor).Read(); }
            set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); }
        } // offset = 0

        public Half()
        {
            this.Buffer = new BufferPointer(new ByteArrayMemory(new byte[(int)Half.HalfSize()]), 0);
        }

        public static Half Identity(Half value)
        {
            return value;
        }

        public static BufferPointer ToAddress(Half value)
        {
            return value.Buffer;
        }

        public static uint HalfSize()
        {
            return 2u;
        }
    }
}

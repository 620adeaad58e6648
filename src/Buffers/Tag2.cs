using System;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// A 2-byte record offset from the table at the end of an HFS+ B-tree node.
    /// </summary>
    internal class Tag2
    {
        public BufferPointer Buffer;

        public ushort Id {
            get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); ShortCursor cursor = ShortCursor.FromBuffer(ref field); return ShortCursor.ToReader(ref cursor).Read(); }
            set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); }
        } // offset = 0

        public Tag2()
        {
            this.Buffer = new BufferPointer(new ByteArrayMemory(new byte[(int)Tag2.TagSize()]), 0);
        }

        public static Tag2 Reference(Tag2 value)
        {
            return value;
        }

        public static BufferPointer ToBytes(Tag2 value)
        {
            return value.Buffer;
        }

        public static uint TagSize()
        {
            return 2u;
        }
    }
}

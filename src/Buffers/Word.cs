using System;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// The 2-byte key length at the start of an HFS+ B-tree record.
    /// </summary>
    internal class Word
    {
        public BufferPointer Buffer;

        public ushort Id {
            get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); ShortCursor cursor = ShortCursor.FromBuffer(ref field); return ShortCursor.ToReader(ref cursor).Read(); }
            set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); }
        } // offset = 0

        public Word()
        {
            this.Buffer = new BufferPointer(new ByteArrayMemory(new byte[(int)Word.WordSize()]), 0);
        }

        public static Word Reference(Word value)
        {
            return value;
        }

        public static BufferPointer ToBytes(Word value)
        {
            return value.Buffer;
        }

        public static uint WordSize()
        {
            return 2u;
        }
    }
}

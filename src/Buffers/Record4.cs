using System;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// HFS+ catalog key with its length field: key length, parent id, name length and up to 255 UTF-16 units (518 bytes).
    /// </summary>
    internal class Record4
    {
        public BufferPointer Buffer;

        public ushort KeyLength {
            get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); ShortCursor cursor = ShortCursor.FromBuffer(ref field); return ShortCursor.ToReader(ref cursor).Read(); }
            set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); }
        } // offset = 0
        public uint ParentId {
            get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 2); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); return UIntPointer.ToUIntReader(ref pointer).ReadUInt(); }
            set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 2); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); }
        } // offset = 2
        public ushort NameLength {
            get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 6); ShortCursor cursor = ShortCursor.FromBuffer(ref field); return ShortCursor.ToReader(ref cursor).Read(); }
            set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 6); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); }
        } // offset = 6
        public BufferPointer Name {
            get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); return field; }
        } // offset = 8

        public Record4()
        {
            this.Buffer = new BufferPointer(new ByteArrayMemory(new byte[(int)Record4.RecordSize()]), 0);
        }

        public Record4(BufferPointer buffer)
        {
            this.Buffer = buffer;
        }

        public static Record4 Identity(Record4 value)
        {
            return value;
        }

        public static BufferPointer ToAddress(Record4 value)
        {
            return value.Buffer;
        }

        public static uint RecordSize()
        {
            return 518u;
        }
    }
}

using System;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// HFS+ thread record over a caller's buffer: record type, reserved, parent id, then the node
    /// name (length in UTF-16 units at 8, the units from 10).
    /// </summary>
    internal struct RecordSlice
    {
        public BufferPointer Buffer;

        public RecordSlice(BufferPointer buffer)
        {
            this.Buffer = buffer;
        }

        public static RecordSlice FromBuffer(BufferPointer buffer)
        {
            return new RecordSlice(buffer);
        }

        public static BufferPointer ToBuffer(RecordSlice slice)
        {
            return slice.Buffer;
        }


        public uint ParentId {
            get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); return UIntPointer.ToUIntReader(ref pointer).ReadUInt(); }
        } // offset = 4

        public ushort NameLength {
            get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); ShortCursor cursor = ShortCursor.FromBuffer(ref field); return ShortCursor.ToReader(ref cursor).Read(); }
        } // offset = 8

        public BufferPointer Name {
            get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 10); return field; }
        } // offset = 10
    }
}

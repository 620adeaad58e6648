using System;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// HFS+ B-tree node descriptor (14 bytes): Key = forward link, Value = backward link, Kind
    /// (-1 leaf, 0 index, 1 header, 2 map), Height, Width = record count.
    /// </summary>
    internal class Record3
    {
        public BufferPointer Buffer;

        public uint Key {
            get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); return UIntPointer.ToUIntReader(ref pointer).ReadUInt(); }
            set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); }
        } // offset = 0
        public uint Value {
            get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); return UIntPointer.ToUIntReader(ref pointer).ReadUInt(); }
            set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); }
        } // offset = 4
        public byte Kind {
            get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); return BufferPointer.ToReader(ref field).ReadByte(); }
            set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); BufferPointer.ToReader(ref field).WriteByte(value); }
        } // offset = 8
        public ushort Width {
            get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 10); ShortCursor cursor = ShortCursor.FromBuffer(ref field); return ShortCursor.ToReader(ref cursor).Read(); }
            set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 10); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); }
        } // offset = 10

        public Record3()
        {
            this.Buffer = new BufferPointer(new ByteArrayMemory(new byte[(int)Record3.RecordSize()]), 0);
        }

        public static Record3 Reference(Record3 value)
        {
            return value;
        }

        public static BufferPointer ToBytes(Record3 value)
        {
            return value.Buffer;
        }

        public static uint RecordSize()
        {
            return 14u;
        }
    }
}

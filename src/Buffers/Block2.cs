using System;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// HFS+ B-tree header record (106 bytes), in host order after ByteSearch.ConvertBlock. The
    /// names follow ByteSearch.HfsLvmTokens.cs: Length = tree depth, Signature = root node, Capacity = leaf
    /// records, Stride = first leaf node, Flags = node size, Version = maximum key length,
    /// Position = total nodes.
    /// </summary>
    internal class Block2
    {
        public BufferPointer Buffer;

        public ushort Length {
            get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); ShortCursor cursor = ShortCursor.FromBuffer(ref field); return ShortCursor.ToReader(ref cursor).Read(); }
            set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); }
        } // offset = 0
        public uint Signature {
            get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 2); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); return UIntPointer.ToUIntReader(ref pointer).ReadUInt(); }
            set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 2); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); }
        } // offset = 2
        public uint Capacity {
            get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 6); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); return UIntPointer.ToUIntReader(ref pointer).ReadUInt(); }
            set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 6); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); }
        } // offset = 6
        public uint Stride {
            get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 10); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); return UIntPointer.ToUIntReader(ref pointer).ReadUInt(); }
            set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 10); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); }
        } // offset = 10
        public ushort Flags {
            get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 18); ShortCursor cursor = ShortCursor.FromBuffer(ref field); return ShortCursor.ToReader(ref cursor).Read(); }
            set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 18); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); }
        } // offset = 18
        public ushort Version {
            get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 20); ShortCursor cursor = ShortCursor.FromBuffer(ref field); return ShortCursor.ToReader(ref cursor).Read(); }
            set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 20); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); }
        } // offset = 20
        public uint Position {
            get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 22); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); return UIntPointer.ToUIntReader(ref pointer).ReadUInt(); }
            set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 22); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); }
        } // offset = 22
        public byte CompareType {
            get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 37); return BufferPointer.ToReader(ref field).ReadByte(); }
            set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 37); BufferPointer.ToReader(ref field).WriteByte(value); }
        } // offset = 37
        public uint Attributes {
            get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 38); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); return UIntPointer.ToUIntReader(ref pointer).ReadUInt(); }
            set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 38); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); }
        } // offset = 38

        public Block2()
        {
            this.Buffer = new BufferPointer(new ByteArrayMemory(new byte[(int)Block2.BlockSize()]), 0);
        }

        public static Block2 Reference(Block2 value)
        {
            return value;
        }

        public static BufferPointer ToBytes(Block2 value)
        {
            return value.Buffer;
        }

        public static uint BlockSize()
        {
            return 106u;
        }
    }
}

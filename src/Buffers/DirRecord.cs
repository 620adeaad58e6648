using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// ext2 directory entry: inode, record length, name length, name.
	/// </summary>
	internal class DirRecord
	{
		public BufferPointer Buffer;
		public uint Inode { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 0
		public ushort RecordLength { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 4
		public byte NameLength { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 6); byte result = BufferPointer.ToReader(ref field).ReadByte(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 6); BufferPointer.ToReader(ref field).WriteByte(value); } } // offset = 6
		public BufferPointer Name { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); return field; } } // offset = 8

		private static uint recordSize = 8u;
		public static uint RecordSize() { uint size = DirRecord.recordSize; return size; }
		public DirRecord(DirRecord source) { this.Buffer = source.Buffer; }
		public DirRecord(BufferPointer buffer) { this.Buffer = buffer; }
		public DirRecord() { BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)DirRecord.RecordSize()]), 0); this.Buffer = buffer; }
	}
}

using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// ext2 block group descriptor (32 bytes): block bitmap, inode table, free block count.
	/// </summary>
	internal class SmallRecord
	{
		public BufferPointer Buffer;
		public uint UInt32At0 { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 0
		public uint UInt32At8 { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 8
		public ushort UInt16At12 { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 12); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 12); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 12

		private static uint recordSize = 32u;
		public static uint DefaultSize() { uint size = SmallRecord.recordSize; return size; }
		public SmallRecord(SmallRecord source) { this.Buffer = source.Buffer; }
		public SmallRecord(BufferPointer buffer) { this.Buffer = buffer; }
		public SmallRecord() { BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)SmallRecord.DefaultSize()]), 0); this.Buffer = buffer; }
		public static SmallRecord Identity(SmallRecord source) { return source; }
		public static BytePointer ToBytePointer(SmallRecord record) { BytePointer pointer = BufferPointer.ToBytePointer(ref record.Buffer); return pointer; }
		public static BufferPointer ToBufferPointer(SmallRecord record) { BufferPointer buffer = record.Buffer; return buffer; }
	}
}

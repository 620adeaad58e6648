using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// ext2 superblock (1024 bytes at byte 1024 of the volume).
	/// </summary>
	internal class BufferRecord
	{
		public BufferPointer Buffer;
		public uint UInt32At4 { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 4
		public uint UInt32At20 { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 20); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 20); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 20
		public uint UInt32At24 { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 24); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 24); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 24
		public uint UInt32At32 { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 32); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 32); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 32
		public uint UInt32At40 { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 40); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 40); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 40
		public ushort UInt16At56 { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 56); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 56); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 56
		public ushort UInt16At88 { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 88); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 88); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 88

		private static uint recordSize = 1024u;
		public static uint DefaultSize() { uint size = BufferRecord.recordSize; return size; }
		public BufferRecord(BufferRecord source) { this.Buffer = source.Buffer; }
		public BufferRecord(BufferPointer buffer) { this.Buffer = buffer; }
		public BufferRecord() { BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)BufferRecord.DefaultSize()]), 0); this.Buffer = buffer; }
		public static BufferRecord Identity(BufferRecord source) { return source; }
		public static BytePointer ToBytePointer(BufferRecord record) { BytePointer pointer = BufferPointer.ToBytePointer(ref record.Buffer); return pointer; }
		public static BufferPointer ToBufferPointer(BufferRecord record) { BufferPointer buffer = record.Buffer; return buffer; }
	}
}

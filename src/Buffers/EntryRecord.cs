using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// ext4 extent header (12 bytes): ShortAt0 magic 0xF30A, ShortAt2 entry count, ShortAt4 max entries, ShortAt6 depth.
	/// </summary>
	internal class EntryRecord
	{
		public BufferPointer Buffer;
		public ushort ShortAt0 { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 0
		public ushort ShortAt2 { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 2); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 2); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 2
		public ushort ShortAt4 { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 4
		public ushort ShortAt6 { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 6); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 6); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 6

		private static uint recordSize = 12u;
		public static uint BufferSize() { uint size = EntryRecord.recordSize; return size; }
		public EntryRecord(EntryRecord source) { this.Buffer = source.Buffer; }
		public EntryRecord(BufferPointer buffer) { this.Buffer = buffer; }
		public EntryRecord() { BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)EntryRecord.BufferSize()]), 0); this.Buffer = buffer; }
		public static BufferPointer ToBuffer(EntryRecord record) { BufferPointer buffer = record.Buffer; return buffer; }
	}
}

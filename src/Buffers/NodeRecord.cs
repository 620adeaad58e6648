using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// ext4 extent (leaf entry, 12 bytes): UIntAt0 first logical block, ShortAt4 length, UIntAt8 first physical block (low 32 bits).
	/// </summary>
	internal class NodeRecord
	{
		public BufferPointer Buffer;
		public uint UIntAt0 { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 0
		public ushort ShortAt4 { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 4
		public uint UIntAt8 { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 8

		private static uint recordSize = 12u;
		public static uint BufferSize() { uint size = NodeRecord.recordSize; return size; }
		public NodeRecord(NodeRecord source) { this.Buffer = source.Buffer; }
		public NodeRecord(BufferPointer buffer) { this.Buffer = buffer; }
		public NodeRecord() { BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)NodeRecord.BufferSize()]), 0); this.Buffer = buffer; }
		public static BufferPointer ToBuffer(NodeRecord record) { BufferPointer buffer = record.Buffer; return buffer; }
	}
}

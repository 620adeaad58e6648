using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// ext4 extent index (12 bytes): UIntAt0 first logical block, UIntAt4 child node block (low 32 bits).
	/// </summary>
	internal class LeafRecord
	{
		public BufferPointer Buffer;
		public uint UIntAt0 { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 0
		public uint UIntAt4 { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 4

		private static uint recordSize = 12u;
		public static uint BufferSize() { uint size = LeafRecord.recordSize; return size; }
		public LeafRecord(LeafRecord source) { this.Buffer = source.Buffer; }
		public LeafRecord(BufferPointer buffer) { this.Buffer = buffer; }
		public LeafRecord() { BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)LeafRecord.BufferSize()]), 0); this.Buffer = buffer; }
		public static BufferPointer ToBuffer(LeafRecord record) { BufferPointer buffer = record.Buffer; return buffer; }
	}
}

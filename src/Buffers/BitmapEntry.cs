using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// exFAT allocation bitmap directory entry (type 0x81), 32 bytes.
	/// </summary>
	internal class BitmapEntry
	{
		public BufferPointer Buffer;
		public uint FirstCluster { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 20); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 20); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 20
		public ulong DataLength { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 24); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 24); BufferCursor cursor = BufferCursor.FromPointer(ref field); BufferCursor.ToReader(ref cursor).WriteValue(value); } } // offset = 24

		private static uint recordSize = 32u;
		public static uint RecordSize() { uint size = BitmapEntry.recordSize; return size; }
		public BitmapEntry(BitmapEntry source) { this.Buffer = source.Buffer; }
		public BitmapEntry(BufferPointer buffer) { this.Buffer = buffer; }
		public BitmapEntry() { BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)BitmapEntry.RecordSize()]), 0); this.Buffer = buffer; }
		public BitmapEntry CopyFrom(BitmapEntry source) { BytePointer pointer = BufferPointer.ToBytePointer(ref source.Buffer); BufferPointer.CopyFromBytes(ref pointer, ref this.Buffer, (int)RecordSize()); BitmapEntry self = this; return self; }
	}
}

using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// exFAT stream extension directory entry (type 0xC0), 32 bytes. Flags bit 1 set means the clusters are contiguous (no FAT chain).
	/// </summary>
	internal class StreamEntry
	{
		public BufferPointer Buffer;
		public byte Flags { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 1); byte result = BufferPointer.ToReader(ref field).ReadByte(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 1); BufferPointer.ToReader(ref field).WriteByte(value); } } // offset = 1
		public byte NameLength { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 3); byte result = BufferPointer.ToReader(ref field).ReadByte(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 3); BufferPointer.ToReader(ref field).WriteByte(value); } } // offset = 3
		public ushort NameHash { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 4
		public ulong ValidDataLength { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); BufferCursor cursor = BufferCursor.FromPointer(ref field); BufferCursor.ToReader(ref cursor).WriteValue(value); } } // offset = 8
		public uint FirstCluster { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 20); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 20); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 20
		public ulong DataLength { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 24); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 24); BufferCursor cursor = BufferCursor.FromPointer(ref field); BufferCursor.ToReader(ref cursor).WriteValue(value); } } // offset = 24

		private static uint recordSize = 32u;
		public static uint RecordSize() { uint size = StreamEntry.recordSize; return size; }
		public StreamEntry(StreamEntry source) { this.Buffer = source.Buffer; }
		public StreamEntry(BufferPointer buffer) { this.Buffer = buffer; }
		public StreamEntry() { BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)StreamEntry.RecordSize()]), 0); this.Buffer = buffer; }
		public StreamEntry CopyFrom(StreamEntry source) { BytePointer pointer = BufferPointer.ToBytePointer(ref source.Buffer); BufferPointer.CopyFromBytes(ref pointer, ref this.Buffer, (int)RecordSize()); StreamEntry self = this; return self; }
	}
}

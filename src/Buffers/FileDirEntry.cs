using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// exFAT file directory entry (type 0x85), 32 bytes. Created holds the attributes word, Modified/Accessed/Extra the create, modify and access timestamps, Attributes the create 10 ms increment.
	/// </summary>
	internal class FileDirEntry
	{
		public BufferPointer Buffer;
		public byte SecondaryCount { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 1); byte result = BufferPointer.ToReader(ref field).ReadByte(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 1); BufferPointer.ToReader(ref field).WriteByte(value); } } // offset = 1
		public ushort SetChecksum { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 2); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 2); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 2
		public uint Created { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 4
		public uint Modified { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 8
		public uint Accessed { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 12); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 12); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 12
		public uint Extra { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 16); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 16); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 16
		public byte Attributes { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 20); byte result = BufferPointer.ToReader(ref field).ReadByte(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 20); BufferPointer.ToReader(ref field).WriteByte(value); } } // offset = 20

		private static uint recordSize = 32u;
		public static uint RecordSize() { uint size = FileDirEntry.recordSize; return size; }
		public FileDirEntry(FileDirEntry source) { this.Buffer = source.Buffer; }
		public FileDirEntry(BufferPointer buffer) { this.Buffer = buffer; }
		public FileDirEntry() { BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)FileDirEntry.RecordSize()]), 0); this.Buffer = buffer; }
		public FileDirEntry CopyFrom(FileDirEntry source) { BytePointer pointer = BufferPointer.ToBytePointer(ref source.Buffer); BufferPointer.CopyFromBytes(ref pointer, ref this.Buffer, (int)RecordSize()); FileDirEntry self = this; return self; }
	}
}

using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// exFAT file name directory entry (type 0xC1), 32 bytes: up to 15 UTF-16 characters from offset 2.
	/// </summary>
	internal class NameEntry
	{
		public BufferPointer Buffer;
		public BufferPointer NameChars { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 2); return field; } } // offset = 2

		private static uint recordSize = 32u;
		public static uint RecordSize() { uint size = NameEntry.recordSize; return size; }
		public NameEntry(NameEntry source) { this.Buffer = source.Buffer; }
		public NameEntry(BufferPointer buffer) { this.Buffer = buffer; }
		public NameEntry() { BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)NameEntry.RecordSize()]), 0); this.Buffer = buffer; }
		public NameEntry CopyFrom(NameEntry source) { BytePointer pointer = BufferPointer.ToBytePointer(ref source.Buffer); BufferPointer.CopyFromBytes(ref pointer, ref this.Buffer, (int)RecordSize()); NameEntry self = this; return self; }
	}
}

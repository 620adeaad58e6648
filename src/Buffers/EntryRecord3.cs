using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// First metadata record of the probe in ByteSearch.LoadMetadata (read 1 MiB past the given sector).
	/// </summary>
	internal class EntryRecord3
	{
		public BufferPointer Buffer;
		public uint Key { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 0
		public uint Index { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 4
		public ulong Created { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); BufferCursor cursor = BufferCursor.FromPointer(ref field); BufferCursor.ToReader(ref cursor).WriteValue(value); } } // offset = 8
		public ulong Modified { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 16); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 16); BufferCursor cursor = BufferCursor.FromPointer(ref field); BufferCursor.ToReader(ref cursor).WriteValue(value); } } // offset = 16

		private static uint recordSize = 24u;
		public static uint RecordSize() { uint size = EntryRecord3.recordSize; return size; }
		public EntryRecord3()
		{
			BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)EntryRecord3.RecordSize()]), 0);
			this.Buffer = buffer;
		}
		/// <summary>
		/// Returns the same record, not a copy.
		/// </summary>
		public static EntryRecord3 Duplicate(EntryRecord3 source) { EntryRecord3 result = source; return result; }
		public static BufferPointer GetBuffer(EntryRecord3 record) { BufferPointer buffer = record.Buffer; return buffer; }
		/// <summary>
		/// Copies one whole record of bytes from source into this record and returns this.
		/// </summary>
		public EntryRecord3 CopyFrom(EntryRecord3 source) { BytePointer pointer = BufferPointer.ToBytePointer(ref source.Buffer); BufferPointer.CopyFromBytes(ref pointer, ref this.Buffer, (int)RecordSize()); EntryRecord3 self = this; return self; }
	}
}

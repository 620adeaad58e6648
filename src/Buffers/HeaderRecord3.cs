using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// VHD parent locator entry (24 bytes): platform code at 0, data space at 4, data length at 8,
	/// reserved at 12, data offset at 16.
	/// </summary>
	internal class HeaderRecord3
	{
		public BufferPointer Buffer;
		public uint Id { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 0
		public uint Version { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 4
		public uint Length { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 8
		public uint Flags { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 12); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 12); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 12
		public ulong Timestamp { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 16); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 16); BufferCursor cursor = BufferCursor.FromPointer(ref field); BufferCursor.ToReader(ref cursor).WriteValue(value); } } // offset = 16

		private static uint recordSize = 24u;
		public static uint RecordSize() { uint size = HeaderRecord3.recordSize; return size; }
		public HeaderRecord3(HeaderRecord3 source) { this.Buffer = source.Buffer; }
		public HeaderRecord3(BufferPointer buffer) { this.Buffer = buffer; }
		public HeaderRecord3()
		{
			BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)HeaderRecord3.RecordSize()]), 0);
			this.Buffer = buffer;
		}
		public HeaderRecord3 CopyFrom(HeaderRecord3 source) { BytePointer pointer = BufferPointer.ToBytePointer(ref source.Buffer); BufferPointer.CopyFromBytes(ref pointer, ref this.Buffer, (int)RecordSize()); HeaderRecord3 self = this; return self; }
		public static HeaderRecord3 Duplicate(HeaderRecord3 source) { HeaderRecord3 result = source; return result; }
	}
}

using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// VMDK sparse extent header (512 bytes, little-endian), as read from sector 0 of the extent.
	/// </summary>
	internal class HeaderBuffer
	{
		public BufferPointer Buffer;
		/// <summary>
		/// "KDMV" (0x564D444B) for a hosted sparse extent.
		/// </summary>
		public uint Magic { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 0
		public uint Version { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 4
		/// <summary>
		/// Bit 0x10000: grains are compressed; bit 0x20000: grains carry markers.
		/// </summary>
		public uint Flags { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 8
		/// <summary>
		/// Extent size in 512-byte sectors.
		/// </summary>
		public ulong Capacity { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 12); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 12); BufferCursor cursor = BufferCursor.FromPointer(ref field); BufferCursor.ToReader(ref cursor).WriteValue(value); } } // offset = 12
		/// <summary>
		/// Low half of the 64-bit grain size in sectors.
		/// </summary>
		public uint GrainSectors { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 20); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 20); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 20
		/// <summary>
		/// Low halves of the 64-bit embedded descriptor offset and size, in sectors.
		/// </summary>
		public uint DescriptorOffset { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 28); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 28); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 28
		public uint DescriptorSize { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 36); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 36); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 36
		/// <summary>
		/// Entries per grain table.
		/// </summary>
		public uint TableEntries { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 44); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 44); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 44
		/// <summary>
		/// Redundant grain directory, in sectors.
		/// </summary>
		public ulong BackupDirectoryOffset { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 48); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 48); BufferCursor cursor = BufferCursor.FromPointer(ref field); BufferCursor.ToReader(ref cursor).WriteValue(value); } } // offset = 48
		/// <summary>
		/// Grain directory, in sectors.
		/// </summary>
		public ulong DirectoryOffset { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 56); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 56); BufferCursor cursor = BufferCursor.FromPointer(ref field); BufferCursor.ToReader(ref cursor).WriteValue(value); } } // offset = 56
		/// <summary>
		/// Sectors before the first grain: header, descriptor, directories and grain tables.
		/// </summary>
		public ulong Overhead { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 64); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } } // offset = 64
		/// <summary>
		/// Unclean-shutdown byte followed by the three line-end check characters "\n", " ", "\r".
		/// </summary>
		public uint LineEndMarker { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 72); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 72); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 72
		/// <summary>
		/// Last line-end check character "\n" and the low byte of the compression algorithm.
		/// </summary>
		public ushort Layout { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 76); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 76); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 76

		private static uint recordSize = 512u;
		public static uint Size() { uint size = HeaderBuffer.recordSize; return size; }
		public HeaderBuffer(BufferPointer buffer) { this.Buffer = buffer; }
		public HeaderBuffer()
		{
			BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)HeaderBuffer.Size()]), 0);
			this.Buffer = buffer;
		}
		/// <summary>
		/// Returns the same record, not a copy.
		/// </summary>
		public static HeaderBuffer Wrap(HeaderBuffer source) { HeaderBuffer result = source; return result; }
		public static BufferPointer ToBuffer(HeaderBuffer record) { BufferPointer buffer = record.Buffer; return buffer; }
		/// <summary>
		/// Copies one whole record of bytes from source into this record and returns this.
		/// </summary>
		public HeaderBuffer CopyFrom(HeaderBuffer source) { BytePointer pointer = BufferPointer.ToBytePointer(ref source.Buffer); BufferPointer.CopyFromBytes(ref pointer, ref this.Buffer, (int)Size()); HeaderBuffer self = this; return self; }
	}
}

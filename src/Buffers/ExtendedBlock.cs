using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// VHD dynamic disk header (1024 bytes, big-endian on disk): cookie, data offset, table offset at
	/// 16, version at 24, max table entries at 28, block size at 32, checksum at 36, parent name at 64,
	/// parent locators at 576.
	/// </summary>
	internal class ExtendedBlock
	{
		public BufferPointer Buffer;
		public BufferPointer Preamble { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); return field; } } // offset = 0
		public ulong Counter { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); BufferCursor cursor = BufferCursor.FromPointer(ref field); BufferCursor.ToReader(ref cursor).WriteValue(value); } } // offset = 8
		public ulong Marker { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 16); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 16); BufferCursor cursor = BufferCursor.FromPointer(ref field); BufferCursor.ToReader(ref cursor).WriteValue(value); } } // offset = 16
		public uint Version { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 24); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 24); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 24
		public uint Revision { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 28); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 28); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 28
		public uint Index { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 32); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 32); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 32
		public uint Timestamp { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 56); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 56); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 56
		public uint Status { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 60); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 60); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 60
		public BufferPointer Extra { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 64); return field; } } // offset = 64
		public BufferPointer Trailer { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 768); return field; } } // offset = 768

		private static uint recordSize = 1024u;
		public static uint ByteSize() { uint size = ExtendedBlock.recordSize; return size; }
		public ExtendedBlock(ExtendedBlock source) { this.Buffer = source.Buffer; }
		public ExtendedBlock(BufferPointer buffer) { this.Buffer = buffer; }
		public ExtendedBlock()
		{
			BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)ExtendedBlock.ByteSize()]), 0);
			this.Buffer = buffer;
		}
		public ExtendedBlock CopyFrom(ExtendedBlock source) { BytePointer pointer = BufferPointer.ToBytePointer(ref source.Buffer); BufferPointer.CopyFromBytes(ref pointer, ref this.Buffer, (int)ByteSize()); ExtendedBlock self = this; return self; }
		/// <summary>
		/// The checksum word at 36, handed out as a RegisterWord that points into this record.
		/// </summary>
		public void ReadRegister(ref RegisterWord register) { BufferPointer field = BufferPointer.Add(ref this.Buffer, 36); register.Field = UIntPointer.FromBufferPointer(ref field); } // offset = 36
		public RegisterWord Register { get { RegisterWord register = default(RegisterWord); this.ReadRegister(ref register); return register; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 36); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(RegisterWord.GetValue(value)); } } // offset = 36
		public static ExtendedBlock Wrap(ExtendedBlock source) { ExtendedBlock result = source; return result; }
		/// <summary>
		/// Returns the record itself; it converts to a BytePointer or a BufferPointer at its start.
		/// </summary>
		public static ExtendedBlock GetBytes(ExtendedBlock source) { ExtendedBlock result = source; return result; }
		public static ExtendedBlock GetBuffer(ExtendedBlock source) { ExtendedBlock result = source; return result; }
		public static implicit operator BytePointer(ExtendedBlock source) { BytePointer bytes = BufferPointer.ToBytePointer(ref source.Buffer); return bytes; }
		public static implicit operator BufferPointer(ExtendedBlock source) { BufferPointer buffer = source.Buffer; return buffer; }
		/// <summary>
		/// Points bank at parent locator entry index (0 to 7), 24 bytes each from offset 576.
		/// </summary>
		public void ReadBank(ref HeaderRecord3 bank, int index) { BufferPointer field = BufferPointer.Add(ref this.Buffer, 576 + index * (int)HeaderRecord3.RecordSize()); bank = new HeaderRecord3(field); } // offset = 576
	}
}

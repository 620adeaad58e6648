using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// VirtualBox VDI header: signature at 64, version at 68, header size at 72, image type at 76,
	/// flags at 80, block map offset at 340, data offset at 344, disk size at 368, block size at 376,
	/// block extra at 380, block count at 384, allocated blocks at 388.
	/// </summary>
	internal class ChannelConfig
	{
		public BufferPointer Buffer;
		public uint Mode { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 64); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 64); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 64
		public uint Threshold { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 68); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 68); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 68
		public uint Limit { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 72); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 72); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 72
		public uint Window { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 76); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 76); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 76
		public uint Period { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 80); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 80); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 80
		public uint Retry { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 340); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 340); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 340
		public uint Timeout { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 344); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 344); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 344
		public uint Priority { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 364); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 364); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 364
		public ulong Token { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 368); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 368); BufferCursor cursor = BufferCursor.FromPointer(ref field); BufferCursor.ToReader(ref cursor).WriteValue(value); } } // offset = 368
		public uint Weight { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 376); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 376); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 376
		public uint Depth { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 380); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 380); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 380
		public uint Gain { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 384); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 384); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 384
		public uint Bias { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 388); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 388); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 388

		private static uint recordSize = 512u;
		public static uint ByteSize() { uint size = ChannelConfig.recordSize; return size; }
		public ChannelConfig(ChannelConfig source) { this.Buffer = source.Buffer; }
		public ChannelConfig(BufferPointer buffer) { this.Buffer = buffer; }
		public ChannelConfig()
		{
			BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)ChannelConfig.ByteSize()]), 0);
			this.Buffer = buffer;
		}
		public ChannelConfig CopyFrom(ChannelConfig source) { BytePointer pointer = BufferPointer.ToBytePointer(ref source.Buffer); BufferPointer.CopyFromBytes(ref pointer, ref this.Buffer, (int)ByteSize()); ChannelConfig self = this; return self; }
		public static ChannelConfig Wrap(ChannelConfig source) { ChannelConfig result = source; return result; }
		/// <summary>
		/// Returns the record itself; it converts to a BytePointer or a BufferPointer at its start.
		/// </summary>
		public static ChannelConfig GetBytes(ChannelConfig source) { ChannelConfig result = source; return result; }
		public static ChannelConfig GetBuffer(ChannelConfig source) { ChannelConfig result = source; return result; }
		public static implicit operator BytePointer(ChannelConfig source) { BytePointer bytes = BufferPointer.ToBytePointer(ref source.Buffer); return bytes; }
		public static implicit operator BufferPointer(ChannelConfig source) { BufferPointer buffer = source.Buffer; return buffer; }
		/// <summary>
		/// The legacy geometry (cylinders, heads, sectors, sector size) at 348 and the LCHS geometry at 456.
		/// </summary>
		public void ReadEntry(ref DmaDescriptor entry) { BufferPointer field = BufferPointer.Add(ref this.Buffer, 348); entry = new DmaDescriptor(field); } // offset = 348
		public void ReadRecord(ref DmaDescriptor entry) { BufferPointer field = BufferPointer.Add(ref this.Buffer, 456); entry = new DmaDescriptor(field); } // offset = 456
	}
}

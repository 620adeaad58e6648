using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// VHD footer (512 bytes, big-endian on disk): features at 8, format version at 12, data offset at
	/// 16, current size at 48, CHS at 56-59, disk type at 60, checksum at 64, reserved from 85.
	/// </summary>
	internal class ControlBlock4
	{
		public BufferPointer Buffer;
		public uint Flags { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 8
		public uint Size { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 12); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 12); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 12
		public ulong Timestamp { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 16); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 16); BufferCursor cursor = BufferCursor.FromPointer(ref field); BufferCursor.ToReader(ref cursor).WriteValue(value); } } // offset = 16
		public uint Checksum { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 24); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 24); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 24
		public uint Offset { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 32); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 32); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 32
		public uint Length { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 36); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 36); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 36
		public ulong Sequence { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 40); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 40); BufferCursor cursor = BufferCursor.FromPointer(ref field); BufferCursor.ToReader(ref cursor).WriteValue(value); } } // offset = 40
		public ulong Nonce { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 48); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 48); BufferCursor cursor = BufferCursor.FromPointer(ref field); BufferCursor.ToReader(ref cursor).WriteValue(value); } } // offset = 48
		public ushort Port { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 56); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 56); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 56
		public byte Code { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 58); byte result = BufferPointer.ToReader(ref field).ReadByte(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 58); BufferPointer.ToReader(ref field).WriteByte(value); } } // offset = 58
		public byte Kind { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 59); byte result = BufferPointer.ToReader(ref field).ReadByte(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 59); BufferPointer.ToReader(ref field).WriteByte(value); } } // offset = 59
		public uint Crc { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 60); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 60); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 60
		public BufferPointer Footer { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 85); return field; } } // offset = 85

		private static uint recordSize = 512u;
		public static uint ByteSize() { uint size = ControlBlock4.recordSize; return size; }
		public ControlBlock4(ControlBlock4 source) { this.Buffer = source.Buffer; }
		public ControlBlock4(BufferPointer buffer) { this.Buffer = buffer; }
		public ControlBlock4()
		{
			BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)ControlBlock4.ByteSize()]), 0);
			this.Buffer = buffer;
		}
		public ControlBlock4 CopyFrom(ControlBlock4 source) { BytePointer pointer = BufferPointer.ToBytePointer(ref source.Buffer); BufferPointer.CopyFromBytes(ref pointer, ref this.Buffer, (int)ByteSize()); ControlBlock4 self = this; return self; }
		/// <summary>
		/// The checksum word at 64, handed out as a RegisterWord that points into this record.
		/// </summary>
		public void ReadRegister(ref RegisterWord register) { BufferPointer field = BufferPointer.Add(ref this.Buffer, 64); register.Field = UIntPointer.FromBufferPointer(ref field); } // offset = 64
		public RegisterWord Register { get { RegisterWord register = default(RegisterWord); this.ReadRegister(ref register); return register; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 64); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(RegisterWord.GetValue(value)); } } // offset = 64
		public static ControlBlock4 Wrap(ControlBlock4 source) { ControlBlock4 result = source; return result; }
		/// <summary>
		/// Returns the record itself; it converts to a BytePointer or a BufferPointer at its start.
		/// </summary>
		public static ControlBlock4 GetBytes(ControlBlock4 source) { ControlBlock4 result = source; return result; }
		public static ControlBlock4 GetBuffer(ControlBlock4 source) { ControlBlock4 result = source; return result; }
		public static implicit operator BytePointer(ControlBlock4 source) { BytePointer bytes = BufferPointer.ToBytePointer(ref source.Buffer); return bytes; }
		public static implicit operator BufferPointer(ControlBlock4 source) { BufferPointer buffer = source.Buffer; return buffer; }
	}
}

using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// exFAT boot sector (sector 0 of the volume). Storage is little-endian; sizes and offsets in sectors unless named otherwise.
	/// </summary>
	internal class RecordView2
	{
		public BufferPointer Buffer;
		public BufferPointer Reserved { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 3); return field; } } // offset = 3
		public BufferPointer Body { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 11); return field; } } // offset = 11
		public uint Size { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 64); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 64); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 64
		public uint Count { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 68); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 68); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 68
		public ulong Address { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 72); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 72); BufferCursor cursor = BufferCursor.FromPointer(ref field); BufferCursor.ToReader(ref cursor).WriteValue(value); } } // offset = 72
		public uint Hash { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 80); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 80); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 80
		public uint Flags { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 84); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 84); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 84
		public uint Version { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 88); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 88); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 88
		public uint Attributes { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 92); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 92); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 92
		public uint Reserved1 { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 96); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 96); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 96
		public uint Status { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 100); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 100); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 100
		public uint Timestamp { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 104); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 104); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 104
		public byte Kind { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 108); byte result = BufferPointer.ToReader(ref field).ReadByte(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 108); BufferPointer.ToReader(ref field).WriteByte(value); } } // offset = 108
		public byte Mode { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 109); byte result = BufferPointer.ToReader(ref field).ReadByte(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 109); BufferPointer.ToReader(ref field).WriteByte(value); } } // offset = 109
		public ushort Crc { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 510); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 510); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 510

		private static uint recordSize = 512u;
		public static uint BlockSize() { uint size = RecordView2.recordSize; return size; }
		public RecordView2(RecordView2 source) { this.Buffer = source.Buffer; }
		public RecordView2(BufferPointer buffer) { this.Buffer = buffer; }
		public RecordView2() { BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)RecordView2.BlockSize()]), 0); this.Buffer = buffer; }
		public static RecordView2 FromView(RecordView2 source) { return source; }
		public RecordView2 CopyFrom(RecordView2 source) { BytePointer pointer = BufferPointer.ToBytePointer(ref source.Buffer); BufferPointer.CopyFromBytes(ref pointer, ref this.Buffer, (int)BlockSize()); RecordView2 self = this; return self; }
	}
}

using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// The 16-byte common attribute header; its size is where the resident or non-resident
	/// part starts.
	/// </summary>
	internal class PacketHeader
	{
		public BufferPointer Data;
		public uint Type { get { BufferPointer field = BufferPointer.Add(ref this.Data, 0); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Data, 0); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 0
		public uint Length { get { BufferPointer field = BufferPointer.Add(ref this.Data, 4); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Data, 4); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 4
		public byte NonResident { get { BufferPointer field = BufferPointer.Add(ref this.Data, 8); byte result = BufferPointer.ToReader(ref field).ReadByte(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Data, 8); BufferPointer.ToReader(ref field).WriteByte(value); } } // offset = 8
		public byte NameLength { get { BufferPointer field = BufferPointer.Add(ref this.Data, 9); byte result = BufferPointer.ToReader(ref field).ReadByte(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Data, 9); BufferPointer.ToReader(ref field).WriteByte(value); } } // offset = 9
		public ushort NameOffset { get { BufferPointer field = BufferPointer.Add(ref this.Data, 10); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Data, 10); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 10
		public ushort AttributeFlags { get { BufferPointer field = BufferPointer.Add(ref this.Data, 12); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Data, 12); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 12
		public ushort AttributeId { get { BufferPointer field = BufferPointer.Add(ref this.Data, 14); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Data, 14); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 14
		private static uint size = 16u;
		public static uint HeaderSize() { uint result = PacketHeader.size; return result; }
		public PacketHeader(PacketHeader source) { this.Data = source.Data; }
		public PacketHeader(BufferPointer buffer) { this.Data = buffer; }
		public PacketHeader() { BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)HeaderSize()]), 0); this.Data = buffer; }
		public static PacketHeader Clone(PacketHeader source) { return source; }
		public static BytePointer ToBytePointer(PacketHeader view) { BytePointer pointer = BufferPointer.ToBytePointer(ref view.Data); return pointer; }
		public static BufferPointer ToBuffer(PacketHeader view) { BufferPointer buffer = view.Data; return buffer; }
		public PacketHeader CopyFrom(PacketHeader source) { BytePointer pointer = BufferPointer.ToBytePointer(ref source.Data); BufferPointer.CopyFromBytes(ref pointer, ref this.Data, (int)HeaderSize()); PacketHeader self = this; return self; }
	}
}

using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Fixed part of an $INDEX_ROOT value; the index node header follows it.
	/// </summary>
	internal class Header3
	{
		public BufferPointer Buffer;
		public uint AttributeType { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 0
		public uint CollationRule { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 4
		public uint IndexBlockSize { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 8
		public byte BlockClusters { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 12); byte result = BufferPointer.ToReader(ref field).ReadByte(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 12); BufferPointer.ToReader(ref field).WriteByte(value); } } // offset = 12
		private static uint size = 16u;
		public static uint RecordSize() { uint result = Header3.size; return result; }
		public Header3(Header3 source) { this.Buffer = source.Buffer; }
		public Header3(BufferPointer buffer) { this.Buffer = buffer; }
		public Header3() { BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)RecordSize()]), 0); this.Buffer = buffer; }
		public static Header3 Clone(Header3 source) { return source; }
		public static BytePointer ToBytePointer(Header3 view) { BytePointer pointer = BufferPointer.ToBytePointer(ref view.Buffer); return pointer; }
		public static BufferPointer ToBuffer(Header3 view) { BufferPointer buffer = view.Buffer; return buffer; }
		public Header3 CopyFrom(Header3 source) { BytePointer pointer = BufferPointer.ToBytePointer(ref source.Buffer); BufferPointer.CopyFromBytes(ref pointer, ref this.Buffer, (int)RecordSize()); Header3 self = this; return self; }
	}
}

using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Value of an $INDEX_ROOT attribute (before its node header). Flags is the clusters per
	/// index block.
	/// </summary>
	internal class RecordHandle4
	{
		public BufferPointer Buffer;
		public uint AttributeType { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 0
		public uint CollationRule { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 4
		public uint IndexBlockSize { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 8
		public byte Flags { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 12); byte result = BufferPointer.ToReader(ref field).ReadByte(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 12); BufferPointer.ToReader(ref field).WriteByte(value); } } // offset = 12
		private static uint size = 16u;
		public static uint RecordSize() { uint result = RecordHandle4.size; return result; }
		public RecordHandle4(RecordHandle4 source) { this.Buffer = source.Buffer; }
		public RecordHandle4(BufferPointer buffer) { this.Buffer = buffer; }
		public RecordHandle4() { BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)RecordSize()]), 0); this.Buffer = buffer; }
		public static RecordHandle4 Clone(RecordHandle4 source) { return source; }
		public static BytePointer ToBytePointer(RecordHandle4 view) { BytePointer pointer = BufferPointer.ToBytePointer(ref view.Buffer); return pointer; }
		public static BufferPointer ToBuffer(RecordHandle4 view) { BufferPointer buffer = view.Buffer; return buffer; }
		public static RecordHandle4 FromRawSpan(BytePointer pointer) { BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer); RecordHandle4 view = new RecordHandle4(buffer); return view; }
		public static BytePointer ToRawSpan(RecordHandle4 view) { BytePointer pointer = BufferPointer.ToBytePointer(ref view.Buffer); return pointer; }
		/// <summary>
		/// The view itself: its fields are read in place.
		/// </summary>
		public RecordHandle4 GetBlock() { RecordHandle4 self = this; return self; }
		public RecordHandle4 CopyFrom(RecordHandle4 source) { BytePointer pointer = BufferPointer.ToBytePointer(ref source.Buffer); BufferPointer.CopyFromBytes(ref pointer, ref this.Buffer, (int)RecordSize()); RecordHandle4 self = this; return self; }
	}
}

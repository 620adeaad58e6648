using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Resident part of an attribute, 16 bytes into it. ValueOffset counts from the attribute
	/// start.
	/// </summary>
	internal class TableList3
	{
		public BufferPointer Buffer;
		public uint ValueLength { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 0
		public ushort ValueOffset { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 4
		public byte IndexedFlag { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 6); byte result = BufferPointer.ToReader(ref field).ReadByte(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 6); BufferPointer.ToReader(ref field).WriteByte(value); } } // offset = 6
		private static uint size = 8u;
		public static uint RecordSize() { uint result = TableList3.size; return result; }
		public TableList3(TableList3 source) { this.Buffer = source.Buffer; }
		public TableList3(BufferPointer buffer) { this.Buffer = buffer; }
		public TableList3() { BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)RecordSize()]), 0); this.Buffer = buffer; }
		public static TableList3 Clone(TableList3 source) { return source; }
		public static BytePointer ToBytePointer(TableList3 view) { BytePointer pointer = BufferPointer.ToBytePointer(ref view.Buffer); return pointer; }
		public static BufferPointer ToBuffer(TableList3 view) { BufferPointer buffer = view.Buffer; return buffer; }
		public static TableList3 FromGraph(BytePointer pointer) { BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer); TableList3 view = new TableList3(buffer); return view; }
		public static BytePointer ToGraph(TableList3 view) { BytePointer pointer = BufferPointer.ToBytePointer(ref view.Buffer); return pointer; }
		/// <summary>
		/// The view itself: its fields are read in place.
		/// </summary>
		public TableList3 GetRow() { TableList3 self = this; return self; }
		public TableList3 CopyFrom(TableList3 source) { BytePointer pointer = BufferPointer.ToBytePointer(ref source.Buffer); BufferPointer.CopyFromBytes(ref pointer, ref this.Buffer, (int)RecordSize()); TableList3 self = this; return self; }
	}
}

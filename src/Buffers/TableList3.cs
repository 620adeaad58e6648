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
		public uint ValueLength { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } } // offset = 0
		public ushort ValueOffset { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } } // offset = 4
		private static uint size = 8u;
		public static uint RecordSize() { uint result = TableList3.size; return result; }
		public TableList3(BufferPointer buffer) { this.Buffer = buffer; }
		public static TableList3 FromGraph(BytePointer pointer) { BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer); TableList3 view = new TableList3(buffer); return view; }
		/// <summary>
		/// The view itself: its fields are read in place.
		/// </summary>
		public TableList3 GetRow() { TableList3 self = this; return self; }
	}
}

using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// One entry of an $ATTRIBUTE_LIST value.
	/// </summary>
	internal class RecordList2
	{
		public BufferPointer Buffer;
		public uint AttributeType { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 0
		public ushort RecordLength { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 4
		public byte NameLength { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 6); byte result = BufferPointer.ToReader(ref field).ReadByte(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 6); BufferPointer.ToReader(ref field).WriteByte(value); } } // offset = 6
		public byte NameOffset { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 7); byte result = BufferPointer.ToReader(ref field).ReadByte(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 7); BufferPointer.ToReader(ref field).WriteByte(value); } } // offset = 7
		public ulong StartVcn { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); BufferCursor cursor = BufferCursor.FromPointer(ref field); BufferCursor.ToReader(ref cursor).WriteValue(value); } } // offset = 8
		public ulong FileReference { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 16); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 16); BufferCursor cursor = BufferCursor.FromPointer(ref field); BufferCursor.ToReader(ref cursor).WriteValue(value); } } // offset = 16
		public ushort AttributeId { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 24); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 24); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 24
		private static uint size = 26u;
		public static uint RecordSize() { uint result = RecordList2.size; return result; }
		public RecordList2(RecordList2 source) { this.Buffer = source.Buffer; }
		public RecordList2(BufferPointer buffer) { this.Buffer = buffer; }
		public RecordList2() { BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)RecordSize()]), 0); this.Buffer = buffer; }
		public static RecordList2 Clone(RecordList2 source) { return source; }
		public static BytePointer ToBytePointer(RecordList2 view) { BytePointer pointer = BufferPointer.ToBytePointer(ref view.Buffer); return pointer; }
		public static BufferPointer ToBuffer(RecordList2 view) { BufferPointer buffer = view.Buffer; return buffer; }
		public static RecordList2 FromView(BufferPointer buffer) { RecordList2 view = new RecordList2(buffer); return view; }
		public static RecordList2 FromBuffer(BytePointer pointer) { BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer); RecordList2 view = new RecordList2(buffer); return view; }
		public static BytePointer ToPointer(RecordList2 view) { BytePointer pointer = BufferPointer.ToBytePointer(ref view.Buffer); return pointer; }
		/// <summary>
		/// The view itself: its fields are read in place.
		/// </summary>
		public RecordList2 GetRecords() { RecordList2 self = this; return self; }
		public RecordList2 CopyFrom(RecordList2 source) { BytePointer pointer = BufferPointer.ToBytePointer(ref source.Buffer); BufferPointer.CopyFromBytes(ref pointer, ref this.Buffer, (int)RecordSize()); RecordList2 self = this; return self; }
	}
}

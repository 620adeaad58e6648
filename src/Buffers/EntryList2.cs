using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Index node header (in $INDEX_ROOT and in each INDX block). Offsets count from the
	/// start of this header; IndexFlags 1 means the node has sub-nodes.
	/// </summary>
	internal class EntryList2
	{
		public BufferPointer Buffer;
		public uint EntriesOffset { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } } // offset = 0
		public uint IndexLength { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } } // offset = 4
		public byte IndexFlags { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 12); byte result = BufferPointer.ToReader(ref field).ReadByte(); return result; } } // offset = 12
		private static uint size = 16u;
		public static uint RecordSize() { uint result = EntryList2.size; return result; }
		public EntryList2(BufferPointer buffer) { this.Buffer = buffer; }
		public static EntryList2 FromBuffer(BytePointer pointer) { BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer); EntryList2 view = new EntryList2(buffer); return view; }
		public static BytePointer ToPointer(EntryList2 view) { BytePointer pointer = BufferPointer.ToBytePointer(ref view.Buffer); return pointer; }
		/// <summary>
		/// The view itself: its fields are read in place.
		/// </summary>
		public EntryList2 GetEntries() { EntryList2 self = this; return self; }
	}
}

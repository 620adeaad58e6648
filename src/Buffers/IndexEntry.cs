using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// One directory index entry: file reference, lengths, flags and the $FILE_NAME key.
	/// Flags: 1 has a sub-node (its VCN is the last 8 bytes), 2 last entry.
	/// </summary>
	internal class IndexEntry
	{
		public BufferPointer Buffer;
		public ulong FileReference { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); BufferCursor cursor = BufferCursor.FromPointer(ref field); BufferCursor.ToReader(ref cursor).WriteValue(value); } } // offset = 0
		public ushort EntryLength { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 8
		public ushort KeyLength { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 10); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 10); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 10
		public ushort EntryFlags { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 12); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 12); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 12
		private static uint size = 16u;
		public static uint RecordSize() { uint result = IndexEntry.size; return result; }
		public IndexEntry(IndexEntry source) { this.Buffer = source.Buffer; }
		public IndexEntry(BufferPointer buffer) { this.Buffer = buffer; }
		public IndexEntry() { BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)RecordSize()]), 0); this.Buffer = buffer; }
		public static IndexEntry Clone(IndexEntry source) { return source; }
		public static BytePointer ToBytePointer(IndexEntry view) { BytePointer pointer = BufferPointer.ToBytePointer(ref view.Buffer); return pointer; }
		public static BufferPointer ToBuffer(IndexEntry view) { BufferPointer buffer = view.Buffer; return buffer; }
		public static IndexEntry FromGraph(BytePointer pointer) { BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer); IndexEntry view = new IndexEntry(buffer); return view; }
		public static BytePointer ToGraph(IndexEntry view) { BytePointer pointer = BufferPointer.ToBytePointer(ref view.Buffer); return pointer; }
		/// <summary>
		/// The view itself: its fields are read in place.
		/// </summary>
		public IndexEntry GetEntry() { IndexEntry self = this; return self; }
		public IndexEntry CopyFrom(IndexEntry source) { BytePointer pointer = BufferPointer.ToBytePointer(ref source.Buffer); BufferPointer.CopyFromBytes(ref pointer, ref this.Buffer, (int)RecordSize()); IndexEntry self = this; return self; }
	}
}

using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Header of an INDX block of $INDEX_ALLOCATION; the node header is at 24.
	/// </summary>
	internal class IndexBlockHeader
	{
		public BufferPointer Buffer;
		public BufferPointer Signature { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); return field; } } // offset = 0
		public ushort UpdateSequenceOffset { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 4); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 4
		public ushort UpdateSequenceCount { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 6); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 6); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 6
		public ulong LogSequenceNumber { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 8); BufferCursor cursor = BufferCursor.FromPointer(ref field); BufferCursor.ToReader(ref cursor).WriteValue(value); } } // offset = 8
		public ulong BlockVcn { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 16); BufferCursor cursor = BufferCursor.FromPointer(ref field); ulong result = BufferCursor.ToReader(ref cursor).ReadValue(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 16); BufferCursor cursor = BufferCursor.FromPointer(ref field); BufferCursor.ToReader(ref cursor).WriteValue(value); } } // offset = 16
		private static uint size = 24u;
		public static uint RecordSize() { uint result = IndexBlockHeader.size; return result; }
		public IndexBlockHeader(IndexBlockHeader source) { this.Buffer = source.Buffer; }
		public IndexBlockHeader(BufferPointer buffer) { this.Buffer = buffer; }
		public IndexBlockHeader() { BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)RecordSize()]), 0); this.Buffer = buffer; }
		public static IndexBlockHeader Clone(IndexBlockHeader source) { return source; }
		public static BytePointer ToBytePointer(IndexBlockHeader view) { BytePointer pointer = BufferPointer.ToBytePointer(ref view.Buffer); return pointer; }
		public static BufferPointer ToBuffer(IndexBlockHeader view) { BufferPointer buffer = view.Buffer; return buffer; }
		public static IndexBlockHeader FromGraph(BytePointer pointer) { BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer); IndexBlockHeader view = new IndexBlockHeader(buffer); return view; }
		public static BytePointer ToGraph(IndexBlockHeader view) { BytePointer pointer = BufferPointer.ToBytePointer(ref view.Buffer); return pointer; }
		public IndexBlockHeader CopyFrom(IndexBlockHeader source) { BytePointer pointer = BufferPointer.ToBytePointer(ref source.Buffer); BufferPointer.CopyFromBytes(ref pointer, ref this.Buffer, (int)RecordSize()); IndexBlockHeader self = this; return self; }
	}
}

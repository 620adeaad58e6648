using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Reference over one ext2 directory entry (DirRecord) inside a directory block; the next entry
	/// starts RecordLength bytes further on.
	/// </summary>
	internal struct BlockView
	{
		private DirRecord record;
		public BlockView(DirRecord source) { this.record = source; }
		public static BlockView FromBlock(BytePointer pointer) { BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer); BlockView view = new BlockView(new DirRecord(buffer)); return view; }
		public static BytePointer ToBufferPointer(BlockView view) { BytePointer pointer = BufferPointer.ToBytePointer(ref view.record.Buffer); return pointer; }
		public DirRecord GetChunk() { DirRecord result = this.record; return result; }
	}
}

using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Write side of an exFAT file name entry (UpdateStreamExtension).
	/// </summary>
	internal struct BlockSpan2
	{
		private NameEntry record;
		public BlockSpan2(BufferPointer buffer) { this.record = new NameEntry(buffer); }
		public BlockSpan2(NameEntry source) { this.record = source; }
		public static BlockSpan2 FromStorage(BufferPointer buffer) { BlockSpan2 array = new BlockSpan2(buffer); return array; }
		public static NameEntry ToBlock(BlockSpan2 array) { NameEntry result = array.record; return result; }
		public NameEntry ReadBlock() { NameEntry result = this.record; return result; }
	}
}

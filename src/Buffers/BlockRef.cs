using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Read side of an exFAT file name entry (UpdateStreamExtension).
	/// </summary>
	internal struct BlockRef
	{
		private NameEntry record;
		public BlockRef(NameEntry source) { this.record = source; }
		public static BlockRef FromBlockSpan(BlockSpan2 array) { BlockRef reference = new BlockRef(array.ReadBlock()); return reference; }
		public static bool NotEqual(BlockRef left, BlockRef right)
		{
			BufferPointer leftBuffer = left.record == null ? BufferPointer.FromValue(null) : left.record.Buffer;
			BufferPointer rightBuffer = right.record == null ? BufferPointer.FromValue(null) : right.record.Buffer;
			return !BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
		}
		public static NameEntry ToBlock(BlockRef reference) { NameEntry result = reference.record; return result; }
	}
}

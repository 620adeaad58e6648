using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Reference over an ext4 extent index (LeafRecord) inside an inode's i_block or a tree block; no bytes are copied.
	/// </summary>
	internal struct LeafRef
	{
		private LeafRecord record;
		public LeafRef(LeafRecord source) { this.record = source; }
		public static LeafRef FromSpan(BytePointer pointer) { BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer); LeafRef reference = new LeafRef(new LeafRecord(buffer)); return reference; }
		public LeafRecord GetLeaf() { LeafRecord result = this.record; return result; }
	}
}

using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Reference over an ext4 extent header (EntryRecord) inside an inode's i_block or a tree block; no bytes are copied.
	/// </summary>
	internal struct EntryRef
	{
		private EntryRecord record;
		public EntryRef(EntryRecord source) { this.record = source; }
		public static EntryRef FromSpan(BytePointer pointer) { BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer); EntryRef reference = new EntryRef(new EntryRecord(buffer)); return reference; }
		public EntryRecord GetRecord() { EntryRecord result = this.record; return result; }
	}
}

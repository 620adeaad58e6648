using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Write side of an exFAT bitmap entry (UpdateNameEntry).
	/// </summary>
	internal struct CompactRecordArray
	{
		private BitmapEntry record;
		public CompactRecordArray(BufferPointer buffer) { this.record = new BitmapEntry(buffer); }
		public CompactRecordArray(BitmapEntry source) { this.record = source; }
		public static CompactRecordArray FromMemory(BufferPointer buffer) { CompactRecordArray array = new CompactRecordArray(buffer); return array; }
		public static BitmapEntry ExtractRecord(CompactRecordArray array) { BitmapEntry result = array.record; return result; }
		public BitmapEntry GetRecord2() { BitmapEntry result = this.record; return result; }
	}
}

using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Read side of an exFAT bitmap entry (UpdateNameEntry).
	/// </summary>
	internal struct CompactRecordHandle
	{
		private BitmapEntry record;
		public CompactRecordHandle(BitmapEntry source) { this.record = source; }
		public static CompactRecordHandle FromSpan(CompactRecordArray array) { CompactRecordHandle reference = new CompactRecordHandle(array.GetRecord2()); return reference; }
		public static bool AreNotEqual(CompactRecordHandle left, CompactRecordHandle right)
		{
			BufferPointer leftBuffer = left.record == null ? BufferPointer.FromValue(null) : left.record.Buffer;
			BufferPointer rightBuffer = right.record == null ? BufferPointer.FromValue(null) : right.record.Buffer;
			return !BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
		}
		public static BitmapEntry ExtractRecord(CompactRecordHandle reference) { BitmapEntry result = reference.record; return result; }
		public BitmapEntry GetRecord() { BitmapEntry result = this.record; return result; }
	}
}

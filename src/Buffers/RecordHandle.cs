using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Read side of the exFAT boot sector in the copy-if-changed helper (UpdateStreamEntry).
	/// </summary>
	internal struct RecordHandle
	{
		private RecordView2 record;
		public RecordHandle(RecordView2 source) { this.record = source; }
		public static RecordHandle FromRecordSpan(RecordSequence array) { RecordHandle reference = new RecordHandle(array.GetView2()); return reference; }
		public static bool AreNotEqual(RecordHandle left, RecordHandle right)
		{
			BufferPointer leftBuffer = left.record == null ? BufferPointer.FromValue(null) : left.record.Buffer;
			BufferPointer rightBuffer = right.record == null ? BufferPointer.FromValue(null) : right.record.Buffer;
			return !BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
		}
		public static RecordView2 ExtractView(RecordHandle reference) { RecordView2 result = reference.record; return result; }
		public RecordView2 GetView() { RecordView2 result = this.record; return result; }
	}
}

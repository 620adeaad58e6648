using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Read side of an exFAT stream extension entry (UpdateFileInfoEntry).
	/// </summary>
	internal struct RecordRef
	{
		private StreamEntry record;
		public RecordRef(StreamEntry source) { this.record = source; }
		public static RecordRef FromSpan(RecordSpan array) { RecordRef reference = new RecordRef(array.ReadRecord()); return reference; }
		public static bool NotEqual(RecordRef left, RecordRef right)
		{
			BufferPointer leftBuffer = left.record == null ? BufferPointer.FromValue(null) : left.record.Buffer;
			BufferPointer rightBuffer = right.record == null ? BufferPointer.FromValue(null) : right.record.Buffer;
			return !BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
		}
		public static StreamEntry ToRecord(RecordRef reference) { StreamEntry result = reference.record; return result; }
		public StreamEntry GetRecord() { StreamEntry result = this.record; return result; }
	}
}

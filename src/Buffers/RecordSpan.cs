using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Write side of an exFAT stream extension entry (UpdateFileInfoEntry).
	/// </summary>
	internal struct RecordSpan
	{
		private StreamEntry record;
		public RecordSpan(BufferPointer buffer) { this.record = new StreamEntry(buffer); }
		public RecordSpan(StreamEntry source) { this.record = source; }
		public static RecordSpan FromStorage(BufferPointer buffer) { RecordSpan array = new RecordSpan(buffer); return array; }
		public static StreamEntry ToRecord(RecordSpan array) { StreamEntry result = array.record; return result; }
		public StreamEntry ReadRecord() { StreamEntry result = this.record; return result; }
	}
}

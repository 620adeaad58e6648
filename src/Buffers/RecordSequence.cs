using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Write side of the exFAT boot sector in the copy-if-changed helper; ToMemory gives the buffer the sector is read into.
	/// </summary>
	internal struct RecordSequence
	{
		private RecordView2 record;
		public RecordSequence(BufferPointer buffer) { this.record = new RecordView2(buffer); }
		public RecordSequence(RecordView2 source) { this.record = source; }
		public static RecordView2 ExtractView(RecordSequence array) { RecordView2 result = array.record; return result; }
		public RecordView2 GetView2() { RecordView2 result = this.record; return result; }
		public static RecordSequence FromView(RecordView2 view) { RecordSequence array = new RecordSequence(view); return array; }
		public static BufferPointer ToMemory(RecordSequence array) { BufferPointer buffer = array.record.Buffer; return buffer; }
	}
}

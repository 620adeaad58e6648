using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Write side of an exFAT file entry (UpdateFileDirEntry).
	/// </summary>
	internal struct WideRecordArray
	{
		private FileDirEntry record;
		public WideRecordArray(BufferPointer buffer) { this.record = new FileDirEntry(buffer); }
		public WideRecordArray(FileDirEntry source) { this.record = source; }
		public static WideRecordArray FromMemory(BufferPointer buffer) { WideRecordArray array = new WideRecordArray(buffer); return array; }
		public static FileDirEntry ExtractRecord(WideRecordArray array) { FileDirEntry result = array.record; return result; }
		public FileDirEntry GetRecord2() { FileDirEntry result = this.record; return result; }
	}
}

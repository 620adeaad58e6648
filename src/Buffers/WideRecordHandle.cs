using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Read side of an exFAT file entry (UpdateFileDirEntry).
	/// </summary>
	internal struct WideRecordHandle
	{
		private FileDirEntry record;
		public WideRecordHandle(FileDirEntry source) { this.record = source; }
		public static WideRecordHandle FromArray(WideRecordArray array) { WideRecordHandle reference = new WideRecordHandle(array.GetRecord2()); return reference; }
		public static bool AreNotEqual(WideRecordHandle left, WideRecordHandle right)
		{
			BufferPointer leftBuffer = left.record == null ? BufferPointer.FromValue(null) : left.record.Buffer;
			BufferPointer rightBuffer = right.record == null ? BufferPointer.FromValue(null) : right.record.Buffer;
			return !BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
		}
		public static FileDirEntry ExtractRecord(WideRecordHandle reference) { FileDirEntry result = reference.record; return result; }
		public FileDirEntry GetRecord() { FileDirEntry result = this.record; return result; }
	}
}

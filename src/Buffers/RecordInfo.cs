namespace Buffers
{
	/// <summary>
	/// Write-side handle over an XFS superblock (BootSector3), the target of CopyStatus.
	/// </summary>
	internal class RecordInfo
	{
		public BootSector3 Record;

		public RecordInfo(BootSector3 record) { this.Record = record; }
		public static RecordInfo FromRecord(BootSector3 record) { RecordInfo result = new RecordInfo(record); return result; }
		public static BootSector3 ExtractRecord(RecordInfo info) { BootSector3 record = info.Record; return record; }
		public BootSector3 GetRecord() { BootSector3 record = this.Record; return record; }
	}
}

namespace Buffers
{
	/// <summary>
	/// Read-side handle over an XFS superblock (BootSector3), the source of CopyStatus; two
	/// handles are equal when they view the same bytes.
	/// </summary>
	internal class AttributeList
	{
		public BootSector3 Record;

		public AttributeList(BootSector3 record) { this.Record = record; }
		public static AttributeList FromRecord(BootSector3 record) { AttributeList result = new AttributeList(record); return result; }
		public static AttributeList FromInfo(RecordInfo info) { AttributeList result = new AttributeList(info.Record); return result; }
		public static BootSector3 ExtractRecord(AttributeList list) { BootSector3 record = list.Record; return record; }
		public BootSector3 GetRecord() { BootSector3 record = this.Record; return record; }
		public static bool NotEquals(AttributeList left, AttributeList right)
		{
			return !BufferPointer.AreEqual(ref left.Record.Buffer, ref right.Record.Buffer);
		}
	}
}

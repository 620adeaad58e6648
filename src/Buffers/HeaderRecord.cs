namespace Buffers
{
	/// <summary>
	/// Geometry copied out of an NTFS boot sector: RecordKind is the bytes per sector and Level
	/// the sectors per cluster.
	/// </summary>
	internal struct HeaderRecord
	{
		public ushort RecordKind;
		public uint Level;
	}
}

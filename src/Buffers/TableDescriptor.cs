using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// State of one opened NTFS volume: the device, where the partition starts, the geometry and
	/// the data runs of $MFT.
	/// </summary>
	internal class TableDescriptor
	{
		/// <summary>
		/// Device the volume is read from.
		/// </summary>
		public Tag Schema;
		/// <summary>
		/// First sector of the partition.
		/// </summary>
		public uint RowCount;
		/// <summary>
		/// Sectors per cluster.
		/// </summary>
		public uint ColumnCount;
		/// <summary>
		/// Size of one MFT record in bytes.
		/// </summary>
		public uint PageSize;
		/// <summary>
		/// Number of clusters in the volume.
		/// </summary>
		public uint Capacity;
		/// <summary>
		/// Data runs of $MFT, Revision of them.
		/// </summary>
		public ItemSpan Layout;
		public uint Revision;

		public static TableDescriptor Identity(TableDescriptor source) { TableDescriptor self = source; return self; }
		public TableDescriptor CopyFrom(TableDescriptor source)
		{
			ByteSearch.CopyFieldValues(Identity(source), this);
			TableDescriptor self = this;
			return self;
		}
	}
}

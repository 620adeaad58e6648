using System;
using System.Collections.Generic;

namespace Buffers
{
	/// <summary>
	/// Read state of one NTFS attribute value: either the resident bytes, or the data runs with
	/// the sizes from the first extent. A run with Lcn ulong.MaxValue is sparse and reads as
	/// zeros. Position is where the next sequential read starts.
	/// </summary>
	internal class AttributeStream
	{
		public Tag Device;
		public uint StartSector;
		public uint ClusterBytes;
		public byte IsResident;
		public BufferPointer Resident;
		public ulong DataSize;
		public ulong InitializedSize;
		public ulong Position;
		public List<ulong> RunVcn = new List<ulong>();
		public List<ulong> RunLcn = new List<ulong>();
		public List<ulong> RunLength = new List<ulong>();
	}
}

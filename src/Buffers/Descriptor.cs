using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// exFAT allocation map state (ExtendChain): Rows sectors per cluster, Columns the root directory cluster, Depth the cluster count, Payload the allocation bitmap.
	/// </summary>
	internal class Descriptor
	{
		public Counters Counters = new Counters();
		public uint Rows;
		public uint Columns;
		public uint Depth;
		public BufferPointer Payload;
	}
}

using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// exFAT volume geometry and FAT (AllocateCluster): First the volume's start sector, Second bytes per sector, Third bytes per cluster, Fourth the cluster heap offset in sectors, Summary the FAT entries.
	/// </summary>
	internal class Counters
	{
		public uint First;
		public uint Second;
		public uint Third;
		public uint Fourth;
		public UIntPointer Summary;
		
		/// <summary>
		/// Returns the same instance, not a copy.
		/// </summary>
		public static Counters ToCounters(Counters source) { Counters counters = source; return counters; }
	}
}

using System.IO;
using System.Runtime.CompilerServices;

namespace Buffers
{
	/// <summary>
	/// One open flat VMDK extent (ByteSearch.SetStreamRange): the file, the byte Position of the
	/// extent's data in it, its sector count (Flags) and its first sector on the disk (Capacity).
	/// </summary>
	internal class StreamState
	{
		public FileStream Stream;
		public uint Flags;
		public ulong Position;
		public uint Capacity;

		/// <summary>
		/// Returns the same state, not a copy.
		/// </summary>
		[SpecialName]
		public static StreamState Duplicate(StreamState state)
		{
			StreamState result = state;
			return result;
		}

		public StreamState CopyFrom(StreamState source)
		{
			this.Stream = source.Stream;
			this.Flags = source.Flags;
			this.Position = source.Position;
			this.Capacity = source.Capacity;
			StreamState self = this;
			return self;
		}
	}
}

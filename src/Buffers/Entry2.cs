using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// exFAT file read state (SeekFile/ReadFileData): First the current cluster, Second the offset in it, Kind the stream flags (1 = follow the FAT), Stamp the file length, Payload the current cluster's bytes.
	/// </summary>
	internal class Entry2
	{
		public uint First;
		public uint Second;
		public byte Kind;
		public ulong Stamp;
		public BufferPointer Payload;

		/// <summary>
		/// Returns the same instance, not a copy.
		/// </summary>
		public static Entry2 Identity(Entry2 source) { Entry2 copy = source; return copy; }
		/// <summary>
		/// Copies the field values of source into this instance and returns this instance.
		/// </summary>
		public Entry2 Link(Entry2 source) { ByteSearch.CopyFieldValues(Identity(source), this); Entry2 self = this; return self; }
	}
}

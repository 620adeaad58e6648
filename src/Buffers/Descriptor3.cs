using System;

namespace Buffers
{
	/// <summary>
	/// One NTFS directory entry as listed from a directory index. Owner holds the UTF-16LE name,
	/// Count the file attributes (0x10000000 for a directory), Mode the name space, Length the
	/// data size, Capacity/Cursor/Checksum the created, modified and accessed FILETIMEs, and
	/// Reserved the MFT record number.
	/// </summary>
	internal struct Descriptor3
	{
		public uint Count;
		public byte Mode;
		public NativeString Owner;
		public ulong Length;
		public ulong Capacity;
		public ulong Cursor;
		public ulong Checksum;
		public ulong Reserved;
	}
}

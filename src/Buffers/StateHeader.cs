using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// ext2 volume state (MountFileSystem): Link the disk, FirstValue the start sector, SecondValue inodes per group, ThirdValue the block size, FourthValue the first data block, FifthValue blocks per group, SixthValue the inode size, SeventhValue block numbers per block, Data one block of scratch space.
	/// </summary>
	internal class StateHeader
	{
		public Tag Link;
		public uint FirstValue;
		public uint SecondValue;
		public uint ThirdValue;
		public uint FourthValue;
		public uint FifthValue;
		public uint SixthValue;
		public uint SeventhValue;
		public BufferPointer Data;
	}
}

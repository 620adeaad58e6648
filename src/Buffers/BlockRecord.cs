using System.Runtime.CompilerServices;

namespace Buffers
{
	/// <summary>
	/// One volume of an opened disk: its first sector and sector count, the file-system code found
	/// by the probe (the IoDispatch table index: 0 NTFS, 1 EXT2, 2 FAT, 3 XFS, 4 exFAT, 6 HFS;
	/// uint.MaxValue when no file system was recognised) and the probe's used-sector state.
	/// </summary>
	internal class BlockRecord
	{
		public uint Id;
		public uint Length;
		public uint Checksum;
		public object State;

		/// <summary>
		/// Returns the same instance, not a copy: callers fill the record through the result.
		/// </summary>
		[SpecialName]
		public static BlockRecord Clone(BlockRecord record)
		{
			BlockRecord result = record;
			return result;
		}
	}
}

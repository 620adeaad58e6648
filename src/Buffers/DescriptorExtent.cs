namespace Buffers
{
	/// <summary>
	/// One extent line of a VMDK descriptor: ACCESS SECTORS TYPE "FILE" [OFFSET].
	/// </summary>
	internal struct DescriptorExtent
	{
		/// <summary>
		/// Size of the extent in 512-byte sectors.
		/// </summary>
		public uint Sectors;
		/// <summary>
		/// Start of the data in the file, in sectors (flat extents only).
		/// </summary>
		public ulong Offset;
		/// <summary>
		/// The file name as written, relative to the descriptor.
		/// </summary>
		public NativeString Path;
	}
}

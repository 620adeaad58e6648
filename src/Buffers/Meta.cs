using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// ext2 block allocation map state (LoadBlockBitmap): First the volume's start sector, Second sectors per block, Third the block count, Payload the block bitmap.
	/// </summary>
	internal class Meta
	{
		public uint First;
		public uint Second;
		public uint Third;
		public BufferPointer Payload;
	}
}

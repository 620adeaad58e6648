using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// One ext2 directory listing item, filled by ProcessBlockChunk from the directory entry and
	/// its inode. Times are seconds since 1970; BlockMask has bit N set when i_block[N] is used.
	/// </summary>
	internal struct Element
	{
		public BufferPointer NameBuffer;
		public NativeString NameText;
		public ushort Mode;
		public ulong Size;
		public uint ModifyTime;
		public uint AccessTime;
		public uint ChangeTime;
		public uint Inode;
		public uint BlockMask;

		/// <summary>
		/// The 256-byte name buffer is created on first read, as CacheBlock.LazyData does; read it
		/// through a reference to the slot so the buffer stays with the slot.
		/// </summary>
		public BufferPointer Name
		{
			get
			{
				if (BufferPointer.AreEqual((ValueType)this.NameBuffer, null))
				{
					this.NameBuffer = new BufferPointer(256u);
				}
				BufferPointer buffer = this.NameBuffer;
				return buffer;
			}
		}
	}
}

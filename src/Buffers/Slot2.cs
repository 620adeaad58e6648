using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// One exFAT directory listing item, filled by ReadDirectoryEntries from a file entry set.
	/// Limit is the attributes word, Base/Mark/Checksum the create/modify/access timestamps, Flags
	/// the create 10 ms increment, Count the first cluster, Stamp the data length, Kind the stream
	/// flags, and Header the UTF-16 name held in Table.
	/// </summary>
	internal struct Slot2
	{
		public NativeString Header;
		public BufferPointer TableBuffer;
		public uint Limit;
		public uint Base;
		public uint Mark;
		public uint Checksum;
		public byte Flags;
		public uint Count;
		public ulong Stamp;
		public byte Kind;

		/// <summary>
		/// Room for the longest exFAT name (255 UTF-16 characters), created on first read through
		/// a reference to the slot.
		/// </summary>
		public BufferPointer Table
		{
			get
			{
				if (BufferPointer.AreEqual((ValueType)this.TableBuffer, null))
				{
					this.TableBuffer = new BufferPointer(512u);
				}
				BufferPointer buffer = this.TableBuffer;
				return buffer;
			}
		}
	}
}

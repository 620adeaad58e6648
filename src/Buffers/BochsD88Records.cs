/*
 * Fixed-size record views over shared byte buffers. Each record class holds one BufferPointer and
 * reads or writes its fields at fixed byte offsets from it, so nothing is cached and every
 * property access goes straight to the bytes. The List and Array structs wrap a first record and
 * reach later records at RecordSize strides; only the Array forms let the indexer overwrite a
 * whole record. BlockRecord2 places a HeaderRecord4 at offset 0 and an EntryRecord4 at offset 72
 * inside its 512 bytes. The writer classes each own a record-sized Entries buffer beside a
 * FileStream and a DiskGeometry2 Header, and they copy their state by handing source and target to
 * ByteSearch.CopyFieldValues.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// A 72-byte view. Prefix covers bytes 0–31, Body 32–47 and Suffix 48–63, followed by two
	/// uints: Flags at 64 and Version at 68. Version ends at byte 71, which is why RecordSize is
	/// 72.
	/// </summary>
	internal class HeaderRecord4
	{
		/// <summary>
		/// This is the view's start in its backing memory. Every property offsets from it, so two
		/// records built on the same pointer see each other's writes at once.
		/// </summary>
		public BufferPointer Buffer;

		/// <summary>
		/// Prefix, Body and Suffix return pointers into this record's bytes, not copies. Their
		/// usable lengths (32, 16 and 16 bytes) follow only from where the next field begins.
		/// </summary>
		public BufferPointer Prefix
		{
			get
			{
				return BufferPointer.Add(ref this.Buffer, 0);
			}
		}

		public BufferPointer Body
		{
			get
			{
				return BufferPointer.Add(ref this.Buffer, 32);
			}
		}

		public BufferPointer Suffix
		{
			get
			{
				return BufferPointer.Add(ref this.Buffer, 48);
			}
		}

		public uint Flags
		{
			get
			{
				// Each access rebuilds the pointer at offset 64 and reads four bytes through
				// UIntPointer. The value is not held anywhere, so it reflects the buffer at the
				// moment of the call.
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 64);
				UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
				return UIntPointer.ToUIntReader(ref field).ReadUInt();
			}
			set
			{
				// The setter writes into the shared buffer in place, so the change is visible
				// through every view over these bytes.
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 64);
				UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
				UIntPointer.ToUIntReader(ref field).WriteUInt(value);
			}
		}

		public uint Version
		{
			get
			{
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 68);
				UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
				return UIntPointer.ToUIntReader(ref field).ReadUInt();
			}
			set
			{
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 68);
				UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
				UIntPointer.ToUIntReader(ref field).WriteUInt(value);
			}
		}

		/// <summary>
		/// This constructor reuses other's Buffer rather than copying record bytes the way Assign
		/// does. The new record and other therefore address the same 72 bytes.
		/// </summary>
		public HeaderRecord4(HeaderRecord4 other)
		{
			BufferPointer buffer = other.Buffer;
			this.Buffer = buffer;
		}

		public HeaderRecord4(BufferPointer buffer)
		{
			this.Buffer = buffer;
		}

		/// <summary>
		/// Allocates a zero-filled 72-byte array and starts at offset 0. The result is a standalone
		/// record, not tied to any larger buffer, with every field reading as zero.
		/// </summary>
		public HeaderRecord4()
		{
			BufferPointer buffer = new BufferPointer(new ByteArrayMemory(new byte[(int)HeaderRecord4.RecordSize()]), 0);
			this.Buffer = buffer;
		}

		/// <summary>
		/// Returns the very same instance. A caller that needs an independent record must construct
		/// a new one and call Assign on it.
		/// </summary>
		public static HeaderRecord4 Copy(HeaderRecord4 record)
		{
			return record;
		}

		public static BytePointer ToByteArray(HeaderRecord4 record)
		{
			return BufferPointer.ToBytePointer(ref record.Buffer);
		}

		public static BufferPointer ToSlice(HeaderRecord4 record)
		{
			return record.Buffer;
		}

		/// <summary>
		/// Copies RecordSize (72) bytes from the start of source's buffer into this record's buffer
		/// in place, then returns this for chaining. The source must hold at least 72 bytes from
		/// its start.
		/// </summary>
		public HeaderRecord4 Assign(HeaderRecord4 source)
		{
			BytePointer bytes = BufferPointer.ToBytePointer(ref source.Buffer);
			BufferPointer.CopyFromBytes(ref bytes, ref this.Buffer, (int)HeaderRecord4.RecordSize());
			return this;
		}

		public static uint RecordSize()
		{
			return 72U;
		}
	}
	/// <summary>
	/// Treats Item as the first of consecutive 24-byte EntryRecord4 records laid end to end. Its
	/// indexer can only read, unlike the one on SegmentArray2.
	/// </summary>
	internal struct SegmentList3
	{
		public EntryRecord4 Item;

		public SegmentList3(BytePointer bytes)
		{
			BufferPointer pointer = BufferPointer.FromBytePointer(ref bytes);
			this.Item = new EntryRecord4(pointer);
		}

		public SegmentList3(BufferPointer pointer)
		{
			this.Item = new EntryRecord4(pointer);
		}

		public SegmentList3(EntryRecord4 entry)
		{
			this.Item = entry;
		}

		public static SegmentList3 FromSegment(SegmentArray2 array)
		{
			SegmentList3 result = new SegmentList3(array.GetEntry());
			return result;
		}

		public static SegmentList3 FromEntry(EntryRecord4 entry)
		{
			SegmentList3 result = new SegmentList3(entry);
			return result;
		}

		public static SegmentList3 FromByteArray(BytePointer bytes)
		{
			BufferPointer pointer = BufferPointer.FromBytePointer(ref bytes);
			SegmentList3 result = new SegmentList3(pointer);
			return result;
		}

		/// <summary>
		/// Goes through SegmentArray2 only to wrap the slice in an EntryRecord4. The result equals
		/// new SegmentList3(slice).
		/// </summary>
		public static SegmentList3 FromSlice(BufferPointer slice)
		{
			SegmentArray2 array = new SegmentArray2(slice);
			SegmentList3 result = FromSegment(array);
			return result;
		}

		public static BytePointer ToByteArray(SegmentList3 list)
		{
			BytePointer result = EntryRecord4.ToByteArray(list.Item);
			return result;
		}

		public EntryRecord4 GetEntry()
		{
			return this.Item;
		}

		/// <summary>
		/// MarshalAs U1 makes the bool cross interop as a single byte. Equality is whatever
		/// BufferPointer.AreEqual says about the two Items' pointers. Both Items must be non-null,
		/// because ToSlice reads their Buffer field.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool Equals(SegmentList3 left, SegmentList3 right)
		{
			BufferPointer rightSlice = EntryRecord4.ToSlice(right.Item);
			BufferPointer leftSlice = EntryRecord4.ToSlice(left.Item);
			bool result = BufferPointer.AreEqual(ref leftSlice, ref rightSlice);
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool NotEquals(SegmentList3 left, SegmentList3 right)
		{
			// flag is 1 when Equals fails and 0 otherwise, so the result is simply the negation of
			// Equals.
			int flag;
			if(!Equals(left, right))
			{
				flag = 1;
			}
			else
			{
				flag = 0;
			}
			bool result = flag != 0;
			return result;
		}

		public static EntryRecord4 ToEntry(SegmentList3 list)
		{
			EntryRecord4 result = list.Item;
			return result;
		}

		[IndexerName("Element")]
		public EntryRecord4 this[int index]
		{
			get
			{
				// Element index starts RecordSize() * index bytes after Item; for example, index 3
				// lands 72 bytes in. The index is used as given, so callers must keep it within
				// the backing memory. The element is a view, not a copy.
				EntryRecord4 entry = new EntryRecord4(BufferPointer.Add(ref this.Item.Buffer, (int)EntryRecord4.RecordSize() * index));
				// The view is passed through ByteSearch.PassThrough and cast back to EntryRecord4
				// before it is returned.
				EntryRecord4 result = (EntryRecord4)ByteSearch.PassThrough(entry);
				return result;
			}
		}
	}
	/// <summary>
	/// Uses the same 24-byte stride layout as SegmentList3, but keeps its entry private, tolerates
	/// null in equality and has a writable indexer.
	/// </summary>
	internal struct SegmentArray2
	{
		private EntryRecord4 entry;

		public SegmentArray2(BufferPointer pointer)
		{
			this.entry = new EntryRecord4(pointer);
		}

		public SegmentArray2(EntryRecord4 entry)
		{
			this.entry = entry;
		}

		public static SegmentArray2 FromEntry(EntryRecord4 entry)
		{
			SegmentArray2 result = new SegmentArray2(entry);
			return result;
		}

		public static SegmentArray2 FromSlice(BufferPointer slice)
		{
			SegmentArray2 result = new SegmentArray2(slice);
			return result;
		}

		public static BufferPointer ToSlice(SegmentArray2 array)
		{
			BufferPointer result = EntryRecord4.ToSlice(array.entry);
			return result;
		}

		/// <summary>
		/// GetEntries and GetEntry both return the same first-entry view.
		/// </summary>
		public EntryRecord4 GetEntries()
		{
			return this.entry;
		}

		public EntryRecord4 GetEntry()
		{
			return this.entry;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool Equals(SegmentArray2 left, SegmentArray2 right)
		{
			bool result;
			// When both entries are null the arrays count as equal without touching any buffer.
			// When only one is null, the other's slice is compared by AreEqual against
			// BufferPointer.FromValue(null).
			if(left.entry == null && right.entry == null)
			{
				result = true;
			}
			else if(left.entry == null)
			{
				BufferPointer rightSlice = ToSlice(right);
				BufferPointer empty = BufferPointer.FromValue(null);
				result = BufferPointer.AreEqual(ref empty, ref rightSlice);
			}
			else if(right.entry == null)
			{
				BufferPointer empty = BufferPointer.FromValue(null);
				BufferPointer leftSlice = ToSlice(left);
				result = BufferPointer.AreEqual(ref leftSlice, ref empty);
			}
			else
			{
				BufferPointer rightSlice = ToSlice(right);
				BufferPointer leftSlice = ToSlice(left);
				result = BufferPointer.AreEqual(ref leftSlice, ref rightSlice);
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool NotEquals(SegmentArray2 left, SegmentArray2 right)
		{
			int flag;
			if(!SegmentArray2.Equals(left, right))
			{
				flag = 1;
			}
			else
			{
				flag = 0;
			}
			bool result = flag != 0;
			return result;
		}

		public static EntryRecord4 ToEntry(SegmentArray2 array)
		{
			EntryRecord4 result = array.entry;
			return result;
		}

		[IndexerName("Element")]
		public EntryRecord4 this[int index]
		{
			get
			{
				EntryRecord4 item = new EntryRecord4(BufferPointer.Add(ref this.entry.Buffer, (int)EntryRecord4.RecordSize() * index));
				EntryRecord4 result = (EntryRecord4)ByteSearch.PassThrough(item);
				return result;
			}
			set
			{
				// The setter copies 24 bytes from value's buffer into slot index, overwriting that
				// slot in place; for example, index 2 writes bytes 48–71 after entry. value keeps
				// its own separate buffer.
				BufferPointer target = BufferPointer.Add(ref this.entry.Buffer, (int)EntryRecord4.RecordSize() * index);
				BytePointer bytes = BufferPointer.ToBytePointer(ref value.Buffer);
				BufferPointer.CopyFromBytes(ref bytes, ref target, (int)EntryRecord4.RecordSize());
			}
		}
	}
	internal partial class EntryRecord4
	{
		/// <summary>
		/// Layout: four uints, Id at 0, Kind at 4, Count at 8 and Size at 12, followed by Timestamp
		/// at 16.
		/// </summary>
		public BufferPointer Buffer;

		public uint Id
		{
			get
			{
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 0);
				UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
				return UIntPointer.ToUIntReader(ref field).ReadUInt();
			}
			set
			{
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 0);
				UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
				UIntPointer.ToUIntReader(ref field).WriteUInt(value);
			}
		}

		public uint Kind
		{
			get
			{
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 4);
				UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
				return UIntPointer.ToUIntReader(ref field).ReadUInt();
			}
			set
			{
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 4);
				UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
				UIntPointer.ToUIntReader(ref field).WriteUInt(value);
			}
		}

		public uint Count
		{
			get
			{
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 8);
				UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
				return UIntPointer.ToUIntReader(ref field).ReadUInt();
			}
			set
			{
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 8);
				UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
				UIntPointer.ToUIntReader(ref field).WriteUInt(value);
			}
		}

		public uint Size
		{
			get
			{
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 12);
				UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
				return UIntPointer.ToUIntReader(ref field).ReadUInt();
			}
			set
			{
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 12);
				UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
				UIntPointer.ToUIntReader(ref field).WriteUInt(value);
			}
		}

		public ulong Timestamp
		{
			get
			{
				// Timestamp is read as a ulong through a BufferCursor rather than a UIntPointer,
				// so it takes bytes 16–23.
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 16);
				BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
				return BufferCursor.ToReader(ref cursor).ReadValue();
			}
			set
			{
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 16);
				BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
				BufferCursor.ToReader(ref cursor).WriteValue(value);
			}
		}

		/// <summary>
		/// Shares other's Buffer, so writes through either record change the same 24 bytes.
		/// </summary>
		public EntryRecord4(EntryRecord4 other)
		{
			BufferPointer buffer = other.Buffer;
			this.Buffer = buffer;
		}

		public EntryRecord4(BufferPointer buffer)
		{
			this.Buffer = buffer;
		}

		public EntryRecord4()
		{
			// A standalone 24-byte zeroed record at offset 0.
			BufferPointer buffer = new BufferPointer(new ByteArrayMemory(new byte[(int)EntryRecord4.RecordSize()]), 0);
			this.Buffer = buffer;
		}

		public static EntryRecord4 Copy(EntryRecord4 record)
		{
			return record;
		}

		public static BytePointer ToByteArray(EntryRecord4 record)
		{
			return BufferPointer.ToBytePointer(ref record.Buffer);
		}

		public static BufferPointer ToSlice(EntryRecord4 record)
		{
			return record.Buffer;
		}

		/// <summary>
		/// Copies exactly 24 bytes from source's start into this buffer and returns this.
		/// Neighbouring records in the same memory are left untouched.
		/// </summary>
		public EntryRecord4 Assign(EntryRecord4 source)
		{
			BytePointer bytes = BufferPointer.ToBytePointer(ref source.Buffer);
			BufferPointer.CopyFromBytes(ref bytes, ref this.Buffer, (int)EntryRecord4.RecordSize());
			return this;
		}

		/// <summary>
		/// 24 bytes: the last field, Timestamp, ends at byte 23.
		/// </summary>
		public static uint RecordSize()
		{
			return 24U;
		}
	}
	/// <summary>
	/// Strides over 512-byte BlockRecord2 blocks starting at Item. The indexer is read-only.
	/// </summary>
	internal struct BlockList3
	{
		public BlockRecord2 Item;

		public BlockList3(BytePointer bytes)
		{
			BufferPointer pointer = BufferPointer.FromBytePointer(ref bytes);
			this.Item = new BlockRecord2(pointer);
		}

		public BlockList3(BufferPointer pointer)
		{
			this.Item = new BlockRecord2(pointer);
		}

		public BlockList3(BlockRecord2 block)
		{
			this.Item = block;
		}

		public static BlockList3 FromBlockArray(BlockArray2 array)
		{
			BlockList3 result = new BlockList3(array.GetBlock());
			return result;
		}

		public static BlockList3 FromBlock(BlockRecord2 block)
		{
			BlockList3 result = new BlockList3(block);
			return result;
		}

		public static BlockList3 FromByteArray(BytePointer bytes)
		{
			BufferPointer pointer = BufferPointer.FromBytePointer(ref bytes);
			BlockList3 result = new BlockList3(pointer);
			return result;
		}

		public static BlockList3 FromSlice(BufferPointer slice)
		{
			BlockArray2 array = new BlockArray2(slice);
			BlockList3 result = FromBlockArray(array);
			return result;
		}

		public static BytePointer ToByteArray(BlockList3 list)
		{
			BytePointer result = BlockRecord2.ToByteArray(list.Item);
			return result;
		}

		public BlockRecord2 GetBlock()
		{
			return this.Item;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool Equals(BlockList3 left, BlockList3 right)
		{
			BufferPointer rightSlice = BlockRecord2.ToSlice(right.Item);
			BufferPointer leftSlice = BlockRecord2.ToSlice(left.Item);
			bool result = BufferPointer.AreEqual(ref leftSlice, ref rightSlice);
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool NotEquals(BlockList3 left, BlockList3 right)
		{
			int flag;
			if(!BlockList3.Equals(left, right))
			{
				flag = 1;
			}
			else
			{
				flag = 0;
			}
			bool result = flag != 0;
			return result;
		}

		public static BlockRecord2 ToBlock(BlockList3 list)
		{
			BlockRecord2 result = list.Item;
			return result;
		}

		[IndexerName("Element")]
		public BlockRecord2 this[int index]
		{
			get
			{
				// Block index starts BlockSize() * index bytes after Item; for example, index 2 is
				// 1024 bytes in. The index is used as given.
				BlockRecord2 block = new BlockRecord2(BufferPointer.Add(ref this.Item.Buffer, (int)BlockRecord2.BlockSize() * index));
				BlockRecord2 result = (BlockRecord2)ByteSearch.PassThrough(block);
				return result;
			}
		}
	}
	/// <summary>
	/// Uses the same 512-byte stride as BlockList3, with a private block, null-tolerant equality
	/// and a writable indexer.
	/// </summary>
	internal struct BlockArray2
	{
		private BlockRecord2 block;

		public BlockArray2(BufferPointer pointer)
		{
			this.block = new BlockRecord2(pointer);
		}

		public BlockArray2(BlockRecord2 block)
		{
			this.block = block;
		}

		public static BlockArray2 FromBlock(BlockRecord2 block)
		{
			BlockArray2 result = new BlockArray2(block);
			return result;
		}

		public static BlockArray2 FromSlice(BufferPointer slice)
		{
			BlockArray2 result = new BlockArray2(slice);
			return result;
		}

		public static BufferPointer ToSlice(BlockArray2 array)
		{
			BufferPointer result = BlockRecord2.ToSlice(array.block);
			return result;
		}

		public BlockRecord2 GetBlocks()
		{
			return this.block;
		}

		public BlockRecord2 GetBlock()
		{
			return this.block;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool Equals(BlockArray2 left, BlockArray2 right)
		{
			bool result;
			// The same null rules as SegmentArray2.Equals: both null counts as equal, and a single
			// null is compared as a BufferPointer.FromValue(null) slice.
			if(left.block == null && right.block == null)
			{
				result = true;
			}
			else if(left.block == null)
			{
				BufferPointer rightSlice = ToSlice(right);
				BufferPointer empty = BufferPointer.FromValue(null);
				result = BufferPointer.AreEqual(ref empty, ref rightSlice);
			}
			else if(right.block == null)
			{
				BufferPointer empty = BufferPointer.FromValue(null);
				BufferPointer leftSlice = ToSlice(left);
				result = BufferPointer.AreEqual(ref leftSlice, ref empty);
			}
			else
			{
				BufferPointer rightSlice = ToSlice(right);
				BufferPointer leftSlice = ToSlice(left);
				result = BufferPointer.AreEqual(ref leftSlice, ref rightSlice);
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool NotEquals(BlockArray2 left, BlockArray2 right)
		{
			int flag;
			if(!BlockArray2.Equals(left, right))
			{
				flag = 1;
			}
			else
			{
				flag = 0;
			}
			bool result = flag != 0;
			return result;
		}

		public static BlockRecord2 ToBlock(BlockArray2 array)
		{
			BlockRecord2 result = array.block;
			return result;
		}

		[IndexerName("Element")]
		public BlockRecord2 this[int index]
		{
			get
			{
				BlockRecord2 item = new BlockRecord2(BufferPointer.Add(ref this.block.Buffer, (int)BlockRecord2.BlockSize() * index));
				BlockRecord2 result = (BlockRecord2)ByteSearch.PassThrough(item);
				return result;
			}
			set
			{
				// The setter copies all 512 bytes of value into slot index, replacing its header,
				// entry and trailer bytes together.
				BufferPointer target = BufferPointer.Add(ref this.block.Buffer, (int)BlockRecord2.BlockSize() * index);
				BytePointer bytes = BufferPointer.ToBytePointer(ref value.Buffer);
				BufferPointer.CopyFromBytes(ref bytes, ref target, (int)BlockRecord2.BlockSize());
			}
		}
	}
	/// <summary>
	/// A 512-byte block. HeaderRecord4 occupies bytes 0–71, EntryRecord4 occupies 72–95, and
	/// Trailer runs from 96 to 511, which is 416 bytes.
	/// </summary>
	internal class BlockRecord2
	{
		public BufferPointer Buffer;

		/// <summary>
		/// Replaces the caller's header with a view on this block's first 72 bytes instead of
		/// filling the existing record. Later writes through that view change the block.
		/// </summary>
		public void ReadHeader(ref HeaderRecord4 header)
		{
			BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 0);
			header = new HeaderRecord4(pointer);
		}

		/// <summary>
		/// Copies header's 72 bytes into the block's first 72 through Assign. The block does not
		/// keep header's own buffer.
		/// </summary>
		public void WriteHeader(HeaderRecord4 header)
		{
			HeaderRecord4 target = new HeaderRecord4(BufferPointer.Add(ref this.Buffer, 0));
			target.Assign(header);
		}

		public void ReadEntry(ref EntryRecord4 entry)
		{
			// The entry view starts at 72, immediately after the header's 72 bytes, and covers 24
			// bytes.
			BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 72);
			entry = new EntryRecord4(pointer);
		}

		public void WriteEntry(EntryRecord4 entry)
		{
			EntryRecord4 target = new EntryRecord4(BufferPointer.Add(ref this.Buffer, 72));
			target.Assign(entry);
		}

		public BufferPointer Trailer
		{
			get
			{
				// Trailer is a bare pointer to the block's remaining 416 bytes. No length is
				// attached to it.
				return BufferPointer.Add(ref this.Buffer, 96);
			}
		}

		public BlockRecord2(BlockRecord2 other)
		{
			BufferPointer buffer = other.Buffer;
			this.Buffer = buffer;
		}

		public BlockRecord2(BufferPointer buffer)
		{
			this.Buffer = buffer;
		}

		/// <summary>
		/// A standalone 512-byte zeroed block at offset 0.
		/// </summary>
		public BlockRecord2()
		{
			BufferPointer buffer = new BufferPointer(new ByteArrayMemory(new byte[(int)BlockRecord2.BlockSize()]), 0);
			this.Buffer = buffer;
		}

		public static BlockRecord2 Copy(BlockRecord2 record)
		{
			return record;
		}

		public static BytePointer ToByteArray(BlockRecord2 record)
		{
			return BufferPointer.ToBytePointer(ref record.Buffer);
		}

		public static BufferPointer ToSlice(BlockRecord2 record)
		{
			return record.Buffer;
		}

		public BlockRecord2 Assign(BlockRecord2 source)
		{
			BytePointer bytes = BufferPointer.ToBytePointer(ref source.Buffer);
			// Copies BlockSize (512) bytes, so the header, entry and trailer are all overwritten
			// in one call.
			BufferPointer.CopyFromBytes(ref bytes, ref this.Buffer, (int)BlockRecord2.BlockSize());
			return this;
		}

		public static uint BlockSize()
		{
			return 512U;
		}
	}
	/// <summary>
	/// Entries is a fresh 512-byte block allocated for each instance. Being readonly, the reference
	/// stays fixed after construction, though its bytes can still be written.
	/// </summary>
	internal class PageWriter
	{
		public readonly BlockRecord2 Entries = new BlockRecord2();

		public DiskGeometry2 Header;

		public FileStream Stream;

		public UIntPointer Reader;

		public BufferPointer Buffer;

		public uint Reserved;

		public uint Offset;

		public uint Length;

		public uint Capacity;

		public uint Checksum;

		public Tag Tag;

		public static PageWriter Copy(PageWriter writer)
		{
			return writer;
		}

		/// <summary>
		/// Copy returns source itself, so source and this go straight to
		/// ByteSearch.CopyFieldValues, and this is returned.
		/// </summary>
		public PageWriter CopyFrom(PageWriter source)
		{
			ByteSearch.CopyFieldValues(PageWriter.Copy(source), this);
			return this;
		}
	}
	/// <summary>
	/// Pairs a uint Kind with an untyped Payload object. Callers must cast Payload themselves.
	/// </summary>
	internal class Tag
	{
		public uint Kind;

		public object Payload;

		public static Tag Copy(Tag tag)
		{
			return tag;
		}

		public Tag CopyFrom(Tag source)
		{
			ByteSearch.CopyFieldValues(Tag.Copy(source), this);
			return this;
		}
	}
	internal partial struct TableList
	{
		/// <summary>
		/// Item is the first of consecutive 256-byte TableRecord records. The indexer is read-only.
		/// </summary>
		public TableRecord Item;

		public TableList(BytePointer bytes)
		{
			BufferPointer pointer = BufferPointer.FromBytePointer(ref bytes);
			this.Item = new TableRecord(pointer);
		}

		public TableList(BufferPointer pointer)
		{
			this.Item = new TableRecord(pointer);
		}

		public TableList(TableRecord record)
		{
			this.Item = record;
		}

		public static TableList FromTableArray(TableArray array)
		{
			TableList result = new TableList(array.GetTable());
			return result;
		}

		public static TableList FromTableRecord(TableRecord record)
		{
			TableList result = new TableList(record);
			return result;
		}

		public static TableList FromByteArray(BytePointer bytes)
		{
			BufferPointer pointer = BufferPointer.FromBytePointer(ref bytes);
			TableList result = new TableList(pointer);
			return result;
		}

		public static TableList FromSlice(BufferPointer slice)
		{
			TableArray array = new TableArray(slice);
			TableList result = FromTableArray(array);
			return result;
		}

		public static BytePointer ToByteArray(TableList list)
		{
			BytePointer result = TableRecord.ToByteArray(list.Item);
			return result;
		}

		public TableRecord GetTableRecord()
		{
			return this.Item;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool NotEquals(TableList left, TableList right)
		{
			int flag;
			if(!Equals(left, right))
			{
				flag = 1;
			}
			else
			{
				flag = 0;
			}
			return flag != 0;
		}

		public static TableRecord ToTableRecord(TableList list)
		{
			return list.Item;
		}

		[IndexerName("Element")]
		public TableRecord this[int index]
		{
			get
			{
				// Record index starts 256 * index bytes after Item; for example, index 1 is 256
				// bytes in. The result is a view passed through ByteSearch.PassThrough and cast
				// back.
				TableRecord record = new TableRecord(BufferPointer.Add(ref this.Item.Buffer, (int)TableRecord.RecordSize() * index));
				TableRecord result = (TableRecord)ByteSearch.PassThrough(record);
				return result;
			}
		}
	}
	internal struct TableArray
	{
		private TableRecord table;

		public TableArray(BufferPointer pointer)
		{
			this.table = new TableRecord(pointer);
		}

		public TableArray(TableRecord record)
		{
			this.table = record;
		}

		public static TableArray FromTableRecord(TableRecord record)
		{
			TableArray result = new TableArray(record);
			return result;
		}

		public static TableArray FromSlice(BufferPointer slice)
		{
			TableArray result = new TableArray(slice);
			return result;
		}

		public static BufferPointer ToSlice(TableArray array)
		{
			BufferPointer result = TableRecord.ToSlice(array.table);
			return result;
		}

		public TableRecord GetTables()
		{
			return this.table;
		}

		public TableRecord GetTable()
		{
			return this.table;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool Equals(TableArray left, TableArray right)
		{
			bool result;
			// The same null rules as the other Array structs: both null counts as equal, and a
			// single null is compared against BufferPointer.FromValue(null).
			if(left.table == null && right.table == null)
			{
				result = true;
			}
			else if(left.table == null)
			{
				BufferPointer rightSlice = ToSlice(right);
				BufferPointer empty = BufferPointer.FromValue(null);
				result = BufferPointer.AreEqual(ref empty, ref rightSlice);
			}
			else if(right.table == null)
			{
				BufferPointer empty = BufferPointer.FromValue(null);
				BufferPointer leftSlice = ToSlice(left);
				result = BufferPointer.AreEqual(ref leftSlice, ref empty);
			}
			else
			{
				BufferPointer rightSlice = ToSlice(right);
				BufferPointer leftSlice = ToSlice(left);
				result = BufferPointer.AreEqual(ref leftSlice, ref rightSlice);
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool NotEquals(TableArray left, TableArray right)
		{
			int flag;
			if(!TableArray.Equals(left, right))
			{
				flag = 1;
			}
			else
			{
				flag = 0;
			}
			return flag != 0;
		}

		public static TableRecord ToTableRecord(TableArray array)
		{
			return array.table;
		}

		[IndexerName("Element")]
		public TableRecord this[int index]
		{
			get
			{
				TableRecord record = new TableRecord(BufferPointer.Add(ref this.table.Buffer, (int)TableRecord.RecordSize() * index));
				TableRecord result = (TableRecord)ByteSearch.PassThrough(record);
				return result;
			}
			set
			{
				// The setter copies 256 bytes from value into slot index in place.
				BufferPointer target = BufferPointer.Add(ref this.table.Buffer, (int)TableRecord.RecordSize() * index);
				BytePointer bytes = BufferPointer.ToBytePointer(ref value.Buffer);
				BufferPointer.CopyFromBytes(ref bytes, ref target, (int)TableRecord.RecordSize());
			}
		}
	}
	/// <summary>
	/// A 256-byte view. Four uints, Id, Kind, Count and Size, sit at 0, 4, 8 and 12, and Payload
	/// covers bytes 16–255, which is 240 bytes.
	/// </summary>
	internal class TableRecord
	{
		public BufferPointer Buffer;

		public uint Id
		{
			get
			{
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 0);
				UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
				return UIntPointer.ToUIntReader(ref field).ReadUInt();
			}
			set
			{
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 0);
				UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
				UIntPointer.ToUIntReader(ref field).WriteUInt(value);
			}
		}

		public uint Kind
		{
			get
			{
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 4);
				UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
				return UIntPointer.ToUIntReader(ref field).ReadUInt();
			}
			set
			{
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 4);
				UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
				UIntPointer.ToUIntReader(ref field).WriteUInt(value);
			}
		}

		public uint Count
		{
			get
			{
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 8);
				UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
				return UIntPointer.ToUIntReader(ref field).ReadUInt();
			}
			set
			{
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 8);
				UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
				UIntPointer.ToUIntReader(ref field).WriteUInt(value);
			}
		}

		public uint Size
		{
			get
			{
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 12);
				UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
				return UIntPointer.ToUIntReader(ref field).ReadUInt();
			}
			set
			{
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 12);
				UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
				UIntPointer.ToUIntReader(ref field).WriteUInt(value);
			}
		}

		public UIntPointer Payload
		{
			get
			{
				// Returns a UIntPointer at offset 16 without reading it, so callers read or write
				// the payload through that pointer.
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 16);
				return UIntPointer.FromBufferPointer(ref pointer);
			}
		}

		public TableRecord(TableRecord other)
		{
			BufferPointer buffer = other.Buffer;
			this.Buffer = buffer;
		}

		public TableRecord(BufferPointer buffer)
		{
			this.Buffer = buffer;
		}

		public TableRecord()
		{
			// A standalone 256-byte zeroed record.
			BufferPointer buffer = new BufferPointer(new ByteArrayMemory(new byte[(int)TableRecord.RecordSize()]), 0);
			this.Buffer = buffer;
		}

		public static TableRecord Copy(TableRecord record)
		{
			return record;
		}

		public static BytePointer ToByteArray(TableRecord record)
		{
			return BufferPointer.ToBytePointer(ref record.Buffer);
		}

		public static BufferPointer ToSlice(TableRecord record)
		{
			return record.Buffer;
		}

		/// <summary>
		/// Copies 256 bytes from source's start into this record in place, including the whole
		/// payload.
		/// </summary>
		public TableRecord Assign(TableRecord source)
		{
			BytePointer bytes = BufferPointer.ToBytePointer(ref source.Buffer);
			BufferPointer.CopyFromBytes(ref bytes, ref this.Buffer, (int)TableRecord.RecordSize());
			return this;
		}

		public static uint RecordSize()
		{
			return 256U;
		}
	}
	/// <summary>
	/// Entries is a per-instance 256-byte TableRecord. Length here is a long, while PageWriter and
	/// IndexWriter keep a uint Length.
	/// </summary>
	internal class TableWriter
	{
		public readonly TableRecord Entries = new TableRecord();

		public DiskGeometry2 Header;

		public FileStream Stream;

		public UIntPointer Reader;

		public uint Offset;

		public long Length;

		public Tag Tag;

		public static TableWriter Copy(TableWriter writer)
		{
			return writer;
		}

		/// <summary>
		/// Hands source (Copy returns it unchanged) and this to ByteSearch.CopyFieldValues and
		/// returns this.
		/// </summary>
		public TableWriter CopyFrom(TableWriter source)
		{
			ByteSearch.CopyFieldValues(TableWriter.Copy(source), this);
			return this;
		}
	}
	/// <summary>
	/// Entries is a per-instance 688-byte IndexRecord. Buffer starts unset until Buffer2 creates
	/// it.
	/// </summary>
	internal class IndexWriter
	{
		public readonly IndexRecord Entries = new IndexRecord();

		public FileStream Stream;

		public DiskGeometry2 Header;

		public uint Offset;

		public uint Length;

		public BufferCursor Buffer;

		public BufferCursor Buffer2
		{
			get
			{
				// When BufferCursor.IsSameCursor reports that Buffer matches null, a new
				// BufferCursor(32U) is created and stored. Later calls then return that same
				// cursor instead of building another.
				if(BufferCursor.IsSameCursor(this.Buffer, null))
				{
					BufferCursor cursor = new BufferCursor(32U);
					this.Buffer = cursor;
				}
				return this.Buffer;
			}
		}

		public static IndexWriter Copy(IndexWriter writer)
		{
			return writer;
		}

		public IndexWriter CopyFrom(IndexWriter source)
		{
			ByteSearch.CopyFieldValues(IndexWriter.Copy(source), this);
			return this;
		}
	}
	/// <summary>
	/// A 688-byte view. Header covers bytes 0–16 (17 bytes) and Body 17–25 (9 bytes). Flags is a
	/// byte at 26 and Version a byte at 27, Checksum is a uint at 28–31, and Payload covers 32–687
	/// (656 bytes).
	/// </summary>
	internal class IndexRecord
	{
		public BufferPointer Buffer;

		public BufferPointer Header
		{
			get
			{
				return BufferPointer.Add(ref this.Buffer, 0);
			}
		}

		public BufferPointer Body
		{
			get
			{
				return BufferPointer.Add(ref this.Buffer, 17);
			}
		}

		public byte Flags
		{
			get
			{
				// Flags and Version are single bytes read through BufferPointer.ToReader, unlike
				// the four-byte fields in the other records.
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 26);
				return BufferPointer.ToReader(ref pointer).ReadByte();
			}
			set
			{
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 26);
				BufferPointer.ToReader(ref pointer).WriteByte(value);
			}
		}

		public byte Version
		{
			get
			{
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 27);
				return BufferPointer.ToReader(ref pointer).ReadByte();
			}
			set
			{
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 27);
				BufferPointer.ToReader(ref pointer).WriteByte(value);
			}
		}

		public uint Checksum
		{
			get
			{
				// Checksum reads four bytes at 28, just after the two one-byte fields, so Payload
				// begins at 32.
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 28);
				UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
				return UIntPointer.ToUIntReader(ref field).ReadUInt();
			}
			set
			{
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 28);
				UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
				UIntPointer.ToUIntReader(ref field).WriteUInt(value);
			}
		}

		public UIntPointer Payload
		{
			get
			{
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 32);
				return UIntPointer.FromBufferPointer(ref pointer);
			}
		}

		public IndexRecord(IndexRecord other)
		{
			BufferPointer buffer = other.Buffer;
			this.Buffer = buffer;
		}

		public IndexRecord(BufferPointer buffer)
		{
			this.Buffer = buffer;
		}

		public IndexRecord()
		{
			BufferPointer buffer = new BufferPointer(new ByteArrayMemory(new byte[(int)IndexRecord.RecordSize()]), 0);
			this.Buffer = buffer;
		}

		public static IndexRecord Copy(IndexRecord record)
		{
			return record;
		}

		public static BytePointer ToByteArray(IndexRecord record)
		{
			return BufferPointer.ToBytePointer(ref record.Buffer);
		}

		public static BufferPointer ToSlice(IndexRecord record)
		{
			return record.Buffer;
		}

		public IndexRecord Assign(IndexRecord source)
		{
			BytePointer bytes = BufferPointer.ToBytePointer(ref source.Buffer);
			// Copies all 688 bytes, header through payload, from source's start into this record
			// in place.
			BufferPointer.CopyFromBytes(ref bytes, ref this.Buffer, (int)IndexRecord.RecordSize());
			return this;
		}

		public static uint RecordSize()
		{
			return 688U;
		}
	}
}

/*
 * Gives fixed-size records packed back to back in memory an array-like view, and lays out one such
 * record, NativeHeader, as typed fields at fixed byte offsets. Each list struct holds one record
 * object, and that object's buffer pointer is the base of the array. The indexer adds record size
 * times index to that base; reading builds a new record at that address, and writing copies the
 * value's bytes into the slot. Equality between two lists compares their base pointers, never the
 * bytes behind them. NativeHeader rebuilds a pointer from Storage on every property access and
 * reads or writes memory directly, holding no field values of its own.
 */
using System.Runtime.InteropServices;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Array view over FrameHeader records that share one block of memory. The inner record is
	/// element 0, and its Buffer pointer anchors every other index.
	/// </summary>
	internal struct EntryList3
	{
		/// <summary>
		/// Reference to element 0. It can only be null in a default-constructed struct, and Equal
		/// handles that case separately.
		/// </summary>
		private FrameHeader inner;

		/// <summary>
		/// Starts the list at pointer by building a FrameHeader there, so index 0 is that address.
		/// </summary>
		public EntryList3(BufferPointer pointer)
		{
			inner = new FrameHeader(pointer);
		}

		/// <summary>
		/// Keeps the caller's header reference, not a copy, so the list and the caller share one
		/// base pointer.
		/// </summary>
		public EntryList3(FrameHeader header)
		{
			inner = header;
		}

		/// <summary>
		/// Gives the same result as the header constructor; the extra local changes nothing.
		/// </summary>
		public static EntryList3 Wrap(FrameHeader header)
		{
			EntryList3 result = new EntryList3(header);
			EntryList3 result2 = result;
			return result2;
		}

		public static EntryList3 Wrap(BufferPointer pointer)
		{
			EntryList3 result = new EntryList3(pointer);
			EntryList3 result2 = result;
			return result2;
		}

		/// <summary>
		/// Returns the base address that indexing starts from. Equal compares lists through this
		/// value.
		/// </summary>
		public static BufferPointer Unwrap(EntryList3 list)
		{
			BufferPointer result = FrameHeader.ToBuffer(list.inner);
			return result;
		}

		/// <summary>
		/// ReadInner and GetInner return the same stored reference, so either one gives element 0
		/// as an object.
		/// </summary>
		public FrameHeader ReadInner()
		{
			FrameHeader result = inner;
			return result;
		}

		public FrameHeader GetInner()
		{
			FrameHeader result = inner;
			return result;
		}

		/// <summary>
		/// Two lists are equal when their base pointers match as BufferPointer.AreEqual judges
		/// them. No record bytes are read, so two lists over separate buffers with identical
		/// contents can compare unequal.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool Equal(EntryList3 left, EntryList3 right)
		{
			bool result;
			// Two default lists, with no inner record on either side, are equal without building
			// any pointer.
			if (left.inner == null && right.inner == null)
			{
				result = true;
			}
			else if (left.inner == null)
			{
				// When only the left side is null, it is replaced by the pointer that
				// FromValue(null) gives. A list whose base equals that pointer therefore still
				// matches a default list.
				BufferPointer rightPointer = Unwrap(right);
				BufferPointer nullPointer = BufferPointer.FromValue(null);
				result = BufferPointer.AreEqual(ref nullPointer, ref rightPointer);
			}
			else if (right.inner == null)
			{
				BufferPointer nullPointer = BufferPointer.FromValue(null);
				BufferPointer leftPointer = Unwrap(left);
				// This mirrors the branch above with the sides swapped, so Equal gives the same
				// answer whichever argument is null.
				result = BufferPointer.AreEqual(ref leftPointer, ref nullPointer);
			}
			else
			{
				BufferPointer rightPointer = Unwrap(right);
				BufferPointer leftPointer = Unwrap(left);
				// This is the usual case: both bases exist and are compared directly.
				result = BufferPointer.AreEqual(ref leftPointer, ref rightPointer);
			}
			return result;
		}

		/// <summary>
		/// Always the negation of Equal. The int flag is turned straight back into a bool.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool NotEqual(EntryList3 left, EntryList3 right)
		{
			int result;
			if (!Equal(left, right))
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			bool result2 = result != 0;
			return result2;
		}

		/// <summary>
		/// A static form of GetInner, for callers that hold the list by value.
		/// </summary>
		public static FrameHeader InnerOf(EntryList3 list)
		{
			FrameHeader result = list.inner;
			return result;
		}

		/// <summary>
		/// No bounds check is made here, so any index, including a negative one, becomes a byte
		/// offset. Callers must keep the index within the block that holds the records.
		/// </summary>
		public FrameHeader this[int index]
		{
			get
			{
				// The offset is BufferSize() times index, so index 0 is the base itself; for
				// example, a 24-byte record at index 2 starts 48 bytes in. The record is built
				// over the slot's address rather than from copied bytes.
				FrameHeader item = new FrameHeader(BufferPointer.Add(ref inner.Buffer, (int)FrameHeader.BufferSize() * index));
				// The cast back to FrameHeader throws at run time unless PassThrough returns a
				// FrameHeader.
				FrameHeader result = (FrameHeader)ByteSearch.PassThrough(item);
				return result;
			}
			set
			{
				// The target slot is computed the same way as in the getter, so a write at index n
				// lands exactly where a read at n looks.
				BufferPointer target = BufferPointer.Add(ref inner.Buffer, (int)FrameHeader.BufferSize() * index);
				BytePointer source = BufferPointer.ToBytePointer(ref value.Buffer);
				// Copies BufferSize() bytes from value into the slot. After the write the slot and
				// value are separate copies, and value must have that many bytes readable.
				BufferPointer.CopyFromBytes(ref source, ref target, (int)FrameHeader.BufferSize());
			}
		}
	}

	/// <summary>
	/// Same array view as EntryList3, here over EntryRecord slots sized by
	/// EntryRecord.BufferSize().
	/// </summary>
	internal struct ChannelList
	{
		/// <summary>
		/// Element 0. Its Buffer pointer is the base for every index, and it is null only in a
		/// default struct.
		/// </summary>
		private EntryRecord inner;

		public ChannelList(BufferPointer pointer)
		{
			inner = new EntryRecord(pointer);
		}

		/// <summary>
		/// Stores the caller's record reference itself, so the list's base is that record's Buffer.
		/// </summary>
		public ChannelList(EntryRecord record)
		{
			inner = record;
		}

		public static ChannelList Wrap(EntryRecord record)
		{
			ChannelList result = new ChannelList(record);
			ChannelList result2 = result;
			return result2;
		}

		public static ChannelList Wrap(BufferPointer pointer)
		{
			ChannelList result = new ChannelList(pointer);
			ChannelList result2 = result;
			return result2;
		}

		/// <summary>
		/// Hands back the base pointer used by Equal and by callers that need raw access.
		/// </summary>
		public static BufferPointer Unwrap(ChannelList list)
		{
			BufferPointer result = EntryRecord.ToBuffer(list.inner);
			return result;
		}

		public EntryRecord ReadInner()
		{
			EntryRecord result = inner;
			return result;
		}

		public EntryRecord GetInner()
		{
			EntryRecord result = inner;
			return result;
		}

		/// <summary>
		/// Compares base pointers only. A null inner stands in as the FromValue(null) pointer, and
		/// two nulls are equal at once.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool Equal(ChannelList left, ChannelList right)
		{
			bool result;
			if (left.inner == null && right.inner == null)
			{
				result = true;
			}
			else if (left.inner == null)
			{
				BufferPointer rightPointer = Unwrap(right);
				BufferPointer nullPointer = BufferPointer.FromValue(null);
				result = BufferPointer.AreEqual(ref nullPointer, ref rightPointer);
			}
			else if (right.inner == null)
			{
				BufferPointer nullPointer = BufferPointer.FromValue(null);
				BufferPointer leftPointer = Unwrap(left);
				result = BufferPointer.AreEqual(ref leftPointer, ref nullPointer);
			}
			else
			{
				BufferPointer rightPointer = Unwrap(right);
				BufferPointer leftPointer = Unwrap(left);
				result = BufferPointer.AreEqual(ref leftPointer, ref rightPointer);
			}
			return result;
		}

		/// <summary>
		/// Always the opposite of Equal for the same pair.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool NotEqual(ChannelList left, ChannelList right)
		{
			int result;
			if (!Equal(left, right))
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			bool result2 = result != 0;
			return result2;
		}

		public static EntryRecord InnerOf(ChannelList list)
		{
			EntryRecord result = list.inner;
			return result;
		}

		/// <summary>
		/// Unchecked index. Slot n starts EntryRecord.BufferSize() * n bytes after the base.
		/// </summary>
		public EntryRecord this[int index]
		{
			get
			{
				EntryRecord item = new EntryRecord(BufferPointer.Add(ref inner.Buffer, (int)EntryRecord.BufferSize() * index));
				// The cast throws unless PassThrough returns an EntryRecord.
				EntryRecord result = (EntryRecord)ByteSearch.PassThrough(item);
				return result;
			}
			set
			{
				BufferPointer target = BufferPointer.Add(ref inner.Buffer, (int)EntryRecord.BufferSize() * index);
				BytePointer source = BufferPointer.ToBytePointer(ref value.Buffer);
				// Copies one whole EntryRecord's bytes from value into the slot, leaving value
				// unchanged.
				BufferPointer.CopyFromBytes(ref source, ref target, (int)EntryRecord.BufferSize());
			}
		}
	}

	/// <summary>
	/// Array view over NodeRecord slots, working like EntryList3 but with NodeRecord.BufferSize()
	/// as the stride.
	/// </summary>
	internal struct TokenList
	{
		/// <summary>
		/// Element 0, whose Buffer pointer anchors indexing.
		/// </summary>
		private NodeRecord inner;

		public TokenList(BufferPointer pointer)
		{
			inner = new NodeRecord(pointer);
		}

		public TokenList(NodeRecord record)
		{
			inner = record;
		}

		public static TokenList Wrap(NodeRecord record)
		{
			TokenList result = new TokenList(record);
			TokenList result2 = result;
			return result2;
		}

		public static TokenList Wrap(BufferPointer pointer)
		{
			TokenList result = new TokenList(pointer);
			TokenList result2 = result;
			return result2;
		}

		/// <summary>
		/// Returns the base address, which Equal uses for comparison.
		/// </summary>
		public static BufferPointer Unwrap(TokenList list)
		{
			BufferPointer result = NodeRecord.ToBuffer(list.inner);
			return result;
		}

		public NodeRecord ReadInner()
		{
			NodeRecord result = inner;
			return result;
		}

		public NodeRecord GetInner()
		{
			NodeRecord result = inner;
			return result;
		}

		/// <summary>
		/// Equality of base addresses, not contents. A null inner on either side is compared as the
		/// FromValue(null) pointer.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool Equal(TokenList left, TokenList right)
		{
			bool result;
			if (left.inner == null && right.inner == null)
			{
				result = true;
			}
			else if (left.inner == null)
			{
				BufferPointer rightPointer = Unwrap(right);
				BufferPointer nullPointer = BufferPointer.FromValue(null);
				result = BufferPointer.AreEqual(ref nullPointer, ref rightPointer);
			}
			else if (right.inner == null)
			{
				BufferPointer nullPointer = BufferPointer.FromValue(null);
				BufferPointer leftPointer = Unwrap(left);
				result = BufferPointer.AreEqual(ref leftPointer, ref nullPointer);
			}
			else
			{
				BufferPointer rightPointer = Unwrap(right);
				BufferPointer leftPointer = Unwrap(left);
				result = BufferPointer.AreEqual(ref leftPointer, ref rightPointer);
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool NotEqual(TokenList left, TokenList right)
		{
			int result;
			if (!Equal(left, right))
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			bool result2 = result != 0;
			return result2;
		}

		public static NodeRecord InnerOf(TokenList list)
		{
			NodeRecord result = list.inner;
			return result;
		}

		/// <summary>
		/// Index times NodeRecord.BufferSize() gives the byte offset from the base. Nothing limits
		/// the index to the block's length.
		/// </summary>
		public NodeRecord this[int index]
		{
			get
			{
				// Index 1 starts exactly one record size past the base, directly after element 0.
				NodeRecord item = new NodeRecord(BufferPointer.Add(ref inner.Buffer, (int)NodeRecord.BufferSize() * index));
				NodeRecord result = (NodeRecord)ByteSearch.PassThrough(item);
				return result;
			}
			set
			{
				BufferPointer target = BufferPointer.Add(ref inner.Buffer, (int)NodeRecord.BufferSize() * index);
				BytePointer source = BufferPointer.ToBytePointer(ref value.Buffer);
				// The source comes first and the target second; the copy length is one record.
				BufferPointer.CopyFromBytes(ref source, ref target, (int)NodeRecord.BufferSize());
			}
		}
	}

	/// <summary>
	/// Array view over LeafRecord slots, spaced by LeafRecord.BufferSize().
	/// </summary>
	internal struct HeaderList
	{
		/// <summary>
		/// Element 0 of the list, null only in a default struct.
		/// </summary>
		private LeafRecord inner;

		public HeaderList(BufferPointer pointer)
		{
			inner = new LeafRecord(pointer);
		}

		public HeaderList(LeafRecord record)
		{
			inner = record;
		}

		public static HeaderList Wrap(LeafRecord record)
		{
			HeaderList result = new HeaderList(record);
			HeaderList result2 = result;
			return result2;
		}

		public static HeaderList Wrap(BufferPointer pointer)
		{
			HeaderList result = new HeaderList(pointer);
			HeaderList result2 = result;
			return result2;
		}

		public static BufferPointer Unwrap(HeaderList list)
		{
			BufferPointer result = LeafRecord.ToBuffer(list.inner);
			return result;
		}

		public LeafRecord ReadInner()
		{
			LeafRecord result = inner;
			return result;
		}

		public LeafRecord GetInner()
		{
			LeafRecord result = inner;
			return result;
		}

		/// <summary>
		/// Compares base pointers. Two lists built over the same pointer are equal even if they
		/// were made separately.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool Equal(HeaderList left, HeaderList right)
		{
			bool result;
			if (left.inner == null && right.inner == null)
			{
				result = true;
			}
			else if (left.inner == null)
			{
				BufferPointer rightPointer = Unwrap(right);
				BufferPointer nullPointer = BufferPointer.FromValue(null);
				result = BufferPointer.AreEqual(ref nullPointer, ref rightPointer);
			}
			else if (right.inner == null)
			{
				BufferPointer nullPointer = BufferPointer.FromValue(null);
				BufferPointer leftPointer = Unwrap(left);
				result = BufferPointer.AreEqual(ref leftPointer, ref nullPointer);
			}
			else
			{
				BufferPointer rightPointer = Unwrap(right);
				BufferPointer leftPointer = Unwrap(left);
				result = BufferPointer.AreEqual(ref leftPointer, ref rightPointer);
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool NotEqual(HeaderList left, HeaderList right)
		{
			int result;
			if (!Equal(left, right))
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			bool result2 = result != 0;
			return result2;
		}

		public static LeafRecord InnerOf(HeaderList list)
		{
			LeafRecord result = list.inner;
			return result;
		}

		/// <summary>
		/// Offset is LeafRecord.BufferSize() * index from the base, with no range check.
		/// </summary>
		public LeafRecord this[int index]
		{
			get
			{
				// Builds a LeafRecord at the slot's address rather than copying bytes out of it.
				LeafRecord item = new LeafRecord(BufferPointer.Add(ref inner.Buffer, (int)LeafRecord.BufferSize() * index));
				LeafRecord result = (LeafRecord)ByteSearch.PassThrough(item);
				return result;
			}
			set
			{
				BufferPointer target = BufferPointer.Add(ref inner.Buffer, (int)LeafRecord.BufferSize() * index);
				BytePointer source = BufferPointer.ToBytePointer(ref value.Buffer);
				// Overwrites the slot with a copy of value's LeafRecord.BufferSize() bytes.
				BufferPointer.CopyFromBytes(ref source, ref target, (int)LeafRecord.BufferSize());
			}
		}
	}

	/// <summary>
	/// Array view over EntryRecord2 slots. Here the record's pointer field is Data and the stride
	/// comes from RecordSize().
	/// </summary>
	internal struct BlockList2
	{
		/// <summary>
		/// Element 0. Its Data pointer is the base for every index.
		/// </summary>
		private EntryRecord2 inner;

		public BlockList2(BufferPointer pointer)
		{
			inner = new EntryRecord2(pointer);
		}

		public BlockList2(EntryRecord2 record)
		{
			inner = record;
		}

		public static BlockList2 Wrap(EntryRecord2 record)
		{
			BlockList2 result = new BlockList2(record);
			BlockList2 result2 = result;
			return result2;
		}

		public static BlockList2 Wrap(BufferPointer pointer)
		{
			BlockList2 result = new BlockList2(pointer);
			BlockList2 result2 = result;
			return result2;
		}

		/// <summary>
		/// Returns element 0's buffer as the list's base address.
		/// </summary>
		public static BufferPointer Unwrap(BlockList2 list)
		{
			BufferPointer result = EntryRecord2.ToBuffer(list.inner);
			return result;
		}

		public EntryRecord2 ReadInner()
		{
			EntryRecord2 result = inner;
			return result;
		}

		public EntryRecord2 GetInner()
		{
			EntryRecord2 result = inner;
			return result;
		}

		/// <summary>
		/// Equal compares base pointers, and a null inner is compared as FromValue(null).
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool Equal(BlockList2 left, BlockList2 right)
		{
			bool result;
			if (left.inner == null && right.inner == null)
			{
				result = true;
			}
			else if (left.inner == null)
			{
				BufferPointer rightPointer = Unwrap(right);
				BufferPointer nullPointer = BufferPointer.FromValue(null);
				result = BufferPointer.AreEqual(ref nullPointer, ref rightPointer);
			}
			else if (right.inner == null)
			{
				BufferPointer nullPointer = BufferPointer.FromValue(null);
				BufferPointer leftPointer = Unwrap(left);
				result = BufferPointer.AreEqual(ref leftPointer, ref nullPointer);
			}
			else
			{
				BufferPointer rightPointer = Unwrap(right);
				BufferPointer leftPointer = Unwrap(left);
				result = BufferPointer.AreEqual(ref leftPointer, ref rightPointer);
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool NotEqual(BlockList2 left, BlockList2 right)
		{
			int result;
			if (!Equal(left, right))
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			bool result2 = result != 0;
			return result2;
		}

		public static EntryRecord2 InnerOf(BlockList2 list)
		{
			EntryRecord2 result = list.inner;
			return result;
		}

		/// <summary>
		/// The stride is EntryRecord2.RecordSize(), not BufferSize, matching this record's own size
		/// method.
		/// </summary>
		public EntryRecord2 this[int index]
		{
			get
			{
				// For a record size of s, index 4 starts 4 * s bytes past inner.Data.
				EntryRecord2 item = new EntryRecord2(BufferPointer.Add(ref inner.Data, (int)EntryRecord2.RecordSize() * index));
				EntryRecord2 result = (EntryRecord2)ByteSearch.PassThrough(item);
				return result;
			}
			set
			{
				BufferPointer target = BufferPointer.Add(ref inner.Data, (int)EntryRecord2.RecordSize() * index);
				BytePointer source = BufferPointer.ToBytePointer(ref value.Data);
				// Copies RecordSize() bytes from value.Data into the slot.
				BufferPointer.CopyFromBytes(ref source, ref target, (int)EntryRecord2.RecordSize());
			}
		}
	}

	/// <summary>
	/// Array view over PacketHeader slots, using the Data pointer and HeaderSize() as the stride.
	/// </summary>
	internal struct FrameList
	{
		/// <summary>
		/// Element 0, which anchors all offsets.
		/// </summary>
		private PacketHeader inner;

		public FrameList(BufferPointer pointer)
		{
			inner = new PacketHeader(pointer);
		}

		public FrameList(PacketHeader header)
		{
			inner = header;
		}

		public static FrameList Wrap(PacketHeader header)
		{
			FrameList result = new FrameList(header);
			FrameList result2 = result;
			return result2;
		}

		public static FrameList Wrap(BufferPointer pointer)
		{
			FrameList result = new FrameList(pointer);
			FrameList result2 = result;
			return result2;
		}

		public static BufferPointer Unwrap(FrameList list)
		{
			BufferPointer result = PacketHeader.ToBuffer(list.inner);
			return result;
		}

		public PacketHeader ReadInner()
		{
			PacketHeader result = inner;
			return result;
		}

		public PacketHeader GetInner()
		{
			PacketHeader result = inner;
			return result;
		}

		/// <summary>
		/// Equal compares base addresses only, and two default lists are equal.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool Equal(FrameList left, FrameList right)
		{
			bool result;
			if (left.inner == null && right.inner == null)
			{
				result = true;
			}
			else if (left.inner == null)
			{
				BufferPointer rightPointer = Unwrap(right);
				BufferPointer nullPointer = BufferPointer.FromValue(null);
				result = BufferPointer.AreEqual(ref nullPointer, ref rightPointer);
			}
			else if (right.inner == null)
			{
				BufferPointer nullPointer = BufferPointer.FromValue(null);
				BufferPointer leftPointer = Unwrap(left);
				result = BufferPointer.AreEqual(ref leftPointer, ref nullPointer);
			}
			else
			{
				BufferPointer rightPointer = Unwrap(right);
				BufferPointer leftPointer = Unwrap(left);
				result = BufferPointer.AreEqual(ref leftPointer, ref rightPointer);
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool NotEqual(FrameList left, FrameList right)
		{
			int result;
			if (!Equal(left, right))
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			bool result2 = result != 0;
			return result2;
		}

		public static PacketHeader InnerOf(FrameList list)
		{
			PacketHeader result = list.inner;
			return result;
		}

		/// <summary>
		/// Slot n is HeaderSize() * n bytes from the base. Negative or past-the-end indexes are not
		/// rejected.
		/// </summary>
		public PacketHeader this[int index]
		{
			get
			{
				PacketHeader item = new PacketHeader(BufferPointer.Add(ref inner.Data, (int)PacketHeader.HeaderSize() * index));
				// The cast throws unless PassThrough returns a PacketHeader.
				PacketHeader result = (PacketHeader)ByteSearch.PassThrough(item);
				return result;
			}
			set
			{
				BufferPointer target = BufferPointer.Add(ref inner.Data, (int)PacketHeader.HeaderSize() * index);
				BytePointer source = BufferPointer.ToBytePointer(ref value.Data);
				// Copies one PacketHeader's worth of bytes into the slot; value keeps its own
				// memory.
				BufferPointer.CopyFromBytes(ref source, ref target, (int)PacketHeader.HeaderSize());
			}
		}
	}

	/// <summary>
	/// Array view over CompactHeader slots, using the Data pointer and CompactHeader.HeaderSize()
	/// as the stride.
	/// </summary>
	internal struct PacketList
	{
		/// <summary>
		/// Element 0 of the packed CompactHeader records.
		/// </summary>
		private CompactHeader inner;

		public PacketList(BufferPointer pointer)
		{
			inner = new CompactHeader(pointer);
		}

		public PacketList(CompactHeader header)
		{
			inner = header;
		}

		public static PacketList Wrap(CompactHeader header)
		{
			PacketList result = new PacketList(header);
			PacketList result2 = result;
			return result2;
		}

		public static PacketList Wrap(BufferPointer pointer)
		{
			PacketList result = new PacketList(pointer);
			PacketList result2 = result;
			return result2;
		}

		public static BufferPointer Unwrap(PacketList list)
		{
			BufferPointer result = CompactHeader.ToBuffer(list.inner);
			return result;
		}

		public CompactHeader ReadInner()
		{
			CompactHeader result = inner;
			return result;
		}

		public CompactHeader GetInner()
		{
			CompactHeader result = inner;
			return result;
		}

		/// <summary>
		/// Compares base pointers, and a null inner is compared as FromValue(null).
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool Equal(PacketList left, PacketList right)
		{
			bool result;
			if (left.inner == null && right.inner == null)
			{
				result = true;
			}
			else if (left.inner == null)
			{
				BufferPointer rightPointer = Unwrap(right);
				BufferPointer nullPointer = BufferPointer.FromValue(null);
				result = BufferPointer.AreEqual(ref nullPointer, ref rightPointer);
			}
			else if (right.inner == null)
			{
				BufferPointer nullPointer = BufferPointer.FromValue(null);
				BufferPointer leftPointer = Unwrap(left);
				result = BufferPointer.AreEqual(ref leftPointer, ref nullPointer);
			}
			else
			{
				BufferPointer rightPointer = Unwrap(right);
				BufferPointer leftPointer = Unwrap(left);
				result = BufferPointer.AreEqual(ref leftPointer, ref rightPointer);
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool NotEqual(PacketList left, PacketList right)
		{
			int result;
			if (!Equal(left, right))
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			bool result2 = result != 0;
			return result2;
		}

		public static CompactHeader InnerOf(PacketList list)
		{
			CompactHeader result = list.inner;
			return result;
		}

		/// <summary>
		/// The offset is CompactHeader.HeaderSize() * index, computed in int arithmetic with no
		/// bounds check.
		/// </summary>
		public CompactHeader this[int index]
		{
			get
			{
				CompactHeader item = new CompactHeader(BufferPointer.Add(ref inner.Data, (int)CompactHeader.HeaderSize() * index));
				CompactHeader result = (CompactHeader)ByteSearch.PassThrough(item);
				return result;
			}
			set
			{
				BufferPointer target = BufferPointer.Add(ref inner.Data, (int)CompactHeader.HeaderSize() * index);
				BytePointer source = BufferPointer.ToBytePointer(ref value.Data);
				// Copies HeaderSize() bytes from value's Data into the slot.
				BufferPointer.CopyFromBytes(ref source, ref target, (int)CompactHeader.HeaderSize());
			}
		}
	}

	internal partial class NativeHeader
	{
		/// <summary>
		/// Start of this header's 72 bytes. Every property is an offset from here, so all reads and
		/// writes go straight to the underlying memory.
		/// </summary>
		public BufferPointer Storage;

		/// <summary>
		/// Bytes 0 through 7, read and written as one ulong through a BufferCursor made fresh on
		/// each access.
		/// </summary>
		public ulong UInt64AtOffset0
		{
			get
			{
				BufferPointer address = BufferPointer.Add(ref Storage, 0);
				BufferCursor cursor = BufferCursor.FromPointer(ref address);
				// Because the address is rebuilt on each call, assigning a new Storage redirects
				// the next read.
				ulong result = BufferCursor.ToReader(ref cursor).ReadValue();
				return result;
			}
			set
			{
				BufferPointer address = BufferPointer.Add(ref Storage, 0);
				BufferCursor cursor = BufferCursor.FromPointer(ref address);
				BufferCursor.ToReader(ref cursor).WriteValue(value);
			}
		}

		/// <summary>
		/// Bytes 8 through 15, as a ulong.
		/// </summary>
		public ulong UInt64AtOffset8
		{
			get
			{
				BufferPointer address = BufferPointer.Add(ref Storage, 8);
				BufferCursor cursor = BufferCursor.FromPointer(ref address);
				ulong result = BufferCursor.ToReader(ref cursor).ReadValue();
				return result;
			}
			set
			{
				BufferPointer address = BufferPointer.Add(ref Storage, 8);
				BufferCursor cursor = BufferCursor.FromPointer(ref address);
				BufferCursor.ToReader(ref cursor).WriteValue(value);
			}
		}

		/// <summary>
		/// Bytes 16 through 23, as a ulong.
		/// </summary>
		public ulong UInt64AtOffset16
		{
			get
			{
				BufferPointer address = BufferPointer.Add(ref Storage, 16);
				BufferCursor cursor = BufferCursor.FromPointer(ref address);
				ulong result = BufferCursor.ToReader(ref cursor).ReadValue();
				return result;
			}
			set
			{
				BufferPointer address = BufferPointer.Add(ref Storage, 16);
				BufferCursor cursor = BufferCursor.FromPointer(ref address);
				BufferCursor.ToReader(ref cursor).WriteValue(value);
			}
		}

		/// <summary>
		/// Bytes 24 through 31, the last of the four leading ulongs.
		/// </summary>
		public ulong UInt64AtOffset24
		{
			get
			{
				BufferPointer address = BufferPointer.Add(ref Storage, 24);
				BufferCursor cursor = BufferCursor.FromPointer(ref address);
				ulong result = BufferCursor.ToReader(ref cursor).ReadValue();
				return result;
			}
			set
			{
				BufferPointer address = BufferPointer.Add(ref Storage, 24);
				BufferCursor cursor = BufferCursor.FromPointer(ref address);
				BufferCursor.ToReader(ref cursor).WriteValue(value);
			}
		}

		/// <summary>
		/// Bytes 32 through 35 as a uint, accessed through UIntPointer instead of BufferCursor. The
		/// six uint fields together fill bytes 32 through 55 with no gaps.
		/// </summary>
		public uint UInt32AtOffset32
		{
			get
			{
				BufferPointer address = BufferPointer.Add(ref Storage, 32);
				UIntPointer pointer = UIntPointer.FromBufferPointer(ref address);
				uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt();
				return result;
			}
			set
			{
				BufferPointer address = BufferPointer.Add(ref Storage, 32);
				UIntPointer pointer = UIntPointer.FromBufferPointer(ref address);
				UIntPointer.ToUIntReader(ref pointer).WriteUInt(value);
			}
		}

		/// <summary>
		/// Bytes 36 through 39, as a uint.
		/// </summary>
		public uint UInt32AtOffset36
		{
			get
			{
				BufferPointer address = BufferPointer.Add(ref Storage, 36);
				UIntPointer pointer = UIntPointer.FromBufferPointer(ref address);
				uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt();
				return result;
			}
			set
			{
				BufferPointer address = BufferPointer.Add(ref Storage, 36);
				UIntPointer pointer = UIntPointer.FromBufferPointer(ref address);
				UIntPointer.ToUIntReader(ref pointer).WriteUInt(value);
			}
		}

		/// <summary>
		/// Bytes 40 through 43, as a uint.
		/// </summary>
		public uint UInt32AtOffset40
		{
			get
			{
				BufferPointer address = BufferPointer.Add(ref Storage, 40);
				UIntPointer pointer = UIntPointer.FromBufferPointer(ref address);
				uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt();
				return result;
			}
			set
			{
				BufferPointer address = BufferPointer.Add(ref Storage, 40);
				UIntPointer pointer = UIntPointer.FromBufferPointer(ref address);
				UIntPointer.ToUIntReader(ref pointer).WriteUInt(value);
			}
		}

		/// <summary>
		/// Bytes 44 through 47, as a uint.
		/// </summary>
		public uint UInt32AtOffset44
		{
			get
			{
				BufferPointer address = BufferPointer.Add(ref Storage, 44);
				UIntPointer pointer = UIntPointer.FromBufferPointer(ref address);
				uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt();
				return result;
			}
			set
			{
				BufferPointer address = BufferPointer.Add(ref Storage, 44);
				UIntPointer pointer = UIntPointer.FromBufferPointer(ref address);
				UIntPointer.ToUIntReader(ref pointer).WriteUInt(value);
			}
		}

		/// <summary>
		/// Bytes 48 through 51, as a uint.
		/// </summary>
		public uint UInt32AtOffset48
		{
			get
			{
				BufferPointer address = BufferPointer.Add(ref Storage, 48);
				UIntPointer pointer = UIntPointer.FromBufferPointer(ref address);
				uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt();
				return result;
			}
			set
			{
				BufferPointer address = BufferPointer.Add(ref Storage, 48);
				UIntPointer pointer = UIntPointer.FromBufferPointer(ref address);
				UIntPointer.ToUIntReader(ref pointer).WriteUInt(value);
			}
		}

		/// <summary>
		/// Bytes 52 through 55, the last uint before the ulong fields resume.
		/// </summary>
		public uint UInt32AtOffset52
		{
			get
			{
				BufferPointer address = BufferPointer.Add(ref Storage, 52);
				UIntPointer pointer = UIntPointer.FromBufferPointer(ref address);
				uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt();
				return result;
			}
			set
			{
				BufferPointer address = BufferPointer.Add(ref Storage, 52);
				UIntPointer pointer = UIntPointer.FromBufferPointer(ref address);
				UIntPointer.ToUIntReader(ref pointer).WriteUInt(value);
			}
		}

		/// <summary>
		/// Bytes 56 through 63 as a ulong, directly after the uint run.
		/// </summary>
		public ulong UInt64AtOffset56
		{
			get
			{
				BufferPointer address = BufferPointer.Add(ref Storage, 56);
				BufferCursor cursor = BufferCursor.FromPointer(ref address);
				ulong result = BufferCursor.ToReader(ref cursor).ReadValue();
				return result;
			}
			set
			{
				BufferPointer address = BufferPointer.Add(ref Storage, 56);
				BufferCursor cursor = BufferCursor.FromPointer(ref address);
				BufferCursor.ToReader(ref cursor).WriteValue(value);
			}
		}

		/// <summary>
		/// Bytes 64 through 71, the last eight bytes of the header.
		/// </summary>
		public ulong UInt64AtOffset64
		{
			get
			{
				BufferPointer address = BufferPointer.Add(ref Storage, 64);
				BufferCursor cursor = BufferCursor.FromPointer(ref address);
				ulong result = BufferCursor.ToReader(ref cursor).ReadValue();
				return result;
			}
			set
			{
				BufferPointer address = BufferPointer.Add(ref Storage, 64);
				BufferCursor cursor = BufferCursor.FromPointer(ref address);
				BufferCursor.ToReader(ref cursor).WriteValue(value);
			}
		}

		/// <summary>
		/// Takes the other header's Storage pointer rather than its bytes, so both objects address
		/// the same memory. CopyFrom is the way to copy contents instead.
		/// </summary>
		public NativeHeader(NativeHeader other)
		{
			Storage = other.Storage;
		}

		/// <summary>
		/// Views memory starting at pointer. The caller must keep at least 72 bytes readable and
		/// writable from there.
		/// </summary>
		public NativeHeader(BufferPointer pointer)
		{
			Storage = pointer;
		}

		public NativeHeader()
		{
			// Allocates a private zero-filled array of HeaderSize() bytes at offset 0, so every
			// field reads 0 until it is set.
			BufferPointer pointer = new BufferPointer(new ByteArrayMemory(new byte[(int)HeaderSize()]), 0);
			Storage = pointer;
		}

		/// <summary>
		/// NativeHeader is a class, so this returns the same instance and creates nothing new.
		/// </summary>
		public static NativeHeader Duplicate(NativeHeader header)
		{
			NativeHeader result = header;
			return result;
		}

		/// <summary>
		/// Converts Storage into the byte pointer form that CopyFromBytes takes as its source.
		/// </summary>
		public static BytePointer ToBytePointer(NativeHeader header)
		{
			BytePointer result = BufferPointer.ToBytePointer(ref header.Storage);
			return result;
		}

		/// <summary>
		/// Returns Storage itself; NativeHeaderList.Unwrap and Equal use it as the list's base.
		/// </summary>
		public static BufferPointer ToBuffer(NativeHeader header)
		{
			BufferPointer result = header.Storage;
			return result;
		}

		/// <summary>
		/// The fields cover bytes 0 through 71, so one header is 72 bytes.
		/// </summary>
		public static uint HeaderSize()
		{
			return 72U;
		}

		/// <summary>
		/// Copies 72 bytes from source's memory into this header's memory and returns this for
		/// chaining. Storage keeps pointing where it did.
		/// </summary>
		public NativeHeader CopyFrom(NativeHeader source)
		{
			BytePointer bytes = BufferPointer.ToBytePointer(ref source.Storage);
			BufferPointer.CopyFromBytes(ref bytes, ref Storage, (int)HeaderSize());
			NativeHeader result = this;
			return result;
		}
	}

	/// <summary>
	/// Array view over NativeHeader records, 72 bytes per slot. Here the pointer field is Storage
	/// rather than Buffer or Data.
	/// </summary>
	internal struct NativeHeaderList
	{
		/// <summary>
		/// Element 0. Its Storage pointer is the base address for every index.
		/// </summary>
		private NativeHeader inner;

		public NativeHeaderList(BufferPointer pointer)
		{
			inner = new NativeHeader(pointer);
		}

		public NativeHeaderList(NativeHeader header)
		{
			inner = header;
		}

		public static NativeHeaderList Wrap(NativeHeader header)
		{
			NativeHeaderList result = new NativeHeaderList(header);
			NativeHeaderList result2 = result;
			return result2;
		}

		public static NativeHeaderList Wrap(BufferPointer pointer)
		{
			NativeHeaderList result = new NativeHeaderList(pointer);
			NativeHeaderList result2 = result;
			return result2;
		}

		/// <summary>
		/// Returns element 0's Storage, the base address that Equal compares.
		/// </summary>
		public static BufferPointer Unwrap(NativeHeaderList list)
		{
			BufferPointer result = NativeHeader.ToBuffer(list.inner);
			return result;
		}

		public NativeHeader ReadInner()
		{
			NativeHeader result = inner;
			return result;
		}

		public NativeHeader GetInner()
		{
			NativeHeader result = inner;
			return result;
		}

		/// <summary>
		/// Equal compares base pointers, not header contents, and a null inner stands in as
		/// FromValue(null).
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool Equal(NativeHeaderList left, NativeHeaderList right)
		{
			bool result;
			if (left.inner == null && right.inner == null)
			{
				result = true;
			}
			else if (left.inner == null)
			{
				BufferPointer rightPointer = Unwrap(right);
				BufferPointer nullPointer = BufferPointer.FromValue(null);
				result = BufferPointer.AreEqual(ref nullPointer, ref rightPointer);
			}
			else if (right.inner == null)
			{
				BufferPointer nullPointer = BufferPointer.FromValue(null);
				BufferPointer leftPointer = Unwrap(left);
				result = BufferPointer.AreEqual(ref leftPointer, ref nullPointer);
			}
			else
			{
				BufferPointer rightPointer = Unwrap(right);
				BufferPointer leftPointer = Unwrap(left);
				result = BufferPointer.AreEqual(ref leftPointer, ref rightPointer);
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool NotEqual(NativeHeaderList left, NativeHeaderList right)
		{
			int result;
			if (!Equal(left, right))
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			bool result2 = result != 0;
			return result2;
		}

		public static NativeHeader InnerOf(NativeHeaderList list)
		{
			NativeHeader result = list.inner;
			return result;
		}

		/// <summary>
		/// Slot n begins 72 * n bytes from the base. The index is not checked against the block's
		/// length.
		/// </summary>
		public NativeHeader this[int index]
		{
			get
			{
				// For example, index 3 gives offset 216, so that element's UInt32AtOffset40 reads
				// bytes 256 through 259 counted from the base.
				NativeHeader item = new NativeHeader(BufferPointer.Add(ref inner.Storage, (int)NativeHeader.HeaderSize() * index));
				NativeHeader result = (NativeHeader)ByteSearch.PassThrough(item);
				return result;
			}
			set
			{
				BufferPointer target = BufferPointer.Add(ref inner.Storage, (int)NativeHeader.HeaderSize() * index);
				BytePointer source = BufferPointer.ToBytePointer(ref value.Storage);
				// Writes bytes 72 * index through 72 * index + 71 with a copy of value's header.
				BufferPointer.CopyFromBytes(ref source, ref target, (int)NativeHeader.HeaderSize());
			}
		}
	}

	/// <summary>
	/// Array view over Quote records, using the Data pointer and Quote.RecordSize() as the stride.
	/// </summary>
	internal struct SegmentList2
	{
		/// <summary>
		/// Element 0 of the packed Quote records.
		/// </summary>
		private Quote inner;

		public SegmentList2(BufferPointer pointer)
		{
			inner = new Quote(pointer);
		}

		public SegmentList2(Quote quote)
		{
			inner = quote;
		}

		public static SegmentList2 Wrap(Quote quote)
		{
			SegmentList2 result = new SegmentList2(quote);
			SegmentList2 result2 = result;
			return result2;
		}

		public static SegmentList2 Wrap(BufferPointer pointer)
		{
			SegmentList2 result = new SegmentList2(pointer);
			SegmentList2 result2 = result;
			return result2;
		}

		public static BufferPointer Unwrap(SegmentList2 list)
		{
			BufferPointer result = Quote.ToBuffer(list.inner);
			return result;
		}

		public Quote ReadInner()
		{
			Quote result = inner;
			return result;
		}

		public Quote GetInner()
		{
			Quote result = inner;
			return result;
		}

		/// <summary>
		/// Compares base addresses, so the same pointer wrapped twice is equal.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool Equal(SegmentList2 left, SegmentList2 right)
		{
			bool result;
			if (left.inner == null && right.inner == null)
			{
				result = true;
			}
			else if (left.inner == null)
			{
				BufferPointer rightPointer = Unwrap(right);
				BufferPointer nullPointer = BufferPointer.FromValue(null);
				result = BufferPointer.AreEqual(ref nullPointer, ref rightPointer);
			}
			else if (right.inner == null)
			{
				BufferPointer nullPointer = BufferPointer.FromValue(null);
				BufferPointer leftPointer = Unwrap(left);
				result = BufferPointer.AreEqual(ref leftPointer, ref nullPointer);
			}
			else
			{
				BufferPointer rightPointer = Unwrap(right);
				BufferPointer leftPointer = Unwrap(left);
				result = BufferPointer.AreEqual(ref leftPointer, ref rightPointer);
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool NotEqual(SegmentList2 left, SegmentList2 right)
		{
			int result;
			if (!Equal(left, right))
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			bool result2 = result != 0;
			return result2;
		}

		public static Quote InnerOf(SegmentList2 list)
		{
			Quote result = list.inner;
			return result;
		}

		/// <summary>
		/// Slot n begins RecordSize() * n bytes from inner.Data, with no range check.
		/// </summary>
		public Quote this[int index]
		{
			get
			{
				Quote item = new Quote(BufferPointer.Add(ref inner.Data, (int)Quote.RecordSize() * index));
				// The cast throws unless PassThrough returns a Quote.
				Quote result = (Quote)ByteSearch.PassThrough(item);
				return result;
			}
			set
			{
				BufferPointer target = BufferPointer.Add(ref inner.Data, (int)Quote.RecordSize() * index);
				BytePointer source = BufferPointer.ToBytePointer(ref value.Data);
				// Copies one Quote's bytes from value into the slot.
				BufferPointer.CopyFromBytes(ref source, ref target, (int)Quote.RecordSize());
			}
		}
	}

	/// <summary>
	/// Array view over ControlBlock3 records, using the Data pointer and HeaderSize() as the
	/// stride.
	/// </summary>
	internal struct ChunkList4
	{
		/// <summary>
		/// Element 0, whose Data pointer anchors all indexes.
		/// </summary>
		private ControlBlock3 inner;

		public ChunkList4(BufferPointer pointer)
		{
			inner = new ControlBlock3(pointer);
		}

		public ChunkList4(ControlBlock3 block)
		{
			inner = block;
		}

		public static ChunkList4 Wrap(ControlBlock3 block)
		{
			ChunkList4 result = new ChunkList4(block);
			ChunkList4 result2 = result;
			return result2;
		}

		public static ChunkList4 Wrap(BufferPointer pointer)
		{
			ChunkList4 result = new ChunkList4(pointer);
			ChunkList4 result2 = result;
			return result2;
		}

		public static BufferPointer Unwrap(ChunkList4 list)
		{
			BufferPointer result = ControlBlock3.ToBuffer(list.inner);
			return result;
		}

		public ControlBlock3 ReadInner()
		{
			ControlBlock3 result = inner;
			return result;
		}

		public ControlBlock3 GetInner()
		{
			ControlBlock3 result = inner;
			return result;
		}

		/// <summary>
		/// Equal compares base pointers only, and two default lists are equal.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool Equal(ChunkList4 left, ChunkList4 right)
		{
			bool result;
			if (left.inner == null && right.inner == null)
			{
				result = true;
			}
			else if (left.inner == null)
			{
				BufferPointer rightPointer = Unwrap(right);
				BufferPointer nullPointer = BufferPointer.FromValue(null);
				result = BufferPointer.AreEqual(ref nullPointer, ref rightPointer);
			}
			else if (right.inner == null)
			{
				BufferPointer nullPointer = BufferPointer.FromValue(null);
				BufferPointer leftPointer = Unwrap(left);
				result = BufferPointer.AreEqual(ref leftPointer, ref nullPointer);
			}
			else
			{
				BufferPointer rightPointer = Unwrap(right);
				BufferPointer leftPointer = Unwrap(left);
				result = BufferPointer.AreEqual(ref leftPointer, ref rightPointer);
			}
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool NotEqual(ChunkList4 left, ChunkList4 right)
		{
			int result;
			if (!Equal(left, right))
			{
				result = 1;
			}
			else
			{
				result = 0;
			}
			bool result2 = result != 0;
			return result2;
		}

		public static ControlBlock3 InnerOf(ChunkList4 list)
		{
			ControlBlock3 result = list.inner;
			return result;
		}

		/// <summary>
		/// Offset is ControlBlock3.HeaderSize() * index; index 0 is the base itself, and nothing is
		/// bounds-checked.
		/// </summary>
		public ControlBlock3 this[int index]
		{
			get
			{
				ControlBlock3 item = new ControlBlock3(BufferPointer.Add(ref inner.Data, (int)ControlBlock3.HeaderSize() * index));
				ControlBlock3 result = (ControlBlock3)ByteSearch.PassThrough(item);
				return result;
			}
			set
			{
				BufferPointer target = BufferPointer.Add(ref inner.Data, (int)ControlBlock3.HeaderSize() * index);
				BytePointer source = BufferPointer.ToBytePointer(ref value.Data);
				// Copies HeaderSize() bytes from value's Data into the slot; value itself stays
				// unchanged.
				BufferPointer.CopyFromBytes(ref source, ref target, (int)ControlBlock3.HeaderSize());
			}
		}
	}
}

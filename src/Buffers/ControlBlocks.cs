/*
 * Gives typed, byte-level access to fixed-layout records held in shared storage, plus a few holder
 * types. ControlBlock reads and writes named fields at fixed offsets inside a 90-byte record
 * addressed by its Buffer. ControlBlockArray and BlockRef2 reach neighbouring records by stepping
 * BlockSize() bytes per index. ExtentRef and ExtentArray do the same over BootSector records of
 * BootSector.RecordSize() bytes. ShortCursor addresses 16-bit values by byte offset, stepping two
 * bytes per element, and ControlBlock's 16-bit fields go through it. Copy constructors and Clone
 * helpers share the source's buffer or instance, while Extend and the array setters copy bytes.
 */
using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Holds page bookkeeping in public fields; the two arrays are created on first read of Entries
	/// or Pages, not at construction.
	/// </summary>
	internal class PageHeader2
	{
		public byte Flags;
		public uint[] EntryArray;
		public UIntPointer[] PageArray;

		/// <summary>
		/// On the first read with EntryArray still null, a four-element array is created and
		/// stored, so later reads return that same array. Assigning EntryArray directly, even to a
		/// shorter or longer array, changes what Entries returns. Setting it back to null makes the
		/// next read allocate a fresh zeroed array.
		/// </summary>
		public uint[] Entries { get { if (this.EntryArray == null) { this.EntryArray = new uint[4]; } return this.EntryArray; } }
		/// <summary>
		/// Follows the same lazy rule as Entries, over PageArray: four UIntPointer slots on first
		/// read, each holding the default value until written.
		/// </summary>
		public UIntPointer[] Pages { get { if (this.PageArray == null) { this.PageArray = new UIntPointer[4]; } return this.PageArray; } }
		public ItemSpan Span;
		public uint PageSize;
		public uint PageCount;
		public uint FreeCount;
		public BufferPointer Buffer;
		public uint Version;
		public uint Revision;

		/// <summary>
		/// Returns source itself; since PageHeader2 is a class, copy and source are the same object
		/// and no fields are duplicated.
		/// </summary>
		public static PageHeader2 Duplicate(PageHeader2 source) { PageHeader2 copy = source; return copy; }
		public PageHeader2 Attach(PageHeader2 source)
		{
			// Hands source (Duplicate returns it unchanged) and this to
			// ByteSearch.CopyFieldValues, then returns this so calls can be chained.
			ByteSearch.CopyFieldValues(Duplicate(source), this);
			PageHeader2 self = this;
			return self;
		}
	}

	/// <summary>
	/// A position within a DataRun array: Items is shared by reference and Start is an index into
	/// it. No member checks Start against Items.Length, so a span can point past the end until it
	/// is read.
	/// </summary>
	internal struct ItemSpan
	{
		public DataRun[] Items;
		public int Start;
		public ItemSpan(DataRun[] items)
		{
			this.Items = items;
			this.Start = 0;
		}
		public ItemSpan(DataRun[] items, int start)
		{
			this.Items = items;
			this.Start = start;
		}
		public ItemSpan(uint count)
		{
			// Any exception during allocation leaves Items null instead of propagating. A count
			// above int.MaxValue ends here whether the cast or the array creation throws, so
			// callers must check Items for null.
			try { this.Items = new DataRun[(int)count]; } catch (Exception) { this.Items = null; }
			this.Start = 0;
		}
		public static ItemSpan FromBoxed(ValueType value)
		{
			// A null box maps to default(ItemSpan), with null Items and Start 0; unboxing a value
			// of any other struct type throws InvalidCastException.
			if (value == null) return default(ItemSpan);
			ItemSpan span = (ItemSpan)value;
			// Rebuilds the span from its two fields; the result shares the boxed span's Items
			// array.
			return new ItemSpan(span.Items, span.Start);
		}
		/// <summary>
		/// Returns a reference to the element at Start; throws when Items is null or Start is
		/// outside the array.
		/// </summary>
		public static ref DataRun FirstItem(ref ItemSpan span)
		{
			// The returned ref aliases the slot in Items, so assigning through it changes the
			// element seen by every span sharing that array.
			return ref span.Items[span.Start];
		}
		public static bool IsEqualBoxed(ValueType left, ValueType right)
		{
			// A null box counts as equal to a span whose Items is null, whatever its Start: null
			// against Items null with Start 5 gives true, while null against any real array gives
			// false.
			if (left == null && right == null) return true;
			if (left == null) return ((ItemSpan)right).Items == null;
			if (right == null) return ((ItemSpan)left).Items == null;
			ItemSpan leftSpan = (ItemSpan)left;
			ItemSpan rightSpan = (ItemSpan)right;
			// Equality is identity of the array plus equal Start, so two different arrays with
			// identical contents compare unequal.
			return object.ReferenceEquals(leftSpan.Items, rightSpan.Items) && leftSpan.Start == rightSpan.Start;
		}
		public static bool IsSameSpan(ref ItemSpan left, ref ItemSpan right)
		{
			return object.ReferenceEquals(left.Items, right.Items) && left.Start == right.Start;
		}
		public static bool IsNotEqualBoxed(ValueType left, ValueType right)
		{
			return !ItemSpan.IsEqualBoxed(left, right);
		}
		public static bool IsNotSameSpan(ref ItemSpan left, ref ItemSpan right)
		{
			return !ItemSpan.IsSameSpan(ref left, ref right);
		}
		public static ItemSpan Slice(ref ItemSpan span, int offset)
		{
			// Has no bounds check or length: Start 2 with offset 3 gives Start 5 on the same
			// array, and a negative offset moves the span backwards.
			ItemSpan result = new ItemSpan(span.Items, span.Start + offset);
			return result;
		}
	}

	/// <summary>
	/// Plain record of an owner buffer with size, offset and length values; nothing here keeps them
	/// consistent with each other.
	/// </summary>
	internal class ChunkInfo
	{
		public BufferPointer Owner;
		public long Size;
		public uint Offset;
		public uint Length;

		/// <summary>
		/// Returns the same instance, so mutating the result also mutates source.
		/// </summary>
		public static ChunkInfo Clone(ChunkInfo source) { ChunkInfo copy = source; return copy; }
	}

	/// <summary>
	/// A reference to a ControlBlock that can also address the blocks following it in the same
	/// buffer. Every Wrap overload and constructor ends up holding exactly one ControlBlock.
	/// </summary>
	internal struct BlockRef2
	{
		public ControlBlock Control;
		public static BlockRef2 Wrap(ControlBlockArray array) { BlockRef2 reference = new BlockRef2(array.GetControl()); return reference; }
		public static BlockRef2 Wrap(ControlBlock control) { BlockRef2 reference = new BlockRef2(control); return reference; }
		/// <summary>
		/// The BytePointer is first turned into a BufferPointer and then wrapped like a buffer.
		/// </summary>
		public static BlockRef2 Wrap(BytePointer pointer) { BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer); BlockRef2 reference = new BlockRef2(buffer); return reference; }
		/// <summary>
		/// Routes through ControlBlockArray, whose constructor builds a ControlBlock over the
		/// buffer, so the result matches new BlockRef2(buffer).
		/// </summary>
		public static BlockRef2 Wrap(BufferPointer buffer) { ControlBlockArray array = new ControlBlockArray(buffer); BlockRef2 reference = BlockRef2.Wrap(array); return reference; }
		public BlockRef2(BytePointer pointer) { BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer); this.Control = new ControlBlock(buffer); }
		public BlockRef2(BufferPointer buffer) { this.Control = new ControlBlock(buffer); }
		public BlockRef2(ControlBlock control) { this.Control = control; }
		/// <summary>
		/// Converts the held block's Buffer back to a BytePointer through
		/// ControlBlock.ToBytePointer.
		/// </summary>
		public static BytePointer Unwrap(BlockRef2 reference) { BytePointer pointer = ControlBlock.ToBytePointer(reference.Control); return pointer; }
		/// <summary>
		/// Two references count as the same when BufferPointer.AreEqual matches their buffers, not
		/// when they hold the same ControlBlock object. A default BlockRef2 has a null Control, so
		/// reading its Buffer here throws NullReferenceException.
		/// </summary>
		public static bool IsSame(BlockRef2 left, BlockRef2 right) { BufferPointer rightBuffer = ControlBlock.ToBuffer(right.Control); BufferPointer leftBuffer = ControlBlock.ToBuffer(left.Control); return BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer); }
		public static bool IsDifferent(BlockRef2 left, BlockRef2 right) { return !BlockRef2.IsSame(left, right); }
		public ControlBlock GetControl() { return this.Control; }
		public static ControlBlock ControlOf(BlockRef2 reference) { return reference.Control; }
		public ControlBlock this[int index]
		{
			get
			{
				// Block index starts BlockSize() * index bytes past this block: with the 90-byte
				// size, index 2 starts 180 bytes in and index -1 starts 90 bytes before. There is
				// no setter; copying a block into a slot goes through ControlBlockArray.
				ControlBlock block = new ControlBlock(BufferPointer.Add(ref this.Control.Buffer, (int)ControlBlock.BlockSize() * index));
				// The new block goes through ByteSearch.PassThrough and is cast back to
				// ControlBlock before being returned.
				ControlBlock result = (ControlBlock)ByteSearch.PassThrough(block);
				return result;
			}
		}
	}

	/// <summary>
	/// Plain holder of five counters; no code here relates Start, End, Capacity, Used and Reserved.
	/// </summary>
	internal class StatsBlock
	{
		public uint Start;
		public uint End;
		public uint Capacity;
		public uint Used;
		public uint Reserved;

		/// <summary>
		/// Hands back source itself rather than a separate StatsBlock.
		/// </summary>
		public static StatsBlock Clone(StatsBlock source) { StatsBlock copy = source; return copy; }
	}

	/// <summary>
	/// Typed accessors over a 90-byte record. Each property computes its field address from Buffer
	/// on every access, so nothing is cached and replacing Buffer moves all fields at once. 16-bit
	/// fields use ShortCursor, 32-bit ones UIntPointer, and single bytes BufferPointer's reader, so
	/// byte order is whatever those readers use.
	/// </summary>
	internal class ControlBlock
	{
		public BufferPointer Buffer;
		/// <summary>
		/// Flags and Mode, like Payload, Trailer and Footer, return an address into the record
		/// rather than a value. The offsets leave 3 bytes for Flags and 8 for Mode before Checksum.
		/// </summary>
		public BufferPointer Flags { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 0); return field; } } // offset = 0
		public BufferPointer Mode { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 3); return field; } } // offset = 3
		/// <summary>
		/// Every get and set builds a fresh cursor at Buffer plus 11 and touches exactly two bytes,
		/// so no value is held between calls.
		/// </summary>
		public ushort Checksum { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 11); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 11); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 11
		public byte Version { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 13); byte result = BufferPointer.ToReader(ref field).ReadByte(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 13); BufferPointer.ToReader(ref field).WriteByte(value); } } // offset = 13
		public ushort Length { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 14); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 14); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 14
		public byte Kind { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 16); byte result = BufferPointer.ToReader(ref field).ReadByte(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 16); BufferPointer.ToReader(ref field).WriteByte(value); } } // offset = 16
		public ushort Reserved1 { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 17); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 17); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 17
		public ushort Count { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 19); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 19); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 19
		public byte Priority { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 21); byte result = BufferPointer.ToReader(ref field).ReadByte(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 21); BufferPointer.ToReader(ref field).WriteByte(value); } } // offset = 21
		public ushort Offset { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 22); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 22); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 22
		public ushort Limit { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 24); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 24); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 24
		public ushort Tag { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 26); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 26); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 26
		/// <summary>
		/// Stamp, Timestamp, Serial and Crc are 4 bytes each at 28, 32, 36 and 44; bytes 40 to 43
		/// between them hold Width and Height.
		/// </summary>
		public uint Stamp { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 28); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 28); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 28
		public uint Timestamp { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 32); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 32); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 32
		public uint Serial { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 36); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 36); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 36
		public ushort Width { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 40); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 40); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 40
		public ushort Height { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 42); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 42); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 42
		public uint Crc { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 44); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 44); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 44
		public ushort Depth { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 48); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 48); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 48
		public ushort Stride { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 50); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ushort result = ShortCursor.ToReader(ref cursor).Read(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 50); ShortCursor cursor = ShortCursor.FromBuffer(ref field); ShortCursor.ToReader(ref cursor).Write(value); } } // offset = 50
		/// <summary>
		/// Payload is a 12-byte region ending where Enabled begins at 64. Callers get only its
		/// start address and must keep within those bytes themselves.
		/// </summary>
		public BufferPointer Payload { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 52); return field; } } // offset = 52
		public byte Enabled { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 64); byte result = BufferPointer.ToReader(ref field).ReadByte(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 64); BufferPointer.ToReader(ref field).WriteByte(value); } } // offset = 64
		public byte Locked { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 65); byte result = BufferPointer.ToReader(ref field).ReadByte(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 65); BufferPointer.ToReader(ref field).WriteByte(value); } } // offset = 65
		public byte Dirty { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 66); byte result = BufferPointer.ToReader(ref field).ReadByte(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 66); BufferPointer.ToReader(ref field).WriteByte(value); } } // offset = 66
		/// <summary>
		/// Address follows the three single-byte fields at 64 to 66, so it starts at 67, which is
		/// not a multiple of 4. It spans bytes 67 to 70, ending where Trailer begins.
		/// </summary>
		public uint Address { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 67); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); uint result = UIntPointer.ToUIntReader(ref pointer).ReadUInt(); return result; } set { BufferPointer field = BufferPointer.Add(ref this.Buffer, 67); UIntPointer pointer = UIntPointer.FromBufferPointer(ref field); UIntPointer.ToUIntReader(ref pointer).WriteUInt(value); } } // offset = 67
		/// <summary>
		/// Trailer covers 11 bytes up to Footer, and Footer covers the last 8 bytes before the
		/// 90-byte block end.
		/// </summary>
		public BufferPointer Trailer { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 71); return field; } } // offset = 71
		public BufferPointer Footer { get { BufferPointer field = BufferPointer.Add(ref this.Buffer, 82); return field; } } // offset = 82

		/// <summary>
		/// Size of one record. Every block-to-block indexer multiplies it by the index, and the
		/// parameterless constructor and Extend use it as their byte count.
		/// </summary>
		private static uint blockSize = 90u;
		public static uint BlockSize() { uint size = ControlBlock.blockSize; return size; }
		/// <summary>
		/// Shares source's Buffer value instead of copying bytes, so both objects address the same
		/// record.
		/// </summary>
		public ControlBlock(ControlBlock source) { this.Buffer = source.Buffer; }
		public ControlBlock(BufferPointer buffer) { this.Buffer = buffer; }
		public ControlBlock()
		{
			// Allocates a fresh zero-filled 90-byte array and points at offset 0, so a newly made
			// block starts with every byte 0.
			BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)ControlBlock.BlockSize()]), 0);
			this.Buffer = buffer;
		}
		/// <summary>
		/// Returns source itself, not a new block. To copy the bytes into separate storage, call
		/// Extend on a block made with the parameterless constructor.
		/// </summary>
		public static ControlBlock Clone(ControlBlock source) { return source; }
		public static BytePointer ToBytePointer(ControlBlock block) { BytePointer pointer = BufferPointer.ToBytePointer(ref block.Buffer); return pointer; }
		public static BufferPointer ToBuffer(ControlBlock block) { BufferPointer buffer = block.Buffer; return buffer; } // offset = 0
		/// <summary>
		/// Copies BlockSize() bytes from source's buffer into this one and returns this. The source
		/// must have at least 90 readable bytes, and this block's size stays 90.
		/// </summary>
		public ControlBlock Extend(ControlBlock source) { BytePointer pointer = BufferPointer.ToBytePointer(ref source.Buffer); BufferPointer.CopyFromBytes(ref pointer, ref this.Buffer, (int)BlockSize()); ControlBlock self = this; return self; }
	}

	/// <summary>
	/// Plain holder pairing a ShortCursor with byte, index and total counts; no code here keeps
	/// them consistent.
	/// </summary>
	internal class SegmentInfo
	{
		public ShortCursor Buffer;
		public long Bytes;
		public uint Index;
		public uint Total;
	}

	/// <summary>
	/// Cursor over 16-bit values in a MemoryStore. Offset is in bytes, while counts and indexes
	/// given to Advance, Retreat, Distance and the indexer are in elements of two bytes each.
	/// </summary>
	internal struct ShortCursor
	{
		public MemoryStore Buffer; // offset = 0
		public int Offset; // offset = 4
		public class ShortReader
		{
			private MemoryStore buffer;
			private int offset;
			public ShortReader(MemoryStore buffer, int offset) { this.buffer = buffer; this.offset = offset; }
			public ushort Read() { ushort result = this.buffer.GetUInt16(this.offset); return result; }
			public void Write(ushort value) { this.buffer.SetUInt16(this.offset, value); }
		}
		/// <summary>
		/// Allocates count * 2 zero-filled bytes, room for count elements, with the cursor at the
		/// start.
		/// </summary>
		public ShortCursor(uint count) { this.Buffer = new ByteArrayMemory(new byte[(int)count * 2]); this.Offset = 0; }
		public ShortCursor(MemoryStore buffer, int offset) { this.Buffer = buffer; this.Offset = offset; }
		public static ShortCursor FromBuffer(ref BufferPointer pointer) { ShortCursor cursor = new ShortCursor(pointer.Storage, pointer.Offset); return cursor; }
		/// <summary>
		/// The as cast leaves Buffer null when source.Source is not a MemoryStore; the offset is
		/// kept either way.
		/// </summary>
		public static ShortCursor FromGk(ref ShortCursor2 source) { ShortCursor cursor = new ShortCursor((object)source.Source as MemoryStore, source.Offset); return cursor; }
		public static ShortCursor FromBoxed(ValueType value)
		{
			// A null box gives default(ShortCursor), with no store and Offset 0; any other box is
			// unboxed and rebuilt from the same store and offset.
			if (value == null) return default(ShortCursor);
			ShortCursor cursor = (ShortCursor)value;
			return new ShortCursor(cursor.Buffer, cursor.Offset);
		}
		public static bool IsEqualBoxed(ValueType left, ValueType right)
		{
			if (left == null && right == null) return true;
			// Null against a cursor whose Buffer is null counts as equal whatever its Offset: null
			// versus Buffer null with Offset 6 gives true.
			if (left == null) return ((ShortCursor)right).Buffer == null;
			if (right == null) return ((ShortCursor)left).Buffer == null;
			ShortCursor leftCursor = (ShortCursor)left;
			ShortCursor rightCursor = (ShortCursor)right;
			// Requires the same store object and the same byte offset; two stores holding equal
			// bytes do not match.
			return object.ReferenceEquals(leftCursor.Buffer, rightCursor.Buffer) && leftCursor.Offset == rightCursor.Offset;
		}
		public static bool IsSame(ref ShortCursor left, ref ShortCursor right) { return object.ReferenceEquals(left.Buffer, right.Buffer) && left.Offset == right.Offset; }
		public static bool IsNotEqualBoxed(ValueType left, ValueType right) { return !ShortCursor.IsEqualBoxed(left, right); }
		public static bool IsNotEqual(ref ShortCursor left, ref ShortCursor right) { return !ShortCursor.IsSame(ref left, ref right); }
		/// <summary>
		/// Moves two bytes per element: Offset 10 advanced by 3 gives 16. A negative count moves
		/// backwards, as Retreat does.
		/// </summary>
		public static ShortCursor Advance(ref ShortCursor cursor, int count) { ShortCursor result = new ShortCursor(cursor.Buffer, cursor.Offset + count * 2); return result; }
		/// <summary>
		/// Halves the byte difference with integer division toward zero: offsets 16 and 10 give 3,
		/// 15 and 10 give 2, and 10 and 16 give -3.
		/// </summary>
		public static int Distance(ref ShortCursor left, ref ShortCursor right) { int distance = (left.Offset - right.Offset) / 2; return distance; }
		public static ShortCursor Retreat(ref ShortCursor cursor, int count) { ShortCursor result = new ShortCursor(cursor.Buffer, cursor.Offset - count * 2); return result; }
		/// <summary>
		/// Each reader captures the store and offset when created, so moving the cursor afterwards
		/// does not move a reader already made.
		/// </summary>
		public static ShortCursor.ShortReader ToReader(ref ShortCursor cursor) { ShortCursor.ShortReader reader = (ShortCursor.ShortReader)ByteSearch.PassThrough(new ShortCursor.ShortReader(cursor.Buffer, cursor.Offset)); return reader; }
		/// <summary>
		/// Casts the store to ByteSource and keeps the byte offset.
		/// </summary>
		public static ShortCursor2 ToCursor2(ref ShortCursor cursor) { ShortCursor2 result = new ShortCursor2((ByteSource)cursor.Buffer, cursor.Offset); return result; }
		/// <summary>
		/// count goes to CopyBytes without the doubling that Advance and the indexer apply, and the
		/// copy lands at target's offset.
		/// </summary>
		public static void CopyFrom(ref ShortCursor2 source, ref ShortCursor target, int count) { target.Buffer.CopyBytes(target.Offset, source.Source, source.Offset, count); }
		/// <summary>
		/// Here count is in bytes, not elements: Fill(cursor, 0, 4) clears two elements. The cursor
		/// arrives by value, but writes still go into the store it refers to.
		/// </summary>
		public static void Fill(ShortCursor cursor, byte value, int count) { for (int index = 0; index < count; index++) { cursor.Buffer.SetByte(cursor.Offset + index, value); } }
		public static BufferPointer ToBuffer(ref ShortCursor cursor) { BufferPointer result = new BufferPointer(cursor.Buffer, cursor.Offset); return result; }
		public ushort this[int index]
		{
			get
			{
				// Element index maps to byte Offset + index * 2, so index 3 on Offset 10 reads
				// bytes 16 and 17; no bounds are checked here.
				ushort result = this.Buffer.GetUInt16(this.Offset + index * 2);
				return result;
			}
			set { this.Buffer.SetUInt16(this.Offset + index * 2, value); }
		}
	}

	/// <summary>
	/// Plain holder of an extent pointer with size, start and length values; nothing here relates
	/// them.
	/// </summary>
	internal class ExtentInfo
	{
		public UIntPointer Extent;
		public long Size;
		public uint Start;
		public uint Length;

		/// <summary>
		/// Returns source as is; the result and source are one object.
		/// </summary>
		public static ExtentInfo Clone(ExtentInfo source) { ExtentInfo copy = source; return copy; }
	}

	/// <summary>
	/// Indexes consecutive 90-byte control blocks starting at one ControlBlock's buffer. Unlike
	/// BlockRef2, it can also write a block into a slot.
	/// </summary>
	internal struct ControlBlockArray
	{
		private ControlBlock control;
		public static ControlBlockArray Wrap(ControlBlock control) { ControlBlockArray array = new ControlBlockArray(control); return array; }
		public static ControlBlockArray Wrap(BufferPointer buffer) { ControlBlockArray array = new ControlBlockArray(buffer); return array; }
		public static BufferPointer Unwrap(ControlBlockArray array) { BufferPointer buffer = ControlBlock.ToBuffer(array.control); return buffer; }
		public ControlBlockArray(BufferPointer buffer) { this.control = new ControlBlock(buffer); }
		public ControlBlockArray(ControlBlock control) { this.control = control; }
		public static bool IsSameBlock(ControlBlockArray left, ControlBlockArray right)
		{
			// Two missing controls count as the same. If only one side is missing, the other's
			// buffer is compared with BufferPointer.FromValue(null) through
			// BufferPointer.AreEqual, so that outcome depends on what AreEqual reports for that
			// value.
			if (left.control == null && right.control == null) return true;
			if (left.control == null)
			{
				BufferPointer rightBuffer = ControlBlockArray.Unwrap(right);
				BufferPointer empty = BufferPointer.FromValue(null);
				return BufferPointer.AreEqual(ref empty, ref rightBuffer);
			}
			if (right.control == null)
			{
				BufferPointer empty = BufferPointer.FromValue(null);
				BufferPointer leftBuffer = ControlBlockArray.Unwrap(left);
				return BufferPointer.AreEqual(ref leftBuffer, ref empty);
			}
			{
				BufferPointer rightBuffer = ControlBlockArray.Unwrap(right);
				BufferPointer leftBuffer = ControlBlockArray.Unwrap(left);
				// When both controls are present, sameness comes from their buffers, not from the
				// ControlBlock objects.
				return BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
			}
		}
		public static bool IsNotSame(ControlBlockArray left, ControlBlockArray right) { return !ControlBlockArray.IsSameBlock(left, right); }
		public static ControlBlock BlockOf(ControlBlockArray array) { ControlBlock block = array.control; return block; }
		/// <summary>
		/// GetControl2 and GetControl both return the wrapped block itself.
		/// </summary>
		public ControlBlock GetControl2() { return this.control; }
		public ControlBlock GetControl() { return this.control; }
		public ControlBlock this[int index]
		{
			get
			{
				// Slot index starts BlockSize() * index bytes past the wrapped buffer; index 3,
				// for example, starts 270 bytes in.
				ControlBlock block = new ControlBlock(BufferPointer.Add(ref this.control.Buffer, (int)ControlBlock.BlockSize() * index));
				ControlBlock result = (ControlBlock)ByteSearch.PassThrough(block);
				return result;
			}
			set
			{
				// Setting copies BlockSize() bytes from value's buffer into the slot, instead of
				// storing value itself.
				BufferPointer target = BufferPointer.Add(ref this.control.Buffer, (int)ControlBlock.BlockSize() * index);
				BytePointer source = BufferPointer.ToBytePointer(ref value.Buffer);
				BufferPointer.CopyFromBytes(ref source, ref target, (int)ControlBlock.BlockSize());
			}
		}
	}

	/// <summary>
	/// Plain holder of an id, a generation number and an arbitrary tag object.
	/// </summary>
	internal class TagInfo
	{
		public uint Id;
		public uint Generation;
		public object Tag;

		/// <summary>
		/// Gives back the very instance passed in.
		/// </summary>
		public static TagInfo Clone(TagInfo source) { TagInfo copy = source; return copy; }
	}

	/// <summary>
	/// Same shape as BlockRef2 but over BootSector records, stepping BootSector.RecordSize() bytes
	/// per index from the sector's Data buffer.
	/// </summary>
	internal struct ExtentRef
	{
		public BootSector Extent; // offset = 0
		public static ExtentRef Wrap(ExtentArray array) { ExtentRef reference = new ExtentRef(array.GetExtent()); return reference; }
		public static ExtentRef Wrap(BootSector extent) { ExtentRef reference = new ExtentRef(extent); return reference; }
		public static ExtentRef Wrap(BytePointer pointer) { BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer); ExtentRef reference = new ExtentRef(buffer); return reference; }
		/// <summary>
		/// Routes through ExtentArray, so it ends with a BootSector built over the buffer, as the
		/// BufferPointer constructor does.
		/// </summary>
		public static ExtentRef Wrap(BufferPointer buffer) { ExtentArray array = new ExtentArray(buffer); ExtentRef reference = ExtentRef.Wrap(array); return reference; }
		public static BytePointer Unwrap(ExtentRef reference) { BufferPointer buffer = BootSector.GetBuffer(reference.Extent); BytePointer pointer = BufferPointer.ToBytePointer(ref buffer); return pointer; }
		public ExtentRef(BytePointer pointer) { BufferPointer buffer = BufferPointer.FromBytePointer(ref pointer); this.Extent = new BootSector(buffer); }
		public ExtentRef(BufferPointer buffer) { this.Extent = new BootSector(buffer); }
		public ExtentRef(BootSector extent) { this.Extent = extent; }
		/// <summary>
		/// Compares through BootSector.GetBuffer and BufferPointer.AreEqual, so two ExtentRefs over
		/// matching buffers count as the same even with different BootSector objects.
		/// </summary>
		public static bool IsSame(ExtentRef left, ExtentRef right) { BufferPointer rightBuffer = BootSector.GetBuffer(right.Extent); BufferPointer leftBuffer = BootSector.GetBuffer(left.Extent); return BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer); }
		public static bool IsDifferent(ExtentRef left, ExtentRef right) { return !ExtentRef.IsSame(left, right); }
		public BootSector GetExtent() { return this.Extent; }
		public static BootSector ExtentOf(ExtentRef reference) { return reference.Extent; }
		public BootSector this[int index]
		{
			get
			{
				// Record index starts RecordSize() * index bytes past Data. There is no setter, so
				// copying a record into a slot goes through ExtentArray.
				BootSector sector = new BootSector(BufferPointer.Add(ref this.Extent.Data, (int)BootSector.RecordSize() * index));
				BootSector result = (BootSector)ByteSearch.PassThrough(sector);
				return result;
			}
		}
	}

	/// <summary>
	/// BootSector counterpart of ControlBlockArray: reading returns a record over slot index, and
	/// writing copies RecordSize() bytes into that slot.
	/// </summary>
	internal struct ExtentArray
	{
		private BootSector extent;
		public static ExtentArray Wrap(BootSector extent) { ExtentArray array = new ExtentArray(extent); return array; }
		public static ExtentArray Wrap(BufferPointer buffer) { ExtentArray array = new ExtentArray(buffer); return array; }
		public static BufferPointer Unwrap(ExtentArray array) { BufferPointer buffer = BootSector.GetBuffer(array.extent); return buffer; }
		public ExtentArray(BufferPointer buffer) { this.extent = new BootSector(buffer); }
		public ExtentArray(BootSector extent) { this.extent = extent; }
		public static bool IsSameArray(ExtentArray left, ExtentArray right)
		{
			// Uses the same rules for missing sectors as ControlBlockArray.IsSameBlock: two
			// missing count as the same, and one missing is compared with
			// BufferPointer.FromValue(null).
			if (left.extent == null && right.extent == null) return true;
			if (left.extent == null)
			{
				BufferPointer rightBuffer = ExtentArray.Unwrap(right);
				BufferPointer empty = BufferPointer.FromValue(null);
				return BufferPointer.AreEqual(ref empty, ref rightBuffer);
			}
			if (right.extent == null)
			{
				BufferPointer empty = BufferPointer.FromValue(null);
				BufferPointer leftBuffer = ExtentArray.Unwrap(left);
				return BufferPointer.AreEqual(ref leftBuffer, ref empty);
			}
			{
				BufferPointer rightBuffer = ExtentArray.Unwrap(right);
				BufferPointer leftBuffer = ExtentArray.Unwrap(left);
				return BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
			}
		}
		public static bool IsDifferentArray(ExtentArray left, ExtentArray right) { return !ExtentArray.IsSameArray(left, right); }
		public static BootSector ExtentOf(ExtentArray array) { BootSector sector = array.extent; return sector; }
		public BootSector GetExtent2() { return this.extent; }
		public BootSector GetExtent() { return this.extent; }
		public BootSector this[int index]
		{
			get
			{
				BootSector sector = new BootSector(BufferPointer.Add(ref this.extent.Data, (int)BootSector.RecordSize() * index));
				BootSector result = (BootSector)ByteSearch.PassThrough(sector);
				return result;
			}
			set
			{
				// The copy takes RecordSize() bytes from value's Data and writes them starting
				// RecordSize() * index bytes into this array.
				BufferPointer target = BufferPointer.Add(ref this.extent.Data, (int)BootSector.RecordSize() * index);
				BytePointer source = BufferPointer.ToBytePointer(ref value.Data);
				BufferPointer.CopyFromBytes(ref source, ref target, (int)BootSector.RecordSize());
			}
		}
	}
}

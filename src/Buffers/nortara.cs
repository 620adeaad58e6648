/*
 * Provides fixed-layout views over byte storage reached through BufferPointer, and windows over
 * arrays of objects. BlockHeader2 and WordBlock read and write fields at fixed offsets inside a
 * 16-byte record. ItemBlock holds an untyped 16-byte record. Each block can wrap an existing
 * pointer or allocate its own zero-filled array. The handle structs wrap one block, compare by the
 * underlying pointer rather than by contents, and index consecutive 16-byte records by stepping
 * that pointer, so indexed views share storage and indexer setters copy bytes in. DataSpan and
 * KeySpan2 pair an object array with a starting offset, so advanced spans and indexing all share
 * one array.
 */
using System;
using App.Bytes;

namespace Buffers
{
	/// <summary>
	/// Views one 16-byte record through Segment: Flags is a 4-byte unsigned value at offset 0,
	/// Length is at 4, and Timestamp is an 8-byte value at 8, together filling exactly HeaderSize()
	/// bytes. No values are cached in the object. Every get and set goes to the storage behind
	/// Segment, so other views over the same storage see changes at once.
	/// </summary>
	internal class BlockHeader2
	{
		/// <summary>
		/// Start of the record. Every field offset is added to it, and several objects may hold
		/// pointers into the same storage.
		/// </summary>
		public BufferPointer Segment;

		public uint Flags {
			get {
				BufferPointer field;
				UIntPointer pointer;
				uint result;
				// Each access rebuilds the offset pointer and reader from Segment, so reassigning
				// Segment redirects later reads with no other update.
				field = BufferPointer.Add(ref Segment, 0);
				pointer = UIntPointer.FromBufferPointer(ref field);
				result = UIntPointer.ToUIntReader(ref pointer).ReadUInt();
				return result;
			}
			set {
				BufferPointer field;
				UIntPointer pointer;
				field = BufferPointer.Add(ref Segment, 0);
				pointer = UIntPointer.FromBufferPointer(ref field);
				UIntPointer.ToUIntReader(ref pointer).WriteUInt(value);
			}
		}

		public uint Length {
			get {
				BufferPointer field;
				UIntPointer pointer;
				uint result;
				field = BufferPointer.Add(ref Segment, 0x4);
				pointer = UIntPointer.FromBufferPointer(ref field);
				result = UIntPointer.ToUIntReader(ref pointer).ReadUInt();
				return result;
			}
			set {
				BufferPointer field;
				UIntPointer pointer;
				field = BufferPointer.Add(ref Segment, 0x4);
				pointer = UIntPointer.FromBufferPointer(ref field);
				UIntPointer.ToUIntReader(ref pointer).WriteUInt(value);
			}
		}

		/// <summary>
		/// Uses BufferCursor rather than UIntPointer, reading and writing a ulong over bytes 8 to
		/// 15, the last field of the 16-byte record.
		/// </summary>
		public ulong Timestamp {
			get {
				BufferPointer field;
				BufferCursor cursor;
				ulong result;
				field = BufferPointer.Add(ref Segment, 0x8);
				cursor = BufferCursor.FromPointer(ref field);
				result = BufferCursor.ToReader(ref cursor).ReadValue();
				return result;
			}
			set {
				BufferPointer field;
				BufferCursor cursor;
				field = BufferPointer.Add(ref Segment, 0x8);
				cursor = BufferCursor.FromPointer(ref field);
				BufferCursor.ToReader(ref cursor).WriteValue(value);
			}
		}

		/// <summary>
		/// Takes the other header's pointer value and copies no bytes, so both objects read and
		/// write the same record. CopyFrom is the way to duplicate the contents instead.
		/// </summary>
		public BlockHeader2(BlockHeader2 other) {
			ref BufferPointer segment = ref Segment;
			segment = other.Segment;
		}

		public BlockHeader2(BufferPointer pointer) {
			Segment = pointer;
		}

		/// <summary>
		/// Allocates its own zero-filled array of HeaderSize() (16) bytes and points at position 0,
		/// so Flags, Length and Timestamp all read 0 until they are set.
		/// </summary>
		public BlockHeader2() {
			BufferPointer segment;
			segment = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)HeaderSize()]), 0);
			Segment = segment;
		}

		/// <summary>
		/// Returns the same reference, not a copy.
		/// </summary>
		public static BlockHeader2 Identity(BlockHeader2 header) {
			BlockHeader2 result;
			result = header;
			return result;
		}

		/// <summary>
		/// Converts the segment to a BytePointer at the same position. BlockHandle3.ToReference
		/// relies on this conversion.
		/// </summary>
		public static BytePointer ToReference(BlockHeader2 header) {
			BytePointer result;
			result = BufferPointer.ToBytePointer(ref header.Segment);
			return result;
		}

		public static BufferPointer ToSlice(BlockHeader2 header) {
			BufferPointer result;
			result = header.Segment;
			return result;
		}

		/// <summary>
		/// Copies HeaderSize() bytes from the other header's storage into this record's storage and
		/// returns this, so calls can be chained. The two objects keep separate pointers afterward.
		/// </summary>
		public BlockHeader2 CopyFrom(BlockHeader2 other) {
			BytePointer source;
			BlockHeader2 result;
			source = BufferPointer.ToBytePointer(ref other.Segment);
			BufferPointer.CopyFromBytes(ref source, ref Segment, (int)HeaderSize());
			result = this;
			return result;
		}

		/// <summary>
		/// Record length. It matches the field layout (offsets 0 and 4, plus the 8-byte Timestamp
		/// at 8) and sets the stride of every indexer here that steps BlockHeader2 records.
		/// </summary>
		public static uint HeaderSize() {
			uint size;
			size = 0x10;
			return size;
		}
	}

	/// <summary>
	/// Value wrapper around a BlockHeader2 that may be null. default(HeaderHandle) has a null
	/// header, which Equal handles explicitly.
	/// </summary>
	internal struct HeaderHandle
	{
		private BlockHeader2 header;

		public HeaderHandle(BufferPointer pointer) {
			header = new BlockHeader2(pointer);
		}

		public HeaderHandle(BlockHeader2 header) {
			this.header = header;
		}

		public static HeaderHandle FromHeader(BlockHeader2 header) {
			HeaderHandle handle;
			handle = new HeaderHandle(header);
			return handle;
		}

		public static HeaderHandle FromSlice(BufferPointer pointer) {
			HeaderHandle handle;
			handle = new HeaderHandle(pointer);
			return handle;
		}

		public static BufferPointer ToSlice(HeaderHandle handle) {
			BufferPointer pointer;
			pointer = BlockHeader2.ToSlice(handle.header);
			return pointer;
		}

		public BlockHeader2 HeaderView() {
			BlockHeader2 result;
			result = header;
			return result;
		}

		public BlockHeader2 Header() {
			BlockHeader2 result;
			result = header;
			return result;
		}

		/// <summary>
		/// Compares by pointer rather than by contents. Two null headers are equal. A null side is
		/// compared as BufferPointer.FromValue(null). Otherwise the two Segment pointers go to
		/// BufferPointer.AreEqual. Headers with identical bytes at different positions are
		/// therefore not equal.
		/// </summary>
		public static bool Equal(HeaderHandle left, HeaderHandle right) {
			bool result;
			BufferPointer first;
			BufferPointer second;
			if (left.header == null && right.header == null) {
				result = true;
			}
			else if (left.header == null) {
				second = ToSlice(right);
				first = BufferPointer.FromValue(null);
				result = BufferPointer.AreEqual(ref first, ref second);
			}
			else if (right.header == null) {
				second = BufferPointer.FromValue(null);
				first = ToSlice(left);
				result = BufferPointer.AreEqual(ref first, ref second);
			}
			else {
				second = ToSlice(right);
				first = ToSlice(left);
				result = BufferPointer.AreEqual(ref first, ref second);
			}
			return result;
		}

		public static bool NotEqual(HeaderHandle left, HeaderHandle right) {
			bool result;
			result = !Equal(left, right);
			return result;
		}

		public static BlockHeader2 ToHeader(HeaderHandle handle) {
			BlockHeader2 result;
			result = handle.header;
			return result;
		}

		/// <summary>
		/// Index n addresses the record n * HeaderSize() bytes past this header's start; for
		/// example, index 3 starts 48 bytes in. The getter builds a new BlockHeader2 over that
		/// position. The setter copies 16 bytes from the value into that position and leaves the
		/// value's own pointer untouched.
		/// </summary>
		public BlockHeader2 this[int index] {
			get {
				BlockHeader2 entry;
				BlockHeader2 result;
				entry = new BlockHeader2(BufferPointer.Add(ref header.Segment, (int)BlockHeader2.HeaderSize() * index));
				result = (BlockHeader2)ByteSearch.PassThrough(entry);
				return result;
			}
			set {
				BufferPointer target;
				BytePointer source;
				target = BufferPointer.Add(ref header.Segment, (int)BlockHeader2.HeaderSize() * index);
				source = BufferPointer.ToBytePointer(ref value.Segment);
				BufferPointer.CopyFromBytes(ref source, ref target, (int)BlockHeader2.HeaderSize());
			}
		}
	}

	/// <summary>
	/// Holds a BlockHeader2 in a public field. Every constructor that takes a pointer ends in new
	/// BlockHeader2(pointer), so the handle views that storage directly.
	/// </summary>
	internal struct BlockHandle3
	{
		public BlockHeader2 Header;

		public BlockHandle3(BytePointer reference) {
			BufferPointer pointer;
			pointer = BufferPointer.FromBytePointer(ref reference);
			Header = new BlockHeader2(pointer);
		}

		public BlockHandle3(BufferPointer pointer) {
			Header = new BlockHeader2(pointer);
		}

		public BlockHandle3(BlockHeader2 header) {
			Header = header;
		}

		public static BlockHandle3 FromHandle(HeaderHandle handle) {
			BlockHandle3 result;
			result = new BlockHandle3(handle.Header());
			return result;
		}

		public static BlockHandle3 FromHeader(BlockHeader2 header) {
			BlockHandle3 result;
			result = new BlockHandle3(header);
			return result;
		}

		public static BlockHandle3 FromReference(BytePointer reference) {
			BufferPointer pointer;
			BlockHandle3 result;
			pointer = BufferPointer.FromBytePointer(ref reference);
			result = new BlockHandle3(pointer);
			return result;
		}

		/// <summary>
		/// Goes through a temporary HeaderHandle. The result is the same as new
		/// BlockHandle3(pointer): a new header over the given pointer.
		/// </summary>
		public static BlockHandle3 FromSlice(BufferPointer pointer) {
			HeaderHandle handle;
			BlockHandle3 result;
			handle = new HeaderHandle(pointer);
			result = FromHandle(handle);
			return result;
		}

		public static BytePointer ToReference(BlockHandle3 handle) {
			BytePointer reference;
			reference = BlockHeader2.ToReference(handle.Header);
			return reference;
		}

		public BlockHeader2 GetHeader() {
			BlockHeader2 result;
			result = Header;
			return result;
		}

		/// <summary>
		/// Both Header fields must be non-null here, because BlockHeader2.ToSlice reads
		/// header.Segment. Equality is by pointer, as in HeaderHandle.
		/// </summary>
		public static bool Equal(BlockHandle3 left, BlockHandle3 right) {
			bool result;
			BufferPointer first;
			BufferPointer second;
			second = BlockHeader2.ToSlice(right.Header);
			first = BlockHeader2.ToSlice(left.Header);
			result = BufferPointer.AreEqual(ref first, ref second);
			return result;
		}

		public static bool NotEqual(BlockHandle3 left, BlockHandle3 right) {
			bool result;
			result = !Equal(left, right);
			return result;
		}

		public static BlockHeader2 ToHeader(BlockHandle3 handle) {
			BlockHeader2 result;
			result = handle.Header;
			return result;
		}

		/// <summary>
		/// Read-only counterpart of the HeaderHandle indexer, with the same 16-byte stride. Writes
		/// go through the returned header's properties.
		/// </summary>
		public BlockHeader2 this[int index] {
			get {
				BlockHeader2 entry;
				BlockHeader2 result;
				entry = new BlockHeader2(BufferPointer.Add(ref Header.Segment, (int)BlockHeader2.HeaderSize() * index));
				result = (BlockHeader2)ByteSearch.PassThrough(entry);
				return result;
			}
		}
	}

	/// <summary>
	/// Untyped 16-byte record over a BufferPointer, with no field accessors. It follows the same
	/// construct, copy and slice pattern as BlockHeader2.
	/// </summary>
	internal class ItemBlock
	{
		public BufferPointer segment;

		/// <summary>
		/// Puts into the caller's header variable a new view starting HeaderSize() * index bytes
		/// into this block. The stride comes from BlockHeader2.HeaderSize(), which equals
		/// ItemSize() at 16, so index 2 lands 32 bytes in. The caller's previous header object is
		/// replaced, not modified.
		/// </summary>
		public void SliceAt(ref BlockHeader2 header, int index) {
			BufferPointer start;
			BufferPointer position;
			// Adding 0 gives the record start before the stride is applied.
			start = BufferPointer.Add(ref segment, 0x0);
			position = BufferPointer.Add(ref start, (int)BlockHeader2.HeaderSize() * index);
			header = new BlockHeader2(position);
		}

		/// <summary>
		/// Shares the other block's pointer value and copies no bytes.
		/// </summary>
		public ItemBlock(ItemBlock other) {
			ref BufferPointer target = ref segment;
			target = other.segment;
		}

		public ItemBlock(BufferPointer pointer) {
			segment = pointer;
		}

		/// <summary>
		/// Owns a fresh zero-filled array of ItemSize() bytes.
		/// </summary>
		public ItemBlock() {
			BufferPointer pointer;
			pointer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)ItemSize()]), 0);
			segment = pointer;
		}

		public static uint ItemSize() {
			uint size;
			size = 0x10;
			return size;
		}

		public static ItemBlock Identity(ItemBlock block) {
			ItemBlock result;
			result = block;
			return result;
		}

		public static BytePointer ToReference(ItemBlock block) {
			BytePointer result;
			result = BufferPointer.ToBytePointer(ref block.segment);
			return result;
		}

		public static BufferPointer ToSlice(ItemBlock block) {
			BufferPointer result;
			result = block.segment;
			return result;
		}

		/// <summary>
		/// Copies ItemSize() bytes from the other block into this block's storage and returns this.
		/// </summary>
		public ItemBlock CopyFrom(ItemBlock other) {
			BytePointer source;
			ItemBlock result;
			source = BufferPointer.ToBytePointer(ref other.segment);
			BufferPointer.CopyFromBytes(ref source, ref segment, (int)ItemSize());
			result = this;
			return result;
		}
	}

	/// <summary>
	/// Pointer-identity wrapper over an ItemBlock that may be null, following HeaderHandle. A
	/// default handle holds a null block.
	/// </summary>
	internal struct ItemHandle
	{
		private ItemBlock block;

		public ItemHandle(BufferPointer pointer) {
			block = new ItemBlock(pointer);
		}

		public ItemHandle(ItemBlock block) {
			this.block = block;
		}

		public static ItemHandle FromBlock(ItemBlock block) {
			ItemHandle handle;
			handle = new ItemHandle(block);
			return handle;
		}

		public static ItemHandle FromSlice(BufferPointer pointer) {
			ItemHandle handle;
			handle = new ItemHandle(pointer);
			return handle;
		}

		public static BufferPointer ToSlice(ItemHandle handle) {
			BufferPointer pointer;
			pointer = ItemBlock.ToSlice(handle.block);
			return pointer;
		}

		public ItemBlock GetBlock() {
			ItemBlock result;
			result = block;
			return result;
		}

		public ItemBlock Block() {
			ItemBlock result;
			result = block;
			return result;
		}

		/// <summary>
		/// Null blocks are handled as in HeaderHandle.Equal. Non-null blocks compare by their
		/// segment pointers, not by contents.
		/// </summary>
		public static bool Equal(ItemHandle left, ItemHandle right) {
			bool result;
			BufferPointer first;
			BufferPointer second;
			if (left.block == null && right.block == null) {
				result = true;
			}
			else if (left.block == null) {
				second = ToSlice(right);
				first = BufferPointer.FromValue(null);
				result = BufferPointer.AreEqual(ref first, ref second);
			}
			else if (right.block == null) {
				second = BufferPointer.FromValue(null);
				first = ToSlice(left);
				result = BufferPointer.AreEqual(ref first, ref second);
			}
			else {
				second = ToSlice(right);
				first = ToSlice(left);
				result = BufferPointer.AreEqual(ref first, ref second);
			}
			return result;
		}

		public static bool NotEqual(ItemHandle left, ItemHandle right) {
			bool result;
			result = !Equal(left, right);
			return result;
		}

		public static ItemBlock ToBlock(ItemHandle handle) {
			ItemBlock result;
			result = handle.block;
			return result;
		}

		/// <summary>
		/// Stride is ItemSize() bytes, so index 1 starts at byte 16. The setter copies ItemSize()
		/// bytes from the value's storage into that slot.
		/// </summary>
		public ItemBlock this[int index] {
			get {
				ItemBlock entry;
				ItemBlock result;
				entry = new ItemBlock(BufferPointer.Add(ref block.segment, (int)ItemBlock.ItemSize() * index));
				result = (ItemBlock)ByteSearch.PassThrough(entry);
				return result;
			}
			set {
				BufferPointer target;
				BytePointer source;
				target = BufferPointer.Add(ref block.segment, (int)ItemBlock.ItemSize() * index);
				source = BufferPointer.ToBytePointer(ref value.segment);
				BufferPointer.CopyFromBytes(ref source, ref target, (int)ItemBlock.ItemSize());
			}
		}
	}

	/// <summary>
	/// Counterpart of BlockHandle3 for ItemBlock, exposing its block in the public buffer field.
	/// </summary>
	internal struct BufferHandle
	{
		public ItemBlock buffer;

		public BufferHandle(BytePointer reference) {
			BufferPointer pointer;
			pointer = BufferPointer.FromBytePointer(ref reference);
			buffer = new ItemBlock(pointer);
		}

		public BufferHandle(BufferPointer pointer) {
			buffer = new ItemBlock(pointer);
		}

		public BufferHandle(ItemBlock block) {
			buffer = block;
		}

		public static BufferHandle FromHandle(ItemHandle handle) {
			BufferHandle result;
			result = new BufferHandle(handle.Block());
			return result;
		}

		public static BufferHandle FromBlock(ItemBlock block) {
			BufferHandle result;
			result = new BufferHandle(block);
			return result;
		}

		public static BufferHandle FromReference(BytePointer reference) {
			BufferPointer pointer;
			BufferHandle result;
			pointer = BufferPointer.FromBytePointer(ref reference);
			result = new BufferHandle(pointer);
			return result;
		}

		/// <summary>
		/// Routes through a temporary ItemHandle. The outcome is a new ItemBlock over the pointer.
		/// </summary>
		public static BufferHandle FromSlice(BufferPointer pointer) {
			ItemHandle handle;
			BufferHandle result;
			handle = new ItemHandle(pointer);
			result = FromHandle(handle);
			return result;
		}

		public static BytePointer ToReference(BufferHandle handle) {
			BytePointer reference;
			reference = ItemBlock.ToReference(handle.buffer);
			return reference;
		}

		public ItemBlock GetBuffer() {
			ItemBlock result;
			result = buffer;
			return result;
		}

		/// <summary>
		/// Both buffer fields must be non-null, since ItemBlock.ToSlice reads block.segment.
		/// Equality is by pointer.
		/// </summary>
		public static bool Equal(BufferHandle left, BufferHandle right) {
			bool result;
			BufferPointer first;
			BufferPointer second;
			second = ItemBlock.ToSlice(right.buffer);
			first = ItemBlock.ToSlice(left.buffer);
			result = BufferPointer.AreEqual(ref first, ref second);
			return result;
		}

		public static bool NotEqual(BufferHandle left, BufferHandle right) {
			bool result;
			result = !Equal(left, right);
			return result;
		}

		public static ItemBlock ToBuffer(BufferHandle handle) {
			ItemBlock result;
			result = handle.buffer;
			return result;
		}

		/// <summary>
		/// Read-only indexing with a 16-byte stride. Contents change through the returned block's
		/// storage, for example with its CopyFrom, not through this indexer.
		/// </summary>
		public ItemBlock this[int index] {
			get {
				ItemBlock entry;
				ItemBlock result;
				entry = new ItemBlock(BufferPointer.Add(ref buffer.segment, (int)ItemBlock.ItemSize() * index));
				result = (ItemBlock)ByteSearch.PassThrough(entry);
				return result;
			}
		}
	}

	internal partial class WordBlock
	{
		/// <summary>
		/// Start of the 16-byte record whose four 4-byte words sit at offsets 0, 4, 8 and 12.
		/// </summary>
		public BufferPointer segment;

		/// <summary>
		/// Each WordN accessor reads or writes the unsigned value at offset 4 * N. For example,
		/// Word3 uses bytes 12 to 15, the last four of BlockSize().
		/// </summary>
		public uint Word0 {
			get {
				BufferPointer field;
				UIntPointer pointer;
				uint result;
				field = BufferPointer.Add(ref segment, 0);
				pointer = UIntPointer.FromBufferPointer(ref field);
				result = UIntPointer.ToUIntReader(ref pointer).ReadUInt();
				return result;
			}
			set {
				BufferPointer field;
				UIntPointer pointer;
				field = BufferPointer.Add(ref segment, 0);
				pointer = UIntPointer.FromBufferPointer(ref field);
				UIntPointer.ToUIntReader(ref pointer).WriteUInt(value);
			}
		}

		public uint Word1 {
			get {
				BufferPointer field;
				UIntPointer pointer;
				uint result;
				field = BufferPointer.Add(ref segment, 0x4);
				pointer = UIntPointer.FromBufferPointer(ref field);
				result = UIntPointer.ToUIntReader(ref pointer).ReadUInt();
				return result;
			}
			set {
				BufferPointer field;
				UIntPointer pointer;
				field = BufferPointer.Add(ref segment, 0x4);
				pointer = UIntPointer.FromBufferPointer(ref field);
				UIntPointer.ToUIntReader(ref pointer).WriteUInt(value);
			}
		}

		public uint Word2 {
			get {
				BufferPointer field;
				UIntPointer pointer;
				uint result;
				field = BufferPointer.Add(ref segment, 0x8);
				pointer = UIntPointer.FromBufferPointer(ref field);
				result = UIntPointer.ToUIntReader(ref pointer).ReadUInt();
				return result;
			}
			set {
				BufferPointer field;
				UIntPointer pointer;
				field = BufferPointer.Add(ref segment, 0x8);
				pointer = UIntPointer.FromBufferPointer(ref field);
				UIntPointer.ToUIntReader(ref pointer).WriteUInt(value);
			}
		}

		public uint Word3 {
			get {
				BufferPointer field;
				UIntPointer pointer;
				uint result;
				field = BufferPointer.Add(ref segment, 0xc);
				pointer = UIntPointer.FromBufferPointer(ref field);
				result = UIntPointer.ToUIntReader(ref pointer).ReadUInt();
				return result;
			}
			set {
				BufferPointer field;
				UIntPointer pointer;
				field = BufferPointer.Add(ref segment, 0xc);
				pointer = UIntPointer.FromBufferPointer(ref field);
				UIntPointer.ToUIntReader(ref pointer).WriteUInt(value);
			}
		}

		/// <summary>
		/// Shares the other block's pointer, so both blocks use the same 16 bytes. CopyFrom is the
		/// way to copy the contents.
		/// </summary>
		public WordBlock(WordBlock other) {
			ref BufferPointer target = ref segment;
			target = other.segment;
		}

		public WordBlock(BufferPointer pointer) {
			segment = pointer;
		}

		/// <summary>
		/// Allocates a zero-filled backing array of BlockSize() bytes that this block alone references.
		/// </summary>
		public WordBlock() {
			BufferPointer pointer;
			pointer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)BlockSize()]), 0);
			segment = pointer;
		}

		/// <summary>
		/// Used by the default constructor, CopyFrom and the handle indexers. Changing it changes
		/// the stride of every indexed access.
		/// </summary>
		public static uint BlockSize() {
			return 16u;
		}

		public static WordBlock Identity(WordBlock block) {
			WordBlock result;
			result = block;
			return result;
		}

		public static BytePointer ToReference(WordBlock block) {
			BytePointer result;
			result = BufferPointer.ToBytePointer(ref block.segment);
			return result;
		}

		public static BufferPointer ToSlice(WordBlock block) {
			BufferPointer result;
			result = block.segment;
			return result;
		}

		/// <summary>
		/// Copies BlockSize() bytes from the other block into this one and returns this.
		/// </summary>
		public WordBlock CopyFrom(WordBlock other) {
			BytePointer source;
			WordBlock result;
			source = BufferPointer.ToBytePointer(ref other.segment);
			BufferPointer.CopyFromBytes(ref source, ref segment, (int)BlockSize());
			result = this;
			return result;
		}
	}

	/// <summary>
	/// Pointer-identity wrapper over a WordBlock that may be null, following HeaderHandle.
	/// </summary>
	internal struct WordItemHandle
	{
		private WordBlock block;

		public WordItemHandle(BufferPointer pointer) {
			block = new WordBlock(pointer);
		}

		public WordItemHandle(WordBlock block) {
			this.block = block;
		}

		public static WordItemHandle FromBlock(WordBlock block) {
			WordItemHandle handle;
			handle = new WordItemHandle(block);
			return handle;
		}

		public static WordItemHandle FromSlice(BufferPointer pointer) {
			WordItemHandle handle;
			handle = new WordItemHandle(pointer);
			return handle;
		}

		public static BufferPointer ToSlice(WordItemHandle handle) {
			BufferPointer pointer;
			pointer = WordBlock.ToSlice(handle.block);
			return pointer;
		}

		public WordBlock GetBlock() {
			WordBlock result;
			result = block;
			return result;
		}

		public WordBlock Block() {
			WordBlock result;
			result = block;
			return result;
		}

		/// <summary>
		/// Equality is pointer identity. Two nulls are equal, and one null side is compared against
		/// BufferPointer.FromValue(null). Otherwise the two segments go to BufferPointer.AreEqual.
		/// </summary>
		public static bool Equal(WordItemHandle left, WordItemHandle right) {
			bool result;
			BufferPointer first;
			BufferPointer second;
			if (left.block == null && right.block == null) {
				result = true;
			}
			else if (left.block == null) {
				second = ToSlice(right);
				first = BufferPointer.FromValue(null);
				result = BufferPointer.AreEqual(ref first, ref second);
			}
			else if (right.block == null) {
				second = BufferPointer.FromValue(null);
				first = ToSlice(left);
				result = BufferPointer.AreEqual(ref first, ref second);
			}
			else {
				second = ToSlice(right);
				first = ToSlice(left);
				result = BufferPointer.AreEqual(ref first, ref second);
			}
			return result;
		}

		public static bool NotEqual(WordItemHandle left, WordItemHandle right) {
			bool result;
			result = !Equal(left, right);
			return result;
		}

		public static WordBlock ToBlock(WordItemHandle handle) {
			WordBlock result;
			result = handle.block;
			return result;
		}

		public WordBlock this[int index] {
			get {
				WordBlock entry;
				WordBlock result;
				// Record stride is BlockSize() bytes per index. The getter returns a live view and the
				// setter copies bytes.
				entry = new WordBlock(BufferPointer.Add(ref block.segment, (int)WordBlock.BlockSize() * index));
				result = (WordBlock)ByteSearch.PassThrough(entry);
				return result;
			}
			set {
				BufferPointer target;
				BytePointer source;
				target = BufferPointer.Add(ref block.segment, (int)WordBlock.BlockSize() * index);
				source = BufferPointer.ToBytePointer(ref value.segment);
				BufferPointer.CopyFromBytes(ref source, ref target, (int)WordBlock.BlockSize());
			}
		}
	}

	/// <summary>
	/// Counterpart of BlockHandle3 for WordBlock, with the block in the public buffer field.
	/// </summary>
	internal struct WordHandle2
	{
		public WordBlock buffer;

		public WordHandle2(BytePointer reference) {
			BufferPointer pointer;
			pointer = BufferPointer.FromBytePointer(ref reference);
			buffer = new WordBlock(pointer);
		}

		public WordHandle2(BufferPointer pointer) {
			buffer = new WordBlock(pointer);
		}

		public WordHandle2(WordBlock block) {
			buffer = block;
		}

		public static WordHandle2 FromHandle(WordItemHandle handle) {
			WordHandle2 result;
			result = new WordHandle2(handle.Block());
			return result;
		}

		public static WordHandle2 FromBlock(WordBlock block) {
			WordHandle2 result;
			result = new WordHandle2(block);
			return result;
		}

		public static WordHandle2 FromReference(BytePointer reference) {
			BufferPointer pointer;
			WordHandle2 result;
			pointer = BufferPointer.FromBytePointer(ref reference);
			result = new WordHandle2(pointer);
			return result;
		}

		public static WordHandle2 FromSlice(BufferPointer pointer) {
			WordItemHandle handle;
			WordHandle2 result;
			handle = new WordItemHandle(pointer);
			result = FromHandle(handle);
			return result;
		}

		public static BytePointer ToReference(WordHandle2 handle) {
			BytePointer reference;
			reference = WordBlock.ToReference(handle.buffer);
			return reference;
		}

		public WordBlock GetBuffer() {
			WordBlock result;
			result = buffer;
			return result;
		}

		/// <summary>
		/// Both buffer fields must be non-null, as WordBlock.ToSlice reads block.segment.
		/// </summary>
		public static bool Equal(WordHandle2 left, WordHandle2 right) {
			bool result;
			BufferPointer first;
			BufferPointer second;
			second = WordBlock.ToSlice(right.buffer);
			first = WordBlock.ToSlice(left.buffer);
			result = BufferPointer.AreEqual(ref first, ref second);
			return result;
		}

		public static bool NotEqual(WordHandle2 left, WordHandle2 right) {
			bool result;
			result = !Equal(left, right);
			return result;
		}

		public static WordBlock ToBuffer(WordHandle2 handle) {
			WordBlock result;
			result = handle.buffer;
			return result;
		}

		/// <summary>
		/// Read-only view of the record BlockSize() * index bytes from the start; for index 2 that
		/// is byte 32.
		/// </summary>
		public WordBlock this[int index] {
			get {
				WordBlock entry;
				WordBlock result;
				entry = new WordBlock(BufferPointer.Add(ref buffer.segment, (int)WordBlock.BlockSize() * index));
				result = (WordBlock)ByteSearch.PassThrough(entry);
				return result;
			}
		}
	}

	/// <summary>
	/// Window into a SectorInfo array starting at offset. Copies of the struct share the array, so
	/// element changes are seen through every copy.
	/// </summary>
	internal struct DataSpan
	{
		public SectorInfo[] items;
		public int offset;

		public DataSpan(SectorInfo[] items, int offset) {
			this.items = items;
			this.offset = offset;
		}

		/// <summary>
		/// Fills all count slots with new SectorInfo objects so the setter's CopyFrom has a target,
		/// and count 0 gives an empty array. If allocation or any constructor throws, items ends up
		/// null. For example, count 0x80000000 casts to a negative int, the array creation throws
		/// OverflowException, and the span is left with null items and offset 0.
		/// </summary>
		public DataSpan(uint count) {
			try {
				items = new SectorInfo[(int)count];
				for (uint index = 0; index < count; index++) {
					items[(int)index] = new SectorInfo();
				}
			}
			catch (Exception) {
				items = null;
			}
			offset = 0;
		}

		/// <summary>
		/// A boxed null gives default(DataSpan), with null items and offset 0. Any other value is
		/// unboxed as a DataSpan, so a box of another type throws InvalidCastException.
		/// </summary>
		public static DataSpan FromObject(ValueType value) {
			DataSpan result;
			if (object.ReferenceEquals(value, null)) {
				result = default(DataSpan);
			}
			else {
				result = new DataSpan(((DataSpan)value).items, ((DataSpan)value).offset);
			}
			return result;
		}

		/// <summary>
		/// Indexes relative to offset: with offset 2, index 3 reads items[5]. The only bounds check
		/// is the array's own.
		/// </summary>
		public SectorInfo this[int index] {
			get {
				SectorInfo result;
				result = items[offset + index];
				return result;
			}
			set {
				// The setter copies value into the existing element instead of replacing the array
				// slot, so other references to that element see the change.
				items[offset + index].CopyFrom(value);
			}
		}

		public static bool Equal(ValueType left, ValueType right) {
			bool result;
			if (object.ReferenceEquals(left, null) && object.ReferenceEquals(right, null)) {
				result = true;
			}
			else if (!object.ReferenceEquals(left, null)) {
				result = object.ReferenceEquals(((DataSpan)left).items, null);
			}
			else {
				result = object.ReferenceEquals(((DataSpan)right).items, null);
			}
			return result;
		}

		/// <summary>
		/// Identity comparison: the same array object and the same offset. Element contents are
		/// never compared, so two spans over equal but separate arrays are unequal.
		/// </summary>
		public static bool Equal(ref DataSpan left, ref DataSpan right) {
			bool result;
			result = object.ReferenceEquals(left.items, right.items) && left.offset == right.offset;
			return result;
		}

		public static bool NotEqual(ValueType left, ValueType right) {
			bool result;
			result = !Equal(left, right);
			return result;
		}

		public static bool NotEqual(ref DataSpan left, ref DataSpan right) {
			bool result;
			result = !Equal(ref left, ref right);
			return result;
		}

		/// <summary>
		/// Returns a new span over the same array, shifted by count, and leaves the input span
		/// unchanged. Advancing by 3 from offset 2 gives offset 5, and a negative count moves back.
		/// </summary>
		public static DataSpan Advance(ref DataSpan span, int count) {
			DataSpan result;
			result = new DataSpan(span.items, span.offset + count);
			return result;
		}
	}

	/// <summary>
	/// Same array-window design as DataSpan, over BlockHeader elements.
	/// </summary>
	internal struct KeySpan2
	{
		public BlockHeader[] items;
		public int offset;

		public KeySpan2(BlockHeader[] items, int offset) {
			this.items = items;
			this.offset = offset;
		}

		/// <summary>
		/// Allocates count BlockHeader objects. On any exception, items is left null and offset is
		/// 0, as in DataSpan.
		/// </summary>
		public KeySpan2(uint count) {
			try {
				items = new BlockHeader[(int)count];
				for (uint index = 0; index < count; index++) {
					items[(int)index] = new BlockHeader();
				}
			}
			catch (Exception) {
				items = null;
			}
			offset = 0;
		}

		public static KeySpan2 FromObject(ValueType value) {
			KeySpan2 result;
			if (object.ReferenceEquals(value, null)) {
				result = default(KeySpan2);
			}
			else {
				result = new KeySpan2(((KeySpan2)value).items, ((KeySpan2)value).offset);
			}
			return result;
		}

		/// <summary>
		/// The getter returns the shared element itself. The setter copies the value into the
		/// existing element with CopyFrom rather than replacing the slot.
		/// </summary>
		public BlockHeader this[int index] {
			get {
				BlockHeader result;
				result = items[offset + index];
				return result;
			}
			set {
				items[offset + index].CopyFrom(value);
			}
		}

		public static bool Equal(ValueType left, ValueType right) {
			bool result;
			if (object.ReferenceEquals(left, null) && object.ReferenceEquals(right, null)) {
				result = true;
			}
			else if (!object.ReferenceEquals(left, null)) {
				result = object.ReferenceEquals(((KeySpan2)left).items, null);
			}
			else {
				result = object.ReferenceEquals(((KeySpan2)right).items, null);
			}
			return result;
		}

		/// <summary>
		/// True only for the same array reference and the same offset.
		/// </summary>
		public static bool Equal(ref KeySpan2 left, ref KeySpan2 right) {
			bool result;
			result = object.ReferenceEquals(left.items, right.items) && left.offset == right.offset;
			return result;
		}

		public static bool NotEqual(ValueType left, ValueType right) {
			bool result;
			result = !Equal(left, right);
			return result;
		}

		public static bool NotEqual(ref KeySpan2 left, ref KeySpan2 right) {
			bool result;
			result = !Equal(ref left, ref right);
			return result;
		}

		/// <summary>
		/// Returns a new span that shares the array, with offset moved by count.
		/// </summary>
		public static KeySpan2 Advance(ref KeySpan2 span, int count) {
			KeySpan2 result;
			result = new KeySpan2(span.items, span.offset + count);
			return result;
		}
	}
}

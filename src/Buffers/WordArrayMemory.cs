/*
 * Presents different kinds of storage as byte-addressed memory and lays fixed-size records over
 * such memory. WordArrayMemory exposes a ushort array as bytes, with byte 2k as the low byte and
 * byte 2k+1 as the high byte of word k. It builds wider values from whole words when the index is
 * even, and from two edge bytes plus the inner words when it is odd. Cell16, Cell32 and Cell40
 * read and write fields at fixed byte offsets of a BufferPointer, and the Handle and Cursor
 * structs wrap one cell and index consecutive records of that cell's size from the same start.
 * Several sequential-layout structs allocate their array fields on first access, and SessionState
 * and Frame copy field values from another instance through ByteSearch.CopyFieldValues.
 */
namespace Buffers {
	using System;
	using System.IO;
	using System.Windows.Forms;
	using App.Bytes;
	
	/// <summary>
	/// Addresses bytes in a ushort array: byte index i lives in word i/2, as its low half when i is
	/// even and its high half when i is odd. For example, index 4 is the low byte of words[2] and
	/// index 5 is its high byte.
	/// </summary>
	class WordArrayMemory : MemoryStore, IArrayMemory {
		
		private ushort[]
		words;
		
		public
		WordArrayMemory(
		ushort[] values) {
			// Keeps the caller's array itself, so writes made here show up in that array and
			// ToArray returns the same instance.
			words = values;
		}
		
		public override byte
		GetByte(
		int index) {
			// Even indexes take the low byte and odd indexes the high byte of the shared word, so
			// words.Length*2 bytes are addressable.
			return (index%2 == 0 ? (ByteSearch.GetLowByte(words[index/2])): ByteSearch.GetHighByte(words[index/2]));
		}
		
		public override void
		SetByte(
		int index,
		byte value) {
			
			// A word can only be stored whole, so the other byte of the same word is read first
			// and recombined with the new one; index 5 pairs with 4, and index 4 pairs with 5.
			int neighbour = (index%2 == 0 ? (index+1): (index-1));
			byte low = (index%2 == 0 ? (value): GetByte(neighbour));
			byte high = (index%2 == 0 ? (GetByte(neighbour)): value);
			// For example, writing index 5 on a word whose low byte is 0x12 stores
			// MakeUInt16(0x12, value), which leaves byte 4 as it was.
			words[index/2] = ByteSearch.MakeUInt16(low, high);
		}
		
		public override ushort
		GetUInt16(
		int index) {
			// An even index is word-aligned and returns the word directly. An odd index straddles
			// two words, so index 3 combines the high byte of words[1] with the low byte of
			// words[2], passing the lower-indexed byte first to match the even layout.
			return (index%2 == 0 ? (words[index/2]): ByteSearch.MakeUInt16(GetByte(index), GetByte(index+1)));
		}
		
		public override void
		SetUInt16(
		int index,
		ushort value) {
			// Aligned writes replace one word. Unaligned writes go through SetByte twice, so the
			// untouched halves of both neighbouring words are kept.
			if(index%2 == 0) {
				words[index/2] = value;
			}
			else {
				byte high = ByteSearch.GetHighByte(value);
				byte low = ByteSearch.GetLowByte(value);
				SetByte(index, low);
				SetByte(index+1, high);
			}
		}
		
		public override uint
		GetUInt32(
		int index) {
			// An even index reads words index/2 and index/2+1. For an odd index, index 3 covers
			// bytes 3 to 6, built from the high byte of words[1], all of words[2] (bytes 4 and 5),
			// and the low byte of words[3].
			return (index%2 == 0 ? (ByteSearch.MakeUInt32(words[index/2], words[index/2+1])): ByteSearch.MakeUInt32FromParts(GetByte(index), words[(index+1)/2], GetByte(index+3)));
		}
		
		public override void
		SetUInt32(
		int index,
		uint value) {
			// The aligned case overwrites two whole words, with the low 16 bits going to the lower
			// word.
			if(index%2 == 0) {
				words[index/2] = ByteSearch.GetUInt32Bits0To15(value);
				words[index/2+1] = ByteSearch.GetUInt32Bits16To31(value);
			}
			else {
				// When unaligned, only the first and last bytes share words with neighbouring
				// data, so they go through SetByte's merge while the middle 16 bits fill a word
				// outright. Index 1 writes byte 1, then words[1] (bytes 2 and 3), then byte 4.
				SetByte(index, ByteSearch.GetUInt32Bits0To7(value));
				words[(index+1)/2] = ByteSearch.GetUInt32Bits8To23(value);
				SetByte(index+3, ByteSearch.GetUInt32Bits24To31(value));
			}
		}
		
		public override ulong
		GetUInt64(
		int index) {
			// An even index reads four consecutive words starting at index/2. Odd index 1 yields
			// bytes 1 to 8: the high byte of words[0], words[1] to words[3] whole, and the low
			// byte of words[4].
			return (index%2 == 0 ? (ByteSearch.MakeUInt64FromWords(words[index/2], words[index/2+1], words[index/2+2], words[index/2+3])): ByteSearch.MakeUInt64FromParts(GetByte(index), words[(index+1)/2], words[(index+1)/2+1], words[(index+1)/2+2], GetByte(index+7)));
		}
		
		public override void
		SetUInt64(
		int index,
		ulong value) {
			// Aligned writes spread the 64 bits over four words, with the lowest 16 bits at
			// index/2.
			if(index%2 == 0) {
				words[index/2] = ByteSearch.GetUInt64Bits0To15(value);
				words[index/2+1] = ByteSearch.GetUInt64Bits16To31(value);
				words[index/2+2] = ByteSearch.GetUInt64Bits32To47(value);
				words[index/2+3] = ByteSearch.GetUInt64Bits48To63(value);
			}
			else {
				// The pattern mirrors GetUInt64: the edge bytes are merged into their shared words
				// and the three inner words are overwritten whole.
				SetByte(index, ByteSearch.GetUInt64Bits0To7(value));
				words[(index+1)/2] = ByteSearch.GetUInt64Bits8To23(value);
				words[(index+1)/2+1] = ByteSearch.GetUInt64Bits24To39(value);
				words[(index+1)/2+2] = ByteSearch.GetUInt64Bits40To55(value);
				SetByte(index+7, ByteSearch.GetUInt64Bits56To63(value));
			}
		}
		
		public virtual
		Array ToArray() {
			// Returns the live backing array, not a copy, so changes made through either side are
			// shared.
			return words;
		}
	}
}

namespace Buffers {
	using System;
	using System.IO;
	using System.Windows.Forms;
	
	/// <summary>
	/// Byte-level read access with a default comparison and stream dump built on GetByte.
	/// </summary>
	abstract class ByteSource {
		
		/// <summary>
		/// CompareBytes and WriteBytes both rely on this single-byte read; each subclass decides
		/// how indexes map to stored data.
		/// </summary>
		public abstract byte
		GetByte(
		int index);
		
		/// <summary>
		/// Each subclass defines its own wider reads, including how the bytes combine.
		/// </summary>
		public abstract ushort
		GetUInt16(
		int index);
		
		public abstract uint
		GetUInt32(
		int index);
		
		public abstract ulong
		GetUInt64(
		int index);
		
		/// <summary>
		/// Compares count bytes in order as unsigned values and returns -1 or 1 at the first
		/// difference. A count of zero or less compares nothing and yields 0.
		/// </summary>
		public virtual int
		CompareBytes(
		int offset,
		ByteSource other,
		int otherOffset,
		int count) {
			int position=0;
			while(position < count) {
				// Both sources are read one byte at a time through GetByte, so different
				// implementations can be compared with each other. Bytes 0x7F and 0x80 give -1
				// because the comparison is unsigned.
				byte mine = GetByte(offset+position);
				byte theirs = other.GetByte(otherOffset+position);
				if(mine < theirs) {
					return -1;
				}
				else if(mine > theirs) {
					return 1;
				}
				else {
					position++;
				}
			}
			// Reached only when all count bytes matched.
			return 0;
		}
		
		public virtual void
		WriteBytes(
		Stream stream,
		int offset,
		int count) {
			// Writes one byte per GetByte call in ascending order; a count of zero or less writes
			// nothing.
			for(int position=offset; position < offset+count; position++) {
				stream.WriteByte(GetByte(position));
			}
		}
	}
}

namespace Buffers {
	using System;
	using System.IO;
	using System.Windows.Forms;
	using App.Bytes;
	
	/// <summary>
	/// Holds per-session values plus two tables created once for each instance. Table and Lookup
	/// are readonly, so they cannot be swapped for other instances after construction.
	/// </summary>
	class SessionState {
		public uint Length;
		public Tag Parent;
		public ObjectSegment Source;
		public uint Version;
		public static SessionState
		Identity(SessionState state) {
			return state;
		}
		
		/// <summary>
		/// Copies field values from other into this instance through ByteSearch.CopyFieldValues and
		/// returns this, so the call can be chained.
		/// </summary>
		public SessionState
		CopyFrom(SessionState other) {
			ByteSearch.CopyFieldValues(Identity(other), this);
			return this;
		}
		public readonly ObjectTable Table=new ObjectTable();
		public readonly Block2 Lookup=new Block2();
	}
}

namespace Buffers {
	using System;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	
	/// <summary>
	/// Sequential layout keeps the fields in declaration order in memory.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	struct Page2 {
		public byte
		Kind;
		public byte
		Level;
		public NativeString
		Address;
		public BufferPointer
		Storage;
		/// <summary>
		/// Allocates a 512-byte BufferPointer the first time Storage compares equal to null, and
		/// stores it back in Storage. Because Page2 is a struct, the stored pointer persists only
		/// when the getter runs on a variable, field or array element, not on a temporary copy.
		/// </summary>
		public BufferPointer
		Buffer {
			get {
				if(BufferPointer.AreEqual(Storage, null)) {
					Storage = new BufferPointer(512u);
				}
				return Storage;
			}
		}
		public ulong
		Key;
		public uint
		Hash;
		
		public uint
		Count;
		
		public uint
		Capacity;
		
		public uint
		Reserved;
		
		public byte
		Mode;
		
		public byte
		Flags;
	};
}

namespace Buffers {
	using System;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	
	/// <summary>
	/// Pairs a Page2 array with a starting offset into it, so part of the array can be passed
	/// around as a view.
	/// </summary>
	struct PageSpan2 {
		public Page2[]
		Pages;
		
		public int
		Offset;
		
		public PageSpan2(
		Page2[] pages) {
			Pages = pages;
			Offset = 0;
		}
		public PageSpan2(
		Page2[] pages,
		int offset) {
			Pages = pages;
			Offset = offset;
		}
		/// <summary>
		/// Any exception during allocation, such as from a count too large for an array, leaves
		/// Pages null instead of propagating.
		/// </summary>
		public PageSpan2(
		uint count) {
			try { Pages = new Page2[(int)count];
			}
			catch(Exception) { Pages = null;
			}
			Offset = 0;
		}
		public static PageSpan2
		FromValue(ValueType value) {
			if(object.ReferenceEquals(value, null)) {
				return new PageSpan2();
			}
			return new PageSpan2(((PageSpan2)value).Pages, ((PageSpan2)value).Offset);
		}
		/// <summary>
		/// Returns a reference to the element at Offset, so assignments through it change the array
		/// itself. An Offset outside the array throws IndexOutOfRangeException.
		/// </summary>
		public static ref Page2
		FirstPage(ref PageSpan2 span) {
			return ref span.Pages[span.Offset];
		}
		/// <summary>
		/// Null stands for a span without pages, so null equals a span whose Pages is null. Two
		/// spans are equal when they share the same array instance and the same offset; element
		/// contents are never compared.
		/// </summary>
		public static bool
		IsEqual(ValueType left,
		ValueType right) {
			if(object.ReferenceEquals(left, null) && object.ReferenceEquals(right, null)) {
				return true;
			}
			else if(object.ReferenceEquals(right, null)) {
				return object.ReferenceEquals(((PageSpan2)left).Pages, null);
			}
			else if(object.ReferenceEquals(left, null)) {
				return object.ReferenceEquals(((PageSpan2)right).Pages, null);
			}
			else {
				return object.ReferenceEquals(((PageSpan2)left).Pages, ((PageSpan2)right).Pages) && ((PageSpan2)left).Offset == ((PageSpan2)right).Offset;
			}
		}
		public static bool
		IsEqual(ref PageSpan2 left,
		ref PageSpan2 right) {
			return object.ReferenceEquals(left.Pages, right.Pages) && left.Offset == right.Offset;
		}
		public static bool
		IsNotEqual(ValueType left,
		ValueType right) {
			return !IsEqual(left, right);
		}
		public static bool
		IsNotEqual(ref PageSpan2 left,
		ref PageSpan2 right) {
			return !IsEqual(ref left, ref right);
		}
		/// <summary>
		/// Builds a new span shifted by count, without changing the original or range-checking the
		/// new offset. For example, offset 2 advanced by 3 gives offset 5 over the same array.
		/// </summary>
		public static PageSpan2
		Advance(ref PageSpan2 span,
		int count) {
			PageSpan2 result = new PageSpan2(span.Pages,
			span.Offset+count);
			
			return result;
		}
	}
}

namespace Buffers {
	using System;
	using System.IO;
	using System.Windows.Forms;
	using App.Bytes;
	
	/// <summary>
	/// Holds an owning segment and three dimension values.
	/// </summary>
	class Frame {
		public ObjectSegment Owner;
		public uint Width;
		public uint Height;
		public uint Depth;
		public static Frame
		Identity(Frame frame) {
			return frame;
		}
		
		/// <summary>
		/// Performs the same field-by-field copy as SessionState.CopyFrom and returns this for
		/// chaining.
		/// </summary>
		public Frame
		CopyFrom(Frame other) {
			ByteSearch.CopyFieldValues(Identity(other), this);
			return this;
		}
	}
}

namespace Buffers {
	using System;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	
	[StructLayout(LayoutKind.Sequential)]
	struct Block4 {
		public NativeString
		Key;
		public uint
		Low;
		public uint
		Mid;
		public NativeString
		Tail;
		public uint
		Capacity;
		public ValueSlot[]
		Items;
		/// <summary>
		/// Creates a four-slot array when Items is null and keeps it. As with the other struct
		/// getters here, the stored array persists only when the property is accessed on a
		/// variable, field or array element, not on a copy.
		/// </summary>
		public ValueSlot[]
		Slots {
			get {
				if(Items == null) {
					Items = new ValueSlot[4];
				}
				return Items;
			}
		}
	};
}

namespace Buffers {
	using System;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	
	[StructLayout(LayoutKind.Sequential)]
	struct Chunk {
		public NativeString
		First;
		public NativeString
		Second;
		public NativeString
		Third;
		public uint
		Count;
		public Block4[]
		Entries;
		/// <summary>
		/// Allocates four Block4 entries on first access, with the same copy caveat as the other
		/// lazy struct getters.
		/// </summary>
		public Block4[]
		Blocks {
			get {
				if(Entries == null) {
					Entries = new Block4[4];
				}
				return Entries;
			}
		}
	};
}

namespace Buffers {
	using System;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	
	[StructLayout(LayoutKind.Sequential)]
	struct Segment2 {
		public NativeString
		Anchor;
		public NativeString
		Pivot;
		public uint
		Level;
		public NativeString
		Root;
		public uint
		Span;
		public uint
		Padding;
		public uint
		Offset;
		public uint
		Length;
		public uint
		Extent;
		public PhysicalVolumeRecord[]
		Nodes;
		public uint
		Total;
		public Chunk[]
		Groups;
		/// <summary>
		/// Allocates four node records when Nodes is null and stores them back in the struct.
		/// </summary>
		public PhysicalVolumeRecord[]
		NodeList {
			get {
				if(Nodes == null) {
					Nodes = new PhysicalVolumeRecord[4];
				}
				return Nodes;
			}
		}
		/// <summary>
		/// Allocates four Chunk groups when Groups is null and stores them back in the struct.
		/// </summary>
		public Chunk[]
		GroupList {
			get {
				if(Groups == null) {
					Groups = new Chunk[4];
				}
				return Groups;
			}
		}
	};
}

namespace Buffers {
	using System;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	
	[StructLayout(LayoutKind.Sequential)]
	struct Region {
		public uint
		Marker;
		public Segment2[]
		Sections;
		public NativeString
		Head;
		public uint
		Serial;
		public NativeString
		Start;
		public NativeString
		Finish;
		public uint
		Revision;
		
		/// <summary>
		/// Allocates four Segment2 sections on first access and keeps them in Sections.
		/// </summary>
		public Segment2[]
		SectionList {
			get {
				if(Sections == null) {
					Sections = new Segment2[4];
				}
				return Sections;
			}
		}
	};
}

namespace Buffers {
	using System;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using App.Bytes;
	
	/// <summary>
	/// Wraps one Cell32 view; its indexer steps through consecutive 32-byte records starting at
	/// that cell's memory.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	struct Cursor32 {
		public Cell32
		Cell;
		
		public
		Cursor32(
		BytePointer pointer) {
			// Converts the raw byte pointer into a BufferPointer before wrapping it in a cell.
			BufferPointer memory = BufferPointer.FromBytePointer(ref pointer);
			Cell = new Cell32(memory);
		}
		
		public
		Cursor32(
		BufferPointer memory) {
			Cell = new Cell32(memory);
		}
		
		public
		Cursor32(
		Cell32 cell) {
			Cell = cell;
		}
		
		public static Cursor32
		FromHandle(Handle32 handle) {
			return new Cursor32(handle.GetCell());
		}
		public static Cursor32
		FromCell(Cell32 cell) {
			return new Cursor32(cell);
		}
		public static Cursor32
		FromPointer(BytePointer pointer) {
			BufferPointer memory = BufferPointer.FromBytePointer(ref pointer);
			return new Cursor32(memory);
		}
		public static Cursor32
		FromMemory(BufferPointer memory) {
			// Passes through Handle32 and back out via GetCell, which ends with the same kind of
			// cell the BufferPointer constructor builds.
			Handle32 handle = new Handle32(memory);
			return FromHandle(handle);
		}
		public static BytePointer
		ToPointer(Cursor32 cursor) {
			return Cell32.ToBytePointer(cursor.Cell);
		}
		public Cell32
		GetCell() {
			return Cell;
		}
		/// <summary>
		/// Compares the underlying BufferPointers with AreEqual. Both cursors need a non-null Cell,
		/// because ToMemory reads cell.Bytes.
		/// </summary>
		public static bool
		IsEqual(Cursor32 left,
		Cursor32 right) {
			BufferPointer rightMemory = Cell32.ToMemory(right.Cell);
			BufferPointer leftMemory = Cell32.ToMemory(left.Cell);
			return BufferPointer.AreEqual(ref leftMemory, ref rightMemory);
		}
		public static bool
		IsNotEqual(Cursor32 left,
		Cursor32 right) {
			return !IsEqual(left, right);
		}
		public static Cell32
		CellOf(Cursor32 cursor) {
			return cursor.Cell;
		}
		
		public Cell32
		this[int index] {
			get {
				// Record index 2 starts at byte 64 of the cursor's memory. The returned cell is a
				// new view over the same memory, so writes through it land in the buffer.
				Cell32 cell = new Cell32(BufferPointer.Add(ref Cell.Bytes, (int)Cell32.Size()*index));
				return (Cell32)ByteSearch.PassThrough(cell);
			}
		}
	};
}

namespace Buffers {
	using System;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using App.Bytes;
	
	/// <summary>
	/// Works like Cursor32, but the cell is private and the indexer can also write whole records.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	struct Handle32 {
		private Cell32
		cell;
		
		public
		Handle32(
		BufferPointer memory) {
			cell = new Cell32(memory);
		}
		
		public
		Handle32(
		Cell32 value) {
			cell = value;
		}
		
		public static Handle32
		FromCell(Cell32 value) {
			return new Handle32(value);
		}
		public static Handle32
		FromMemory(BufferPointer memory) {
			return new Handle32(memory);
		}
		public static BufferPointer
		ToMemory(Handle32 handle) {
			return Cell32.ToMemory(handle.cell);
		}
		public Cell32
		GetCellRef() {
			return cell;
		}
		public Cell32
		GetCell() {
			return cell;
		}
		public static bool
		IsEqual(Handle32 left,
		Handle32 right) {
			// Null cells are allowed here. When one side has no cell, the other side's memory is
			// compared with the pointer that BufferPointer.FromValue(null) yields, and two missing
			// cells count as equal.
			if(left.cell == null && right.cell == null) {
				return true;
			}
			else if(left.cell == null) {
				BufferPointer rightMemory = ToMemory(right);
				BufferPointer empty = BufferPointer.FromValue(null);
				return BufferPointer.AreEqual(ref empty, ref rightMemory);
			}
			else if(right.cell == null) {
				BufferPointer empty = BufferPointer.FromValue(null);
				BufferPointer leftMemory = ToMemory(left);
				return BufferPointer.AreEqual(ref leftMemory, ref empty);
			}
			else {
				BufferPointer rightMemory = ToMemory(right);
				BufferPointer leftMemory = ToMemory(left);
				return BufferPointer.AreEqual(ref leftMemory, ref rightMemory);
			}
		}
		public static bool
		IsNotEqual(Handle32 left,
		Handle32 right) {
			return !IsEqual(left, right);
		}
		public static Cell32
		CellOf(Handle32 handle) {
			return handle.cell;
		}
		
		public Cell32
		this[int index] {
			
			get {
				Cell32 item = new Cell32(BufferPointer.Add(ref cell.Bytes, (int)Cell32.Size()*index));
				return (Cell32)ByteSearch.PassThrough(item);
			}
			
			set {
				// Copies Cell32.Size() bytes from the value's memory into the slot at index, so
				// the target buffer changes while value keeps pointing at its own storage.
				BufferPointer target = BufferPointer.Add(ref cell.Bytes, (int)Cell32.Size()*index);
				BytePointer source = BufferPointer.ToBytePointer(ref value.Bytes);
				BufferPointer.CopyFromBytes(ref source, ref target, (int)Cell32.Size());
			}
		}
	};
}

namespace Buffers {
	using System;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	
	/// <summary>
	/// A 32-byte record view in which Stamp is a 64-bit value at offset 8, Flags and Extra are
	/// 32-bit values at offsets 16 and 20, Head points at offset 0 and Tail at offset 24. Each
	/// property reads or writes the underlying memory on every access rather than caching a value.
	/// </summary>
	class Cell32 {
		public BufferPointer
		Bytes;
		public BufferPointer
		Head {
			get {
				return BufferPointer.Add(ref Bytes, 0);
			}
		}
		public ulong
		Stamp {
			get {
				BufferPointer pointer = BufferPointer.Add(ref Bytes, 8);
				BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
				return BufferCursor.ToReader(ref cursor).ReadValue();
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref Bytes, 8);
				BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
				BufferCursor.ToReader(ref cursor).WriteValue(value);
			}
		}
		public uint
		Flags {
			get {
				BufferPointer pointer = BufferPointer.Add(ref Bytes, 16);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref pointer);
				return UIntPointer.ToUIntReader(ref cursor).ReadUInt();
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref Bytes, 16);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref pointer);
				UIntPointer.ToUIntReader(ref cursor).WriteUInt(value);
			}
		}
		public uint
		Extra {
			get {
				BufferPointer pointer = BufferPointer.Add(ref Bytes, 20);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref pointer);
				return UIntPointer.ToUIntReader(ref cursor).ReadUInt();
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref Bytes, 20);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref pointer);
				UIntPointer.ToUIntReader(ref cursor).WriteUInt(value);
			}
		}
		public BufferPointer
		Tail {
			get {
				return BufferPointer.Add(ref Bytes, 24);
			}
		}
		
		public
		Cell32(
		Cell32 other) {
			// Takes over other's Bytes, so both cells address the same storage; CopyFrom is the
			// way to duplicate the bytes.
			Bytes = other.Bytes;
		}
		
		public
		Cell32(
		BufferPointer memory) {
			Bytes = memory;
		}
		
		public
		Cell32() {
			// Allocates its own zero-filled 32-byte array and starts at offset 0.
			Bytes = new BufferPointer(new ByteArrayMemory(new byte[Size()]), 0);
		}
		
		public static Cell32
		Clone(Cell32 cell) {
			// Returns the same instance; no new cell or bytes are created.
			return cell;
		}
		
		public static BytePointer
		ToBytePointer(Cell32 cell) {
			return BufferPointer.ToBytePointer(ref cell.Bytes);
		}
		
		public static BufferPointer
		ToMemory(Cell32 cell) {
			return cell.Bytes;
		}
		
		public Cell32
		CopyFrom(Cell32 other) {
			// Copies exactly Size() bytes from other's position into this cell's memory, and the
			// two cells remain separate views.
			BytePointer source = BufferPointer.ToBytePointer(ref other.Bytes);
			BufferPointer.CopyFromBytes(ref source,
			ref Bytes,
			(int)Size());
			return this;
		}
		/// <summary>
		/// The record stride used by the Handle32 and Cursor32 indexers.
		/// </summary>
		public static uint
		Size() { return 32; }
	};
}

namespace Buffers {
	using System;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using App.Bytes;
	
	/// <summary>
	/// Follows the same wrapper pattern as Cursor32 for 16-byte Cell16 records; index 3 starts at
	/// byte 48.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	struct Cursor16 {
		public Cell16
		Cell;
		
		public
		Cursor16(
		BytePointer pointer) {
			BufferPointer memory = BufferPointer.FromBytePointer(ref pointer);
			Cell = new Cell16(memory);
		}
		
		public
		Cursor16(
		BufferPointer memory) {
			Cell = new Cell16(memory);
		}
		
		public
		Cursor16(
		Cell16 cell) {
			Cell = cell;
		}
		
		public static Cursor16
		FromHandle(Handle16 handle) {
			return new Cursor16(handle.GetCell());
		}
		public static Cursor16
		FromCell(Cell16 cell) {
			return new Cursor16(cell);
		}
		public static Cursor16
		FromPointer(BytePointer pointer) {
			BufferPointer memory = BufferPointer.FromBytePointer(ref pointer);
			return new Cursor16(memory);
		}
		public static Cursor16
		FromMemory(BufferPointer memory) {
			Handle16 handle = new Handle16(memory);
			return FromHandle(handle);
		}
		public static BytePointer
		ToPointer(Cursor16 cursor) {
			return Cell16.ToBytePointer(cursor.Cell);
		}
		public Cell16
		GetCell() {
			return Cell;
		}
		public static bool
		IsEqual(Cursor16 left,
		Cursor16 right) {
			BufferPointer rightMemory = Cell16.ToMemory(right.Cell);
			BufferPointer leftMemory = Cell16.ToMemory(left.Cell);
			return BufferPointer.AreEqual(ref leftMemory, ref rightMemory);
		}
		public static bool
		IsNotEqual(Cursor16 left,
		Cursor16 right) {
			return !IsEqual(left, right);
		}
		public static Cell16
		CellOf(Cursor16 cursor) {
			return cursor.Cell;
		}
		
		public Cell16
		this[int index] {
			get {
				Cell16 cell = new Cell16(BufferPointer.Add(ref Cell.Bytes, (int)Cell16.Size()*index));
				return (Cell16)ByteSearch.PassThrough(cell);
			}
		}
	};
}

namespace Buffers {
	using System;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using App.Bytes;
	
	[StructLayout(LayoutKind.Sequential)]
	partial struct Handle16 {
		private Cell16
		cell;
		
		public
		Handle16(
		BufferPointer memory) {
			cell = new Cell16(memory);
		}
		
		public
		Handle16(
		Cell16 value) {
			cell = value;
		}
		
		public static Handle16
		FromCell(Cell16 value) {
			return new Handle16(value);
		}
		public static Handle16
		FromMemory(BufferPointer memory) {
			return new Handle16(memory);
		}
		public static BufferPointer
		ToMemory(Handle16 handle) {
			return Cell16.ToMemory(handle.cell);
		}
		public Cell16
		GetCellRef() {
			return cell;
		}
		public Cell16
		GetCell() {
			return cell;
		}
		/// <summary>
		/// Folds the null cases of Handle32.IsEqual into one comparison: a missing cell on either
		/// side is replaced by BufferPointer.FromValue(null) before AreEqual runs.
		/// </summary>
		public static bool
		IsEqual(Handle16 left,
		Handle16 right) {
			if(left.cell == null && right.cell == null) {
				return true;
			}
			BufferPointer rightMemory = (right.cell == null) ? BufferPointer.FromValue(null) : ToMemory(right);
			BufferPointer leftMemory = (left.cell == null) ? BufferPointer.FromValue(null) : ToMemory(left);
			return BufferPointer.AreEqual(ref leftMemory, ref rightMemory);
		}
		public static bool
		IsNotEqual(Handle16 left,
		Handle16 right) {
			return !IsEqual(left, right);
		}
		public static Cell16
		CellOf(Handle16 handle) {
			return handle.cell;
		}
		
		public Cell16
		this[int index] {
			get {
				Cell16 item = new Cell16(BufferPointer.Add(ref cell.Bytes, (int)Cell16.Size()*index));
				return (Cell16)ByteSearch.PassThrough(item);
			}
			
			set {
				// Copies 16 bytes from value into the slot, so value keeps its own storage while
				// the target buffer changes.
				BufferPointer target = BufferPointer.Add(ref cell.Bytes, (int)Cell16.Size()*index);
				BytePointer source = BufferPointer.ToBytePointer(ref value.Bytes);
				BufferPointer.CopyFromBytes(ref source, ref target, (int)Cell16.Size());
			}
		}
	};
}

namespace Buffers {
	using System;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	
	/// <summary>
	/// A 16-byte record view with two 64-bit fields, Stamp at offset 0 and Mark at offset 8, each
	/// read and written through a BufferCursor on every access.
	/// </summary>
	class Cell16 {
		public BufferPointer
		Bytes;
		public ulong
		Stamp {
			get {
				BufferPointer pointer = BufferPointer.Add(ref Bytes, 0);
				BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
				return BufferCursor.ToReader(ref cursor).ReadValue();
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref Bytes, 0);
				BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
				BufferCursor.ToReader(ref cursor).WriteValue(value);
			}
		}
		public ulong
		Mark {
			get {
				BufferPointer pointer = BufferPointer.Add(ref Bytes, 8);
				BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
				return BufferCursor.ToReader(ref cursor).ReadValue();
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref Bytes, 8);
				BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
				BufferCursor.ToReader(ref cursor).WriteValue(value);
			}
		}
		
		public
		Cell16(
		Cell16 other) {
			Bytes = other.Bytes;
		}
		
		public
		Cell16(
		BufferPointer memory) {
			Bytes = memory;
		}
		
		public
		Cell16() {
			// Allocates its own zero-filled 16-byte array and starts at offset 0.
			Bytes = new BufferPointer(new ByteArrayMemory(new byte[Size()]), 0);
		}
		
		public static Cell16
		Clone(Cell16 cell) {
			return cell;
		}
		
		public static BytePointer
		ToBytePointer(Cell16 cell) {
			return BufferPointer.ToBytePointer(ref cell.Bytes);
		}
		
		public static BufferPointer
		ToMemory(Cell16 cell) {
			return cell.Bytes;
		}
		
		public Cell16
		CopyFrom(Cell16 other) {
			BytePointer source = BufferPointer.ToBytePointer(ref other.Bytes);
			BufferPointer.CopyFromBytes(ref source,
			ref Bytes,
			(int)Size());
			return this;
		}
		public static uint
		Size() { return 16; }
	};
}

namespace Buffers {
	using System;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using App.Bytes;
	
	/// <summary>
	/// Follows the same cursor pattern for 40-byte Cell40 records; index 1 starts at byte 40.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	struct Cursor40 {
		public Cell40
		Cell;
		
		public
		Cursor40(
		BytePointer pointer) {
			BufferPointer memory = BufferPointer.FromBytePointer(ref pointer);
			Cell = new Cell40(memory);
		}
		
		public
		Cursor40(
		BufferPointer memory) {
			Cell = new Cell40(memory);
		}
		
		public
		Cursor40(
		Cell40 cell) {
			Cell = cell;
		}
		
		public static Cursor40
		FromHandle(Handle40 handle) {
			return new Cursor40(handle.GetCell());
		}
		public static Cursor40
		FromCell(Cell40 cell) {
			return new Cursor40(cell);
		}
		public static Cursor40
		FromPointer(BytePointer pointer) {
			BufferPointer memory = BufferPointer.FromBytePointer(ref pointer);
			return new Cursor40(memory);
		}
		public static Cursor40
		FromMemory(BufferPointer memory) {
			Handle40 handle = new Handle40(memory);
			return FromHandle(handle);
		}
		public static BytePointer
		ToPointer(Cursor40 cursor) {
			return Cell40.ToBytePointer(cursor.Cell);
		}
		public Cell40
		GetCell() {
			return Cell;
		}
		public static bool
		IsEqual(Cursor40 left,
		Cursor40 right) {
			BufferPointer rightMemory = Cell40.ToMemory(right.Cell);
			BufferPointer leftMemory = Cell40.ToMemory(left.Cell);
			return BufferPointer.AreEqual(ref leftMemory, ref rightMemory);
		}
		public static bool
		IsNotEqual(Cursor40 left,
		Cursor40 right) {
			return !IsEqual(left, right);
		}
		public static Cell40
		CellOf(Cursor40 cursor) {
			return cursor.Cell;
		}
		
		public Cell40
		this[int index] {
			get {
				Cell40 cell = new Cell40(BufferPointer.Add(ref Cell.Bytes,
				(int)Cell40.Size()*index));
				return (Cell40)ByteSearch.PassThrough(cell);
			}
		}
	};
}

namespace Buffers {
	using System;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using App.Bytes;
	
	[StructLayout(LayoutKind.Sequential)]
	struct Handle40 {
		private Cell40
		cell;
		
		public
		Handle40(
		BufferPointer memory) {
			cell = new Cell40(memory);
		}
		
		public
		Handle40(
		Cell40 value) {
			cell = value;
		}
		
		public static Handle40
		FromCell(Cell40 value) {
			return new Handle40(value);
		}
		public static Handle40
		FromMemory(BufferPointer memory) {
			return new Handle40(memory);
		}
		public static BufferPointer
		ToMemory(Handle40 handle) {
			return Cell40.ToMemory(handle.cell);
		}
		public Cell40
		GetCellRef() {
			return cell;
		}
		public Cell40
		GetCell() {
			return cell;
		}
		public static bool
		IsEqual(Handle40 left,
		Handle40 right) {
			// Applies the same null handling as Handle32.IsEqual, using
			// BufferPointer.FromValue(null) for a side that has no cell.
			if(left.cell == null && right.cell == null) {
				return true;
			}
			else if(left.cell == null) {
				BufferPointer rightMemory = ToMemory(right);
				BufferPointer empty = BufferPointer.FromValue(null);
				return BufferPointer.AreEqual(ref empty, ref rightMemory);
			}
			else if(right.cell == null) {
				BufferPointer empty = BufferPointer.FromValue(null);
				BufferPointer leftMemory = ToMemory(left);
				return BufferPointer.AreEqual(ref leftMemory, ref empty);
			}
			else {
				BufferPointer rightMemory = ToMemory(right);
				BufferPointer leftMemory = ToMemory(left);
				return BufferPointer.AreEqual(ref leftMemory, ref rightMemory);
			}
		}
		public static bool
		IsNotEqual(Handle40 left,
		Handle40 right) {
			return !IsEqual(left, right);
		}
		public static Cell40
		CellOf(Handle40 handle) {
			return handle.cell;
		}
		
		public Cell40
		this[int index] {
			get {
				Cell40 item = new Cell40(BufferPointer.Add(ref cell.Bytes, (int)Cell40.Size()*index));
				return (Cell40)ByteSearch.PassThrough(item);
			}
			
			set {
				// Copies 40 bytes from value into the slot at index; value itself is left
				// unchanged.
				BufferPointer target = BufferPointer.Add(ref cell.Bytes, (int)Cell40.Size()*index);
				BytePointer source = BufferPointer.ToBytePointer(ref value.Bytes);
				BufferPointer.CopyFromBytes(ref source, ref target, (int)Cell40.Size());
			}
		}
	};
}

namespace Buffers {
	using System;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	
	/// <summary>
	/// A 40-byte record view, with Head pointing at offset 0 and a 64-bit Stamp stored at offset
	/// 32.
	/// </summary>
	class Cell40 {
		public BufferPointer
		Bytes;
		public BufferPointer
		Head {
			get {
				return BufferPointer.Add(ref Bytes, 0);
			}
		}
		public ulong
		Stamp {
			get {
				BufferPointer pointer = BufferPointer.Add(ref Bytes, 32);
				BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
				return BufferCursor.ToReader(ref cursor).ReadValue();
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref Bytes, 32);
				BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
				BufferCursor.ToReader(ref cursor).WriteValue(value);
			}
		}
		/// <summary>
		/// Replaces the caller's Cell16 variable with a new view starting at offset 40 plus 16
		/// bytes per index. No bytes are copied, and the previous Cell16 object is not modified.
		/// </summary>
		public void
		ViewCell(
		ref Cell16 cell,
		int index) {
			BufferPointer cells = BufferPointer.Add(ref Bytes, 40);
			BufferPointer target = BufferPointer.Add(ref cells, (int)Cell16.Size()*index);
			cell = new Cell16(target);
		}
		
		public
		Cell40(
		Cell40 other) {
			Bytes = other.Bytes;
		}
		
		public
		Cell40(
		BufferPointer memory) {
			Bytes = memory;
		}
		
		public
		Cell40() {
			// Allocates its own zero-filled 40-byte array and starts at offset 0.
			Bytes = new BufferPointer(new ByteArrayMemory(new byte[Size()]), 0);
		}
		
		public static Cell40
		Clone(Cell40 cell) {
			return cell;
		}
		
		public static BytePointer
		ToBytePointer(Cell40 cell) {
			return BufferPointer.ToBytePointer(ref cell.Bytes);
		}
		
		public static BufferPointer
		ToMemory(Cell40 cell) {
			return cell.Bytes;
		}
		
		public Cell40
		CopyFrom(Cell40 other) {
			BytePointer source = BufferPointer.ToBytePointer(ref other.Bytes);
			BufferPointer.CopyFromBytes(ref source,
			ref Bytes,
			(int)Size());
			return this;
		}
		/// <summary>
		/// The record stride used by the Handle40 and Cursor40 indexers.
		/// </summary>
		public static uint
		Size() { return 40; }
	};
}

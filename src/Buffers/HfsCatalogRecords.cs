/*
 * Lays fixed-size binary records over shared byte memory and reads or writes their fields at fixed
 * offsets. Page (512 bytes), Record5 (518 bytes, with a Page at offset 6), Slot3 (2 bytes) and
 * Header2 (88 bytes) each wrap a BufferPointer, and each property builds a fresh cursor at its
 * offset on every access. Each View/Span struct pair holds one element and treats memory as a run
 * of equal-size elements, reaching element i at size × i from the first. Views only read, while
 * spans can also overwrite an element by copying bytes into it. Default constructors allocate
 * their own zeroed array, and the other constructors alias memory supplied by the caller.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// A 512-byte block whose first two bytes hold Version and whose remaining 510 bytes start at
    /// Payload (512 − 2 = 510).
    /// </summary>
    internal class Page
    {
        /// <summary>
        /// Start of the page. Every accessor adds its offset to this pointer, so moving it moves
        /// the whole page view.
        /// </summary>
        public BufferPointer buffer;

        /// <summary>
        /// Reads or writes the 16-bit value at offset 0. A new ShortCursor is built on each get and
        /// set, so no cursor position carries over between calls.
        /// </summary>
        public ushort Version {
			get {
				BufferPointer position = BufferPointer.Add(ref this.buffer, 0);
				ShortCursor cursor = ShortCursor.FromBuffer(ref position);
				ushort result = ShortCursor.ToReader(ref cursor).Read();
				return result;
			}
			set {
				BufferPointer position = BufferPointer.Add(ref this.buffer, 0);
				ShortCursor cursor = ShortCursor.FromBuffer(ref position);
				ShortCursor.ToReader(ref cursor).Write(value);
			}
        }

        /// <summary>
        /// Returns a cursor positioned at offset 2, just past Version. Only a getter exists, and
        /// the cursor is rebuilt on every call.
        /// </summary>
        public ShortCursor Payload {
			get {
				BufferPointer position = BufferPointer.Add(ref this.buffer, 2);
				ShortCursor cursor = ShortCursor.FromBuffer(ref position);
				return cursor;
			}
        }

        /// <summary>
        /// Takes the other page's pointer value rather than its bytes, so both Page objects then
        /// address the same location.
        /// </summary>
        public Page(Page other)
		{
			ref BufferPointer target = ref this.buffer;
			target = other.buffer;
		}

		/// <summary>
		/// Wraps memory owned elsewhere. Nothing here checks that 512 bytes are reachable from
		/// source.
		/// </summary>
		public Page(BufferPointer source)
		{
			this.buffer = source;
		}

		/// <summary>
		/// Allocates a new 512-byte array, zero-filled as every new C# byte array is, and points at
		/// its offset 0. This is the only Page constructor that creates its own storage.
		/// </summary>
		public Page()
		{
			BufferPointer storage = new BufferPointer((MemoryStore)(new ByteArrayMemory(new byte[(int)Page.PageSize()])), 0);
			this.buffer = storage;
		}

		/// <summary>
		/// Returns the same object reference. No bytes are copied, so a change made through either
		/// name is seen through both. For a byte copy, build a default Page and call CopyFrom.
		/// </summary>
		[SpecialName]
		public static Page CopyOf(Page page)
		{
			Page copy = page;
			return copy;
		}

		/// <summary>
		/// Exposes the page start as a BytePointer, the form CopyFromBytes takes as its source.
		/// </summary>
		public static implicit operator BytePointer(Page page)
		{
			BytePointer bytes = BufferPointer.ToBytePointer(ref page.buffer);
			return bytes;
		}

		/// <summary>
		/// Hands back the stored pointer itself, letting a Page be passed where a BufferPointer is
		/// expected.
		/// </summary>
		public static implicit operator BufferPointer(Page page)
		{
			BufferPointer result = page.buffer;
			return result;
		}

		/// <summary>
		/// Overwrites exactly PageSize() = 512 bytes at this page's location with the bytes
		/// starting at source, then returns this so calls can chain. Record5.SetPage uses it to
		/// fill a record's page area.
		/// </summary>
		[SpecialName]
		public Page CopyFrom(Page source)
		{
			BytePointer bytes = BufferPointer.ToBytePointer(ref source.buffer);
			BufferPointer.CopyFromBytes(ref bytes, ref this.buffer, (int)Page.PageSize());
			Page self = this;
			return self;
		}

		/// <summary>
		/// Fixed at 512. Used by the default constructor and CopyFrom, and equal to Record5's 518
		/// bytes minus the 6 bytes of Kind and Length in front of the page.
		/// </summary>
		public static uint PageSize()
		{
			uint size = 512u;
			return size;
		}
	}

    /// <summary>
    /// Read-only window over consecutive 518-byte Record5 elements, anchored at the record held in
    /// target.
    /// </summary>
    internal struct PageView
    {
        /// <summary>
        /// First element of the run. The indexer measures every offset from target.data.
        /// </summary>
        public Record5 target;

        /// <summary>
        /// Turns the byte pointer into a BufferPointer and wraps it in a Record5 that aliases those
        /// bytes.
        /// </summary>
        public PageView(BytePointer bytes)
		{
			BufferPointer start = BufferPointer.FromBytePointer(ref bytes);
			this.target = new Record5(start);
		}

		public PageView(BufferPointer start)
		{
			this.target = new Record5(start);
		}

		public PageView(Record5 record)
		{
			this.target = record;
		}

		/// <summary>
		/// Takes the span's Record5 object itself, so the view and the span share one record
		/// instance.
		/// </summary>
		[SpecialName]
		public static PageView FromSpan(PageSpan span)
		{
			PageView view = new PageView(span.RecordOf());
			PageView result = view;
			return result;
		}

		[SpecialName]
		public static PageView FromRecord(Record5 record)
		{
			PageView view = new PageView(record);
			PageView result = view;
			return result;
		}

		[SpecialName]
		public static PageView FromBytes(BytePointer bytes)
		{
			BufferPointer start = BufferPointer.FromBytePointer(ref bytes);
			PageView view = new PageView(start);
			PageView result = view;
			return result;
		}

		/// <summary>
		/// Goes through a PageSpan built on start. The result is the same as new PageView(start): a
		/// Record5 aliasing start.
		/// </summary>
		[SpecialName]
		public static PageView FromBuffer(BufferPointer start)
		{
			PageSpan span = new PageSpan(start);
			PageView view = PageView.FromSpan(span);
			return view;
		}

		/// <summary>
		/// Relies on Record5's implicit conversion to BytePointer.
		/// </summary>
		[SpecialName]
		public static BytePointer ToBytes(PageView view)
		{
			BytePointer bytes = view.target;
			return bytes;
		}

		[SpecialName]
		public Record5 GetRecord()
		{
			Record5 record = this.target;
			return record;
		}

		/// <summary>
		/// Compares the BufferPointer values of both targets with BufferPointer.AreEqual. Unlike
		/// PageSpan.IsEqual there is no null branch, so both targets go through Record5's implicit
		/// conversion, which reads their data field.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		[SpecialName]
		public static bool IsEqual(PageView left, PageView right)
		{
			BufferPointer rightBuffer = right.target;
			BufferPointer leftBuffer = left.target;
			bool equal = BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
			return equal;
		}

		/// <summary>
		/// Inverse of IsEqual: the flag is 1 only when IsEqual returns false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		[SpecialName]
		public static bool IsNotEqual(PageView left, PageView right)
		{
			int flag;
			if (!PageView.IsEqual(left, right))
			{
				flag = 1;
			}
			else
			{
				flag = 0;
			}
			bool notEqual = flag != 0;
			return notEqual;
		}

		[SpecialName]
		public static Record5 ToRecord(PageView view)
		{
			Record5 record = view.target;
			return record;
		}

        /// <summary>
        /// Element i starts RecordSize() × i bytes past target.data. For example, index 3 gives 518
        /// × 3 = 1554, and index −1 gives −518. The returned Record5 aliases that location, so
        /// setting its Kind writes into the run. The result is passed through
        /// ByteSearch.PassThrough and cast back.
        /// </summary>
        [IndexerName("Record")]
        public Record5 this[int index]
		{
			get
			{
				Record5 record = new Record5(BufferPointer.Add(ref this.target.data, (int)Record5.RecordSize() * index));
				Record5 result = (Record5)ByteSearch.PassThrough(record);
				return result;
			}
		}
	}

    /// <summary>
    /// Counterpart of PageView with a private record, null-aware equality and an indexer that can
    /// overwrite an element.
    /// </summary>
    internal struct PageSpan
    {
        private Record5 record;

        public PageSpan(BufferPointer start)
		{
			this.record = new Record5(start);
		}

		public PageSpan(Record5 record)
		{
			this.record = record;
		}

		/// <summary>
		/// Keeps the given Record5 instance without copying it.
		/// </summary>
		[SpecialName]
		public static PageSpan FromRecord(Record5 record)
		{
			PageSpan span = new PageSpan(record);
			PageSpan result = span;
			return result;
		}

		[SpecialName]
		public static PageSpan FromBuffer(BufferPointer start)
		{
			PageSpan span = new PageSpan(start);
			PageSpan result = span;
			return result;
		}

		/// <summary>
		/// Converts through Record5's implicit operator. IsEqual calls it only for a side whose
		/// record is not null.
		/// </summary>
		[SpecialName]
		public static BufferPointer ToBuffer(PageSpan span)
		{
			BufferPointer result = span.record;
			return result;
		}

		/// <summary>
		/// Returns the held record. RecordOf and ExtractRecord return the same object.
		/// </summary>
		[SpecialName]
		public Record5 GetRecord()
		{
			Record5 result = this.record;
			return result;
		}

		[SpecialName]
		public Record5 RecordOf()
		{
			Record5 result = this.record;
			return result;
		}

		/// <summary>
		/// Two null records are equal. If only one side is null, the other side's pointer is
		/// compared with BufferPointer.FromValue(null), so a span with a record equals a
		/// null-record span only when AreEqual accepts that pairing. Otherwise the two record
		/// pointers are compared with AreEqual.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		[SpecialName]
		public static bool IsEqual(PageSpan left, PageSpan right)
		{
			bool equal;
			if (left.record == null && right.record == null)
			{
				equal = true;
			}
			else if (left.record == null)
			{
				BufferPointer rightBuffer = PageSpan.ToBuffer(right);
				BufferPointer empty = BufferPointer.FromValue((ValueType)null);
				equal = BufferPointer.AreEqual(ref empty, ref rightBuffer);
			}
			else if (right.record == null)
			{
				BufferPointer empty = BufferPointer.FromValue((ValueType)null);
				BufferPointer leftBuffer = PageSpan.ToBuffer(left);
				equal = BufferPointer.AreEqual(ref leftBuffer, ref empty);
			}
			else
			{
				BufferPointer rightBuffer = PageSpan.ToBuffer(right);
				BufferPointer leftBuffer = PageSpan.ToBuffer(left);
				equal = BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
			}
			return equal;
		}

		/// <summary>
		/// True exactly when IsEqual is false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		[SpecialName]
		public static bool IsNotEqual(PageSpan left, PageSpan right)
		{
			int flag;
			if (!PageSpan.IsEqual(left, right))
			{
				flag = 1;
			}
			else
			{
				flag = 0;
			}
			bool notEqual = flag != 0;
			return notEqual;
		}

		[SpecialName]
		public static Record5 ExtractRecord(PageSpan span)
		{
			Record5 result = span.record;
			return result;
		}

        /// <summary>
        /// Element i lies at offset 518 × i from the held record's data. The getter returns an
        /// aliasing Record5, and the setter copies bytes in.
        /// </summary>
        [IndexerName("Record")]
        public Record5 this[int index]
		{
			get
			{
				Record5 item = new Record5(BufferPointer.Add(ref this.record.data, (int)Record5.RecordSize() * index));
				Record5 result = (Record5)ByteSearch.PassThrough(item);
				return result;
			}
			set
			{
				// Copies 518 bytes from value.data into element i. For example, index 2 overwrites
				// bytes 1036 through 1553 of the run. The value must reach 518 bytes; a default
				// Record5 always does.
				BufferPointer position = BufferPointer.Add(ref this.record.data, (int)Record5.RecordSize() * index);
				BytePointer bytes = BufferPointer.ToBytePointer(ref value.data);
				BufferPointer.CopyFromBytes(ref bytes, ref position, (int)Record5.RecordSize());
			}
		}
	}

    /// <summary>
    /// A 518-byte record: Kind at offset 0 (2 bytes), Length at offset 2 (4 bytes), and a full Page
    /// at offset 6 (512 bytes), so 2 + 4 + 512 = 518.
    /// </summary>
    internal class Record5
    {
        /// <summary>
        /// Start of the record. Kind, Length and the page offset are all measured from here.
        /// </summary>
        public BufferPointer data;

        /// <summary>
        /// 16-bit value at offset 0, read or written through a fresh ShortCursor on every access.
        /// </summary>
        public ushort Kind {
			get {
				BufferPointer position = BufferPointer.Add(ref this.data, 0);
				ShortCursor cursor = ShortCursor.FromBuffer(ref position);
				ushort result = ShortCursor.ToReader(ref cursor).Read();
				return result;
			}
			set {
				BufferPointer position = BufferPointer.Add(ref this.data, 0);
				ShortCursor cursor = ShortCursor.FromBuffer(ref position);
				ShortCursor.ToReader(ref cursor).Write(value);
			}
        }

        /// <summary>
        /// 32-bit value at offsets 2 to 5, reached through UIntPointer. Nothing in this code ties
        /// it to the page contents.
        /// </summary>
        public uint Length {
			get {
				BufferPointer position = BufferPointer.Add(ref this.data, 2);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref position);
				uint result = UIntPointer.ToUIntReader(ref cursor).ReadUInt();
				return result;
			}
			set {
				BufferPointer position = BufferPointer.Add(ref this.data, 2);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref position);
				UIntPointer.ToUIntReader(ref cursor).WriteUInt(value);
			}
        }

        /// <summary>
        /// Replaces the caller's page reference with a new Page aliasing offset 6. Writes through
        /// that Page change this record, and the caller's previous Page object is dropped rather
        /// than filled.
        /// </summary>
        [SpecialName]
        public void GetPage(ref Page page)
		{
			BufferPointer position = BufferPointer.Add(ref this.data, 6);
			page = new Page(position);
		}

		/// <summary>
		/// Copies 512 bytes from page into offsets 6 to 517 through a temporary Page that aliases
		/// that area. Kind and Length are left untouched.
		/// </summary>
		[SpecialName]
		public void SetPage(Page page)
		{
			BufferPointer position = BufferPointer.Add(ref this.data, 6);
			Page target = new Page(position);
			target.CopyFrom(page);
		}

		/// <summary>
		/// Shares the other record's pointer value, so both objects read and write the same bytes.
		/// </summary>
		public Record5(Record5 other)
		{
			ref BufferPointer target = ref this.data;
			target = other.data;
		}

		/// <summary>
		/// Wraps caller-owned memory without checking that 518 bytes are reachable.
		/// </summary>
		public Record5(BufferPointer source)
		{
			this.data = source;
		}

		/// <summary>
		/// Allocates its own zero-filled 518-byte array.
		/// </summary>
		public Record5()
		{
			BufferPointer storage = new BufferPointer((MemoryStore)(new ByteArrayMemory(new byte[(int)Record5.RecordSize()])), 0);
			this.data = storage;
		}

		/// <summary>
		/// Returns the same reference. Use CopyFrom for a byte copy.
		/// </summary>
		[SpecialName]
		public static Record5 Duplicate(Record5 record)
		{
			Record5 copy = record;
			return copy;
		}

		/// <summary>
		/// Gives the record start as a BytePointer, for use as a copy source.
		/// </summary>
		public static implicit operator BytePointer(Record5 record)
		{
			BytePointer bytes = BufferPointer.ToBytePointer(ref record.data);
			return bytes;
		}

		public static implicit operator BufferPointer(Record5 record)
		{
			BufferPointer result = record.data;
			return result;
		}

		/// <summary>
		/// Overwrites 518 bytes here with those at source: the header fields and the embedded page
		/// together.
		/// </summary>
		[SpecialName]
		public Record5 CopyFrom(Record5 source)
		{
			BytePointer bytes = BufferPointer.ToBytePointer(ref source.data);
			BufferPointer.CopyFromBytes(ref bytes, ref this.data, (int)Record5.RecordSize());
			Record5 self = this;
			return self;
		}

		/// <summary>
		/// 518, the sum of the 6 field bytes and PageSize().
		/// </summary>
		public static uint RecordSize()
		{
			uint size = 518u;
			return size;
		}
	}

    /// <summary>
    /// Read-only window over consecutive 2-byte Slot3 elements, following the same pattern as
    /// PageView.
    /// </summary>
    internal struct RecordView3
    {
        public Slot3 target;

        public RecordView3(BytePointer bytes)
		{
			BufferPointer start = BufferPointer.FromBytePointer(ref bytes);
			this.target = new Slot3(start);
		}

		public RecordView3(BufferPointer start)
		{
			this.target = new Slot3(start);
		}

		public RecordView3(Slot3 slot)
		{
			this.target = slot;
		}

		/// <summary>
		/// Shares the span's Slot3 instance rather than copying it.
		/// </summary>
		[SpecialName]
		public static RecordView3 FromSpan(RecordSpan2 span)
		{
			RecordView3 view = new RecordView3(span.SlotOf());
			RecordView3 result = view;
			return result;
		}

		[SpecialName]
		public static RecordView3 FromSlot(Slot3 slot)
		{
			RecordView3 view = new RecordView3(slot);
			RecordView3 result = view;
			return result;
		}

		[SpecialName]
		public static RecordView3 FromBytes(BytePointer bytes)
		{
			BufferPointer start = BufferPointer.FromBytePointer(ref bytes);
			RecordView3 view = new RecordView3(start);
			RecordView3 result = view;
			return result;
		}

		/// <summary>
		/// Routes through RecordSpan2 and gives the same result as new RecordView3(start).
		/// </summary>
		[SpecialName]
		public static RecordView3 FromBuffer(BufferPointer start)
		{
			RecordSpan2 span = new RecordSpan2(start);
			RecordView3 view = RecordView3.FromSpan(span);
			return view;
		}

		[SpecialName]
		public static BytePointer ToBytes(RecordView3 view)
		{
			BytePointer bytes = view.target;
			return bytes;
		}

		[SpecialName]
		public Slot3 GetSlot()
		{
			Slot3 slot = this.target;
			return slot;
		}

		/// <summary>
		/// Compares the BufferPointers of both slots. There is no null branch, so each target goes
		/// through Slot3's implicit conversion.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		[SpecialName]
		public static bool IsEqual(RecordView3 left, RecordView3 right)
		{
			BufferPointer rightBuffer = right.target;
			BufferPointer leftBuffer = left.target;
			bool equal = BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
			return equal;
		}

		/// <summary>
		/// True exactly when IsEqual is false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		[SpecialName]
		public static bool IsNotEqual(RecordView3 left, RecordView3 right)
		{
			int flag;
			if (!RecordView3.IsEqual(left, right))
			{
				flag = 1;
			}
			else
			{
				flag = 0;
			}
			bool notEqual = flag != 0;
			return notEqual;
		}

		[SpecialName]
		public static Slot3 ToSlot(RecordView3 view)
		{
			Slot3 slot = view.target;
			return slot;
		}

        /// <summary>
        /// Slot i starts 2 × i bytes past target.data. For example, index 5 begins at byte 10. The
        /// returned Slot3 aliases that location.
        /// </summary>
        [IndexerName("Slot")]
        public Slot3 this[int index]
		{
			get
			{
				Slot3 slot = new Slot3(BufferPointer.Add(ref this.target.data, (int)Slot3.SlotSize() * index));
				Slot3 result = (Slot3)ByteSearch.PassThrough(slot);
				return result;
			}
		}
	}

    /// <summary>
    /// Span over 2-byte slots with null-aware equality and a copying setter.
    /// </summary>
    internal struct RecordSpan2
    {
        private Slot3 slot;

        public RecordSpan2(BufferPointer start)
		{
			this.slot = new Slot3(start);
		}

		public RecordSpan2(Slot3 slot)
		{
			this.slot = slot;
		}

		[SpecialName]
		public static RecordSpan2 FromSlot(Slot3 slot)
		{
			RecordSpan2 span = new RecordSpan2(slot);
			RecordSpan2 result = span;
			return result;
		}

		[SpecialName]
		public static RecordSpan2 FromBuffer(BufferPointer start)
		{
			RecordSpan2 span = new RecordSpan2(start);
			RecordSpan2 result = span;
			return result;
		}

		/// <summary>
		/// Uses Slot3's implicit conversion. IsEqual calls it only for a non-null side.
		/// </summary>
		[SpecialName]
		public static BufferPointer ToBuffer(RecordSpan2 span)
		{
			BufferPointer result = span.slot;
			return result;
		}

		[SpecialName]
		public Slot3 GetSlot()
		{
			Slot3 result = this.slot;
			return result;
		}

		[SpecialName]
		public Slot3 SlotOf()
		{
			Slot3 result = this.slot;
			return result;
		}

		/// <summary>
		/// Same rules as PageSpan.IsEqual: both null gives true, one null compares the other side
		/// against BufferPointer.FromValue(null), and two present slots compare their pointers.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		[SpecialName]
		public static bool IsEqual(RecordSpan2 left, RecordSpan2 right)
		{
			bool equal;
			if (left.slot == null && right.slot == null)
			{
				equal = true;
			}
			else if (left.slot == null)
			{
				BufferPointer rightBuffer = RecordSpan2.ToBuffer(right);
				BufferPointer empty = BufferPointer.FromValue((ValueType)null);
				equal = BufferPointer.AreEqual(ref empty, ref rightBuffer);
			}
			else if (right.slot == null)
			{
				BufferPointer empty = BufferPointer.FromValue((ValueType)null);
				BufferPointer leftBuffer = RecordSpan2.ToBuffer(left);
				equal = BufferPointer.AreEqual(ref leftBuffer, ref empty);
			}
			else
			{
				BufferPointer rightBuffer = RecordSpan2.ToBuffer(right);
				BufferPointer leftBuffer = RecordSpan2.ToBuffer(left);
				equal = BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
			}
			return equal;
		}

		/// <summary>
		/// True exactly when IsEqual is false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		[SpecialName]
		public static bool IsNotEqual(RecordSpan2 left, RecordSpan2 right)
		{
			int flag;
			if (!RecordSpan2.IsEqual(left, right))
			{
				flag = 1;
			}
			else
			{
				flag = 0;
			}
			bool notEqual = flag != 0;
			return notEqual;
		}

		[SpecialName]
		public static Slot3 ExtractSlot(RecordSpan2 span)
		{
			Slot3 result = span.slot;
			return result;
		}

        /// <summary>
        /// The getter aliases slot i at offset 2 × i.
        /// </summary>
        [IndexerName("Slot")]
        public Slot3 this[int index]
		{
			get
			{
				Slot3 item = new Slot3(BufferPointer.Add(ref this.slot.data, (int)Slot3.SlotSize() * index));
				Slot3 result = (Slot3)ByteSearch.PassThrough(item);
				return result;
			}
			set
			{
				// Copies the 2 bytes of value into slot i. For example, index 4 overwrites bytes 8
				// and 9.
				BufferPointer position = BufferPointer.Add(ref this.slot.data, (int)Slot3.SlotSize() * index);
				BytePointer bytes = BufferPointer.ToBytePointer(ref value.data);
				BufferPointer.CopyFromBytes(ref bytes, ref position, (int)Slot3.SlotSize());
			}
		}
	}

    internal partial class Slot3
    {
        /// <summary>
        /// Start of a 2-byte slot. Tag covers all of it.
        /// </summary>
        public BufferPointer data;

        /// <summary>
        /// The slot's only field, read and written at offset 0 through a fresh ShortCursor.
        /// </summary>
        public ushort Tag {
			get {
				BufferPointer position = BufferPointer.Add(ref this.data, 0);
				ShortCursor cursor = ShortCursor.FromBuffer(ref position);
				ushort result = ShortCursor.ToReader(ref cursor).Read();
				return result;
			}
			set {
				BufferPointer position = BufferPointer.Add(ref this.data, 0);
				ShortCursor cursor = ShortCursor.FromBuffer(ref position);
				ShortCursor.ToReader(ref cursor).Write(value);
			}
        }

        /// <summary>
        /// Shares the other slot's pointer value instead of copying its bytes.
        /// </summary>
        public Slot3(Slot3 other)
		{
			ref BufferPointer target = ref this.data;
			target = other.data;
		}

		public Slot3(BufferPointer source)
		{
			this.data = source;
		}

		/// <summary>
		/// Allocates its own zero-filled 2-byte array.
		/// </summary>
		public Slot3()
		{
			BufferPointer storage = new BufferPointer((MemoryStore)(new ByteArrayMemory(new byte[(int)Slot3.SlotSize()])), 0);
			this.data = storage;
		}

		/// <summary>
		/// Returns the same reference, not a byte copy.
		/// </summary>
		[SpecialName]
		public static Slot3 CopyOf(Slot3 slot)
		{
			Slot3 copy = slot;
			return copy;
		}

		/// <summary>
		/// One slot is a single 16-bit value.
		/// </summary>
		public static uint SlotSize()
		{
			return 2u;
		}

		/// <summary>
		/// Same result as the implicit BufferPointer conversion, offered as a named static call.
		/// </summary>
		public static BufferPointer ToBuffer(Slot3 slot)
		{
			BufferPointer result = slot.data;
			return result;
		}

		public static implicit operator BytePointer(Slot3 slot)
		{
			BytePointer bytes = BufferPointer.ToBytePointer(ref slot.data);
			return bytes;
		}

		public static implicit operator BufferPointer(Slot3 slot)
		{
			BufferPointer result = slot.data;
			return result;
		}

		/// <summary>
		/// Overwrites this slot's 2 bytes with those at source and returns this.
		/// </summary>
		[SpecialName]
		public Slot3 CopyFrom(Slot3 source)
		{
			BytePointer bytes = BufferPointer.ToBytePointer(ref source.data);
			BufferPointer.CopyFromBytes(ref bytes, ref this.data, (int)Slot3.SlotSize());
			Slot3 self = this;
			return self;
		}
	}

    /// <summary>
    /// Read-only window over consecutive 88-byte Header2 elements. It indexes through the header's
    /// buffer field.
    /// </summary>
    internal struct SlotView
    {
        public Header2 target;

        public SlotView(BytePointer bytes)
		{
			BufferPointer start = BufferPointer.FromBytePointer(ref bytes);
			this.target = new Header2(start);
		}

		public SlotView(BufferPointer start)
		{
			this.target = new Header2(start);
		}

		public SlotView(Header2 header)
		{
			this.target = header;
		}

		/// <summary>
		/// Shares the span's Header2 instance.
		/// </summary>
		[SpecialName]
		public static SlotView FromSpan(SlotSpan span)
		{
			SlotView view = new SlotView(span.HeaderOf());
			SlotView result = view;
			return result;
		}

		[SpecialName]
		public static SlotView FromHeader(Header2 header)
		{
			SlotView view = new SlotView(header);
			SlotView result = view;
			return result;
		}

		[SpecialName]
		public static SlotView FromBytes(BytePointer bytes)
		{
			BufferPointer start = BufferPointer.FromBytePointer(ref bytes);
			SlotView view = new SlotView(start);
			SlotView result = view;
			return result;
		}

		/// <summary>
		/// Routes through SlotSpan and gives the same result as new SlotView(start).
		/// </summary>
		[SpecialName]
		public static SlotView FromBuffer(BufferPointer start)
		{
			SlotSpan span = new SlotSpan(start);
			SlotView view = SlotView.FromSpan(span);
			return view;
		}

		[SpecialName]
		public static BytePointer ToBytes(SlotView view)
		{
			BytePointer bytes = view.target;
			return bytes;
		}

		[SpecialName]
		public Header2 GetHeader()
		{
			Header2 header = this.target;
			return header;
		}

		/// <summary>
		/// Compares the two headers' BufferPointers through Header2's implicit conversion. No null
		/// case is handled here.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		[SpecialName]
		public static bool IsEqual(SlotView left, SlotView right)
		{
			BufferPointer rightBuffer = right.target;
			BufferPointer leftBuffer = left.target;
			bool equal = BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
			return equal;
		}

		/// <summary>
		/// True exactly when IsEqual is false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		[SpecialName]
		public static bool IsNotEqual(SlotView left, SlotView right)
		{
			int flag;
			if (!SlotView.IsEqual(left, right))
			{
				flag = 1;
			}
			else
			{
				flag = 0;
			}
			bool notEqual = flag != 0;
			return notEqual;
		}

		[SpecialName]
		public static Header2 ToHeader(SlotView view)
		{
			Header2 header = view.target;
			return header;
		}

        /// <summary>
        /// Header i starts 88 × i bytes past target.buffer. For example, index 2 begins at byte
        /// 176. The result aliases that location.
        /// </summary>
        [IndexerName("Header")]
        public Header2 this[int index]
		{
			get
			{
				Header2 header = new Header2(BufferPointer.Add(ref this.target.buffer, (int)Header2.HeaderSize() * index));
				Header2 result = (Header2)ByteSearch.PassThrough(header);
				return result;
			}
		}
	}

    /// <summary>
    /// Span over 88-byte headers with null-aware equality and a copying setter.
    /// </summary>
    internal struct SlotSpan
    {
        private Header2 header;

        public SlotSpan(BufferPointer start)
		{
			this.header = new Header2(start);
		}

		public SlotSpan(Header2 header)
		{
			this.header = header;
		}

		[SpecialName]
		public static SlotSpan FromHeader(Header2 header)
		{
			SlotSpan span = new SlotSpan(header);
			SlotSpan result = span;
			return result;
		}

		[SpecialName]
		public static SlotSpan FromBuffer(BufferPointer start)
		{
			SlotSpan span = new SlotSpan(start);
			SlotSpan result = span;
			return result;
		}

		/// <summary>
		/// Uses Header2's implicit conversion. IsEqual calls it only for a non-null side.
		/// </summary>
		[SpecialName]
		public static BufferPointer ToBuffer(SlotSpan span)
		{
			BufferPointer result = span.header;
			return result;
		}

		[SpecialName]
		public Header2 GetHeader()
		{
			Header2 result = this.header;
			return result;
		}

		[SpecialName]
		public Header2 HeaderOf()
		{
			Header2 result = this.header;
			return result;
		}

		/// <summary>
		/// Both null gives true. One null compares the other side's pointer with
		/// BufferPointer.FromValue(null). Otherwise the two pointers are compared.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		[SpecialName]
		public static bool IsEqual(SlotSpan left, SlotSpan right)
		{
			bool equal;
			if (left.header == null && right.header == null)
			{
				equal = true;
			}
			else if (left.header == null)
			{
				BufferPointer rightBuffer = SlotSpan.ToBuffer(right);
				BufferPointer empty = BufferPointer.FromValue((ValueType)null);
				equal = BufferPointer.AreEqual(ref empty, ref rightBuffer);
			}
			else if (right.header == null)
			{
				BufferPointer empty = BufferPointer.FromValue((ValueType)null);
				BufferPointer leftBuffer = SlotSpan.ToBuffer(left);
				equal = BufferPointer.AreEqual(ref leftBuffer, ref empty);
			}
			else
			{
				BufferPointer rightBuffer = SlotSpan.ToBuffer(right);
				BufferPointer leftBuffer = SlotSpan.ToBuffer(left);
				equal = BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
			}
			return equal;
		}

		/// <summary>
		/// True exactly when IsEqual is false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		[SpecialName]
		public static bool IsNotEqual(SlotSpan left, SlotSpan right)
		{
			int flag;
			if (!SlotSpan.IsEqual(left, right))
			{
				flag = 1;
			}
			else
			{
				flag = 0;
			}
			bool notEqual = flag != 0;
			return notEqual;
		}

		[SpecialName]
		public static Header2 ExtractHeader(SlotSpan span)
		{
			Header2 result = span.header;
			return result;
		}

        /// <summary>
        /// The getter aliases header i at offset 88 × i from the held header.
        /// </summary>
        [IndexerName("Header")]
        public Header2 this[int index]
		{
			get
			{
				Header2 item = new Header2(BufferPointer.Add(ref this.header.buffer, (int)Header2.HeaderSize() * index));
				Header2 result = (Header2)ByteSearch.PassThrough(item);
				return result;
			}
			set
			{
				// Copies 88 bytes from value.buffer into header i. For example, index 1 overwrites
				// bytes 88 through 175.
				BufferPointer position = BufferPointer.Add(ref this.header.buffer, (int)Header2.HeaderSize() * index);
				BytePointer bytes = BufferPointer.ToBytePointer(ref value.buffer);
				BufferPointer.CopyFromBytes(ref bytes, ref position, (int)Header2.HeaderSize());
			}
		}
	}

    /// <summary>
    /// An 88-byte header. Magic and Count take 2 bytes each at offsets 0 and 2, and eight 32-bit
    /// fields follow from offset 4 to 31. Three raw 16-byte areas sit at offsets 32, 48 and 64,
    /// then Weight and Score at 80 and 84 end the header at 88.
    /// </summary>
    internal class Header2
    {
        /// <summary>
        /// Start of the header. Every property offset is added to it.
        /// </summary>
        public BufferPointer buffer;

        /// <summary>
        /// 16-bit field at offset 0.
        /// </summary>
        public ushort Magic {
			get {
				BufferPointer position = BufferPointer.Add(ref this.buffer, 0);
				ShortCursor cursor = ShortCursor.FromBuffer(ref position);
				ushort result = ShortCursor.ToReader(ref cursor).Read();
				return result;
			}
			set {
				BufferPointer position = BufferPointer.Add(ref this.buffer, 0);
				ShortCursor cursor = ShortCursor.FromBuffer(ref position);
				ShortCursor.ToReader(ref cursor).Write(value);
			}
        }

        /// <summary>
        /// 16-bit field at offset 2. The View and Span indexers do not read it.
        /// </summary>
        public ushort Count {
			get {
				BufferPointer position = BufferPointer.Add(ref this.buffer, 2);
				ShortCursor cursor = ShortCursor.FromBuffer(ref position);
				ushort result = ShortCursor.ToReader(ref cursor).Read();
				return result;
			}
			set {
				BufferPointer position = BufferPointer.Add(ref this.buffer, 2);
				ShortCursor cursor = ShortCursor.FromBuffer(ref position);
				ShortCursor.ToReader(ref cursor).Write(value);
			}
        }

        /// <summary>
        /// First of the 4-byte fields, which sit back to back at offsets 4, 8, 12, 16, 20, 24 and
        /// 28. Each is reached through a new UIntPointer on every access.
        /// </summary>
        public uint Checksum {
			get {
				BufferPointer position = BufferPointer.Add(ref this.buffer, 4);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref position);
				uint result = UIntPointer.ToUIntReader(ref cursor).ReadUInt();
				return result;
			}
			set {
				BufferPointer position = BufferPointer.Add(ref this.buffer, 4);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref position);
				UIntPointer.ToUIntReader(ref cursor).WriteUInt(value);
			}
        }

        public uint Timestamp {
			get {
				BufferPointer position = BufferPointer.Add(ref this.buffer, 8);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref position);
				uint result = UIntPointer.ToUIntReader(ref cursor).ReadUInt();
				return result;
			}
			set {
				BufferPointer position = BufferPointer.Add(ref this.buffer, 8);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref position);
				UIntPointer.ToUIntReader(ref cursor).WriteUInt(value);
			}
        }

        public uint Padding {
			get {
				BufferPointer position = BufferPointer.Add(ref this.buffer, 12);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref position);
				uint result = UIntPointer.ToUIntReader(ref cursor).ReadUInt();
				return result;
			}
			set {
				BufferPointer position = BufferPointer.Add(ref this.buffer, 12);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref position);
				UIntPointer.ToUIntReader(ref cursor).WriteUInt(value);
			}
        }

        public uint Flags {
			get {
				BufferPointer position = BufferPointer.Add(ref this.buffer, 16);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref position);
				uint result = UIntPointer.ToUIntReader(ref cursor).ReadUInt();
				return result;
			}
			set {
				BufferPointer position = BufferPointer.Add(ref this.buffer, 16);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref position);
				UIntPointer.ToUIntReader(ref cursor).WriteUInt(value);
			}
        }

        public uint Size {
			get {
				BufferPointer position = BufferPointer.Add(ref this.buffer, 20);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref position);
				uint result = UIntPointer.ToUIntReader(ref cursor).ReadUInt();
				return result;
			}
			set {
				BufferPointer position = BufferPointer.Add(ref this.buffer, 20);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref position);
				UIntPointer.ToUIntReader(ref cursor).WriteUInt(value);
			}
        }

        public uint Revision {
			get {
				BufferPointer position = BufferPointer.Add(ref this.buffer, 24);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref position);
				uint result = UIntPointer.ToUIntReader(ref cursor).ReadUInt();
				return result;
			}
			set {
				BufferPointer position = BufferPointer.Add(ref this.buffer, 24);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref position);
				UIntPointer.ToUIntReader(ref cursor).WriteUInt(value);
			}
        }

        public uint Crc {
			get {
				BufferPointer position = BufferPointer.Add(ref this.buffer, 28);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref position);
				uint result = UIntPointer.ToUIntReader(ref cursor).ReadUInt();
				return result;
			}
			set {
				BufferPointer position = BufferPointer.Add(ref this.buffer, 28);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref position);
				UIntPointer.ToUIntReader(ref cursor).WriteUInt(value);
			}
        }

        /// <summary>
        /// Returns a bare pointer to offset 32 with no length attached. The next area starts at 48,
        /// so 16 bytes belong here, and writing past them spills into DataBuffer.
        /// </summary>
        public BufferPointer NameBuffer {
			get {
				BufferPointer position = BufferPointer.Add(ref this.buffer, 32);
				return position;
			}
        }

        /// <summary>
        /// Pointer to offset 48. Its area runs 16 bytes, up to ExtraBuffer at 64.
        /// </summary>
        public BufferPointer DataBuffer {
			get {
				BufferPointer position = BufferPointer.Add(ref this.buffer, 48);
				return position;
			}
        }

        /// <summary>
        /// Pointer to offset 64. Its area runs 16 bytes, up to Weight at 80.
        /// </summary>
        public BufferPointer ExtraBuffer {
			get {
				BufferPointer position = BufferPointer.Add(ref this.buffer, 64);
				return position;
			}
        }

        /// <summary>
        /// 4-byte field at offsets 80 to 83.
        /// </summary>
        public uint Weight {
			get {
				BufferPointer position = BufferPointer.Add(ref this.buffer, 80);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref position);
				uint result = UIntPointer.ToUIntReader(ref cursor).ReadUInt();
				return result;
			}
			set {
				BufferPointer position = BufferPointer.Add(ref this.buffer, 80);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref position);
				UIntPointer.ToUIntReader(ref cursor).WriteUInt(value);
			}
        }

        /// <summary>
        /// Last field, at offsets 84 to 87. It ends exactly at HeaderSize() = 88.
        /// </summary>
        public uint Score {
			get {
				BufferPointer position = BufferPointer.Add(ref this.buffer, 84);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref position);
				uint result = UIntPointer.ToUIntReader(ref cursor).ReadUInt();
				return result;
			}
			set {
				BufferPointer position = BufferPointer.Add(ref this.buffer, 84);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref position);
				UIntPointer.ToUIntReader(ref cursor).WriteUInt(value);
			}
        }

        /// <summary>
        /// Shares the other header's pointer value, so both objects see the same bytes.
        /// </summary>
        public Header2(Header2 other)
		{
			ref BufferPointer target = ref this.buffer;
			target = other.buffer;
		}

		/// <summary>
		/// Wraps caller memory without checking that 88 bytes are reachable.
		/// </summary>
		public Header2(BufferPointer source)
		{
			this.buffer = source;
		}

		/// <summary>
		/// Allocates its own zero-filled 88-byte array.
		/// </summary>
		public Header2()
		{
			BufferPointer storage = new BufferPointer((MemoryStore)(new ByteArrayMemory(new byte[(int)Header2.HeaderSize()])), 0);
			this.buffer = storage;
		}

		/// <summary>
		/// Returns the same reference. No bytes are duplicated.
		/// </summary>
		[SpecialName]
		public static Header2 CopyOf(Header2 header)
		{
			Header2 copy = header;
			return copy;
		}

		public static implicit operator BytePointer(Header2 header)
		{
			BytePointer bytes = BufferPointer.ToBytePointer(ref header.buffer);
			return bytes;
		}

		public static implicit operator BufferPointer(Header2 header)
		{
			BufferPointer result = header.buffer;
			return result;
		}

		/// <summary>
		/// Overwrites all 88 bytes, including the three raw areas, from source and returns this.
		/// </summary>
		[SpecialName]
		public Header2 CopyFrom(Header2 source)
		{
			BytePointer bytes = BufferPointer.ToBytePointer(ref source.buffer);
			BufferPointer.CopyFromBytes(ref bytes, ref this.buffer, (int)Header2.HeaderSize());
			Header2 self = this;
			return self;
		}

		/// <summary>
		/// 88 bytes: 4 for Magic and Count, 28 for the seven uint fields, 48 for the three 16-byte
		/// areas and 8 for Weight and Score.
		/// </summary>
		public static uint HeaderSize()
		{
			uint size = 88u;
			return size;
		}
	}

    /// <summary>
    /// Read-only window over consecutive BufferView elements. Element size and position come from
    /// BufferView's own GetRecordSize and Data rather than a size defined in this file.
    /// </summary>
    internal struct EntryView
    {
        public BufferView target;

        public EntryView(BytePointer bytes)
		{
			BufferPointer start = BufferPointer.FromBytePointer(ref bytes);
			this.target = new BufferView(start);
		}

		public EntryView(BufferPointer start)
		{
			this.target = new BufferView(start);
		}

		public EntryView(BufferView entry)
		{
			this.target = entry;
		}

		/// <summary>
		/// Shares the span's BufferView instance.
		/// </summary>
		[SpecialName]
		public static EntryView FromSpan(EntrySpan2 span)
		{
			EntryView view = new EntryView(span.EntryOf());
			EntryView result = view;
			return result;
		}

		[SpecialName]
		public static EntryView FromEntry(BufferView entry)
		{
			EntryView view = new EntryView(entry);
			EntryView result = view;
			return result;
		}

		[SpecialName]
		public static EntryView FromBytes(BytePointer bytes)
		{
			BufferPointer start = BufferPointer.FromBytePointer(ref bytes);
			EntryView view = new EntryView(start);
			EntryView result = view;
			return result;
		}

		/// <summary>
		/// Routes through EntrySpan2 and gives the same result as new EntryView(start).
		/// </summary>
		[SpecialName]
		public static EntryView FromBuffer(BufferPointer start)
		{
			EntrySpan2 span = new EntrySpan2(start);
			EntryView view = EntryView.FromSpan(span);
			return view;
		}

		/// <summary>
		/// Uses BufferView.ToBytePointer rather than an implicit conversion, unlike the other
		/// views.
		/// </summary>
		[SpecialName]
		public static BytePointer ToBytes(EntryView view)
		{
			BytePointer bytes = BufferView.ToBytePointer(view.target);
			return bytes;
		}

		[SpecialName]
		public BufferView GetEntry()
		{
			BufferView entry = this.target;
			return entry;
		}

		/// <summary>
		/// Compares the pointers obtained through BufferView.GetBufferView. No null case is handled
		/// here.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		[SpecialName]
		public static bool IsEqual(EntryView left, EntryView right)
		{
			BufferPointer rightBuffer = BufferView.GetBufferView(right.target);
			BufferPointer leftBuffer = BufferView.GetBufferView(left.target);
			bool equal = BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
			return equal;
		}

		/// <summary>
		/// True exactly when IsEqual is false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		[SpecialName]
		public static bool IsNotEqual(EntryView left, EntryView right)
		{
			int flag;
			if (!EntryView.IsEqual(left, right))
			{
				flag = 1;
			}
			else
			{
				flag = 0;
			}
			bool notEqual = flag != 0;
			return notEqual;
		}

		[SpecialName]
		public static BufferView ToEntry(EntryView view)
		{
			BufferView entry = view.target;
			return entry;
		}

        /// <summary>
        /// Entry i starts BufferView.GetRecordSize() × i bytes past target.Data. The result aliases
        /// that location.
        /// </summary>
        [IndexerName("Entry")]
        public BufferView this[int index]
		{
			get
			{
				BufferView entry = new BufferView(BufferPointer.Add(ref this.target.Data, (int)BufferView.GetRecordSize() * index));
				BufferView result = (BufferView)ByteSearch.PassThrough(entry);
				return result;
			}
		}
	}

    /// <summary>
    /// Span over BufferView elements with null-aware equality and a copying setter.
    /// </summary>
    internal struct EntrySpan2
    {
        private BufferView entry;

        public EntrySpan2(BufferPointer start)
		{
			this.entry = new BufferView(start);
		}

		public EntrySpan2(BufferView entry)
		{
			this.entry = entry;
		}

		[SpecialName]
		public static EntrySpan2 FromEntry(BufferView entry)
		{
			EntrySpan2 span = new EntrySpan2(entry);
			EntrySpan2 result = span;
			return result;
		}

		[SpecialName]
		public static EntrySpan2 FromBuffer(BufferPointer start)
		{
			EntrySpan2 span = new EntrySpan2(start);
			EntrySpan2 result = span;
			return result;
		}

		/// <summary>
		/// Obtains the pointer through BufferView.GetBufferView. IsEqual calls it only for a
		/// non-null side.
		/// </summary>
		[SpecialName]
		public static BufferPointer ToBuffer(EntrySpan2 span)
		{
			BufferPointer result = BufferView.GetBufferView(span.entry);
			return result;
		}

		[SpecialName]
		public BufferView GetEntry()
		{
			BufferView result = this.entry;
			return result;
		}

		[SpecialName]
		public BufferView EntryOf()
		{
			BufferView result = this.entry;
			return result;
		}

		/// <summary>
		/// Both null gives true. One null compares the other side's pointer with
		/// BufferPointer.FromValue(null). Otherwise the two pointers are compared.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		[SpecialName]
		public static bool IsEqual(EntrySpan2 left, EntrySpan2 right)
		{
			bool equal;
			if (left.entry == null && right.entry == null)
			{
				equal = true;
			}
			else if (left.entry == null)
			{
				BufferPointer rightBuffer = EntrySpan2.ToBuffer(right);
				BufferPointer empty = BufferPointer.FromValue((ValueType)null);
				equal = BufferPointer.AreEqual(ref empty, ref rightBuffer);
			}
			else if (right.entry == null)
			{
				BufferPointer empty = BufferPointer.FromValue((ValueType)null);
				BufferPointer leftBuffer = EntrySpan2.ToBuffer(left);
				equal = BufferPointer.AreEqual(ref leftBuffer, ref empty);
			}
			else
			{
				BufferPointer rightBuffer = EntrySpan2.ToBuffer(right);
				BufferPointer leftBuffer = EntrySpan2.ToBuffer(left);
				equal = BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
			}
			return equal;
		}

		/// <summary>
		/// True exactly when IsEqual is false.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		[SpecialName]
		public static bool IsNotEqual(EntrySpan2 left, EntrySpan2 right)
		{
			int flag;
			if (!EntrySpan2.IsEqual(left, right))
			{
				flag = 1;
			}
			else
			{
				flag = 0;
			}
			bool notEqual = flag != 0;
			return notEqual;
		}

		[SpecialName]
		public static BufferView ExtractEntry(EntrySpan2 span)
		{
			BufferView result = span.entry;
			return result;
		}

        /// <summary>
        /// The getter aliases entry i, and the setter copies bytes in. Both use GetRecordSize() × i
        /// as the offset.
        /// </summary>
        [IndexerName("Entry")]
        public BufferView this[int index]
		{
			get
			{
				BufferView item = new BufferView(BufferPointer.Add(ref this.entry.Data, (int)BufferView.GetRecordSize() * index));
				BufferView result = (BufferView)ByteSearch.PassThrough(item);
				return result;
			}
			set
			{
				// Copies GetRecordSize() bytes from value.Data over entry i, so value must reach
				// at least that many bytes.
				BufferPointer position = BufferPointer.Add(ref this.entry.Data, (int)BufferView.GetRecordSize() * index);
				BytePointer bytes = BufferPointer.ToBytePointer(ref value.Data);
				BufferPointer.CopyFromBytes(ref bytes, ref position, (int)BufferView.GetRecordSize());
			}
		}
	}
}

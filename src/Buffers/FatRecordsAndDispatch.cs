/*
 * Maps fixed-size records onto shared byte buffers and routes per-kind read, release and transfer
 * calls through index-matched delegate tables. Each record class holds a single BufferPointer and
 * reads or writes every field at a fixed byte offset on each access, so edits land directly in the
 * underlying bytes. The copy constructors share those bytes, while CopyFrom duplicates RecordSize
 * bytes into the record's own buffer. The list and buffer structs treat their first DirectoryEntry
 * as the head of a run of 32-byte entries and reach entry n at n times RecordSize. IoDispatch
 * keeps three seven-slot tables, and slot i of each must expect the same kind of state object.
 */
namespace Buffers {
	using System;
	using System.Runtime.CompilerServices;
	using App.Bytes;

	/// <summary>
	/// Views a 32-byte record through Data. Each property builds a new pointer at its offset on
	/// every call, so no value is cached. A change made through another object sharing the same
	/// buffer shows up on the next read here.
	/// </summary>
	internal class BootSector {
		
		// Fields
		public BufferPointer Data;
		
		// Properties
		public BufferPointer Bytes {
	 		// Returns a pointer at offset 0, the same position as Data, so callers can walk the
	 		// raw bytes without going through the typed fields.
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 0);
				return pointer;
			}
		}
		
		/// <summary>
		/// Offsets 11, 12 and 13 are single bytes. The 16-bit words then start at 14 and sit back
		/// to back up to 26. A 32-bit value fills 28 to 31, so the typed fields end exactly at
		/// RecordSize 32.
		/// </summary>
		public byte Byte11 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 11);
				byte num = BufferPointer.ToReader(ref pointer).ReadByte();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 11);
				BufferPointer.ToReader(ref pointer).WriteByte(value);
				return;
			}
		}
		
		public byte Byte12 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 12);
				byte num = BufferPointer.ToReader(ref pointer).ReadByte();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 12);
				BufferPointer.ToReader(ref pointer).WriteByte(value);
				return;
			}
		}
		
		public byte Byte13 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 13);
				byte num = BufferPointer.ToReader(ref pointer).ReadByte();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 13);
				BufferPointer.ToReader(ref pointer).WriteByte(value);
				return;
			}
		}
		
		public ushort Word14 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 14);
				// 16-bit fields are read through a ShortCursor built over the offset pointer, and
				// the setter writes through the same cursor type, so reads and writes follow one
				// path.
				ShortCursor cursor = ShortCursor.FromBuffer(ref pointer);
				ushort num = ShortCursor.ToReader(ref cursor).Read();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 14);
				ShortCursor cursor = ShortCursor.FromBuffer(ref pointer);
				ShortCursor.ToReader(ref cursor).Write(value);
				return;
			}
		}
		
		public ushort Word16 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 16);
				ShortCursor cursor = ShortCursor.FromBuffer(ref pointer);
				ushort num = ShortCursor.ToReader(ref cursor).Read();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 16);
				ShortCursor cursor = ShortCursor.FromBuffer(ref pointer);
				ShortCursor.ToReader(ref cursor).Write(value);
				return;
			}
		}
		
		public ushort Word18 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 18);
				ShortCursor cursor = ShortCursor.FromBuffer(ref pointer);
				ushort num = ShortCursor.ToReader(ref cursor).Read();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 18);
				ShortCursor cursor = ShortCursor.FromBuffer(ref pointer);
				ShortCursor.ToReader(ref cursor).Write(value);
				return;
			}
		}
		
		public ushort Word20 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 20);
				ShortCursor cursor = ShortCursor.FromBuffer(ref pointer);
				ushort num = ShortCursor.ToReader(ref cursor).Read();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 20);
				ShortCursor cursor = ShortCursor.FromBuffer(ref pointer);
				ShortCursor.ToReader(ref cursor).Write(value);
				return;
			}
		}
		
		public ushort Word22 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 22);
				ShortCursor cursor = ShortCursor.FromBuffer(ref pointer);
				ushort num = ShortCursor.ToReader(ref cursor).Read();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 22);
				ShortCursor cursor = ShortCursor.FromBuffer(ref pointer);
				ShortCursor.ToReader(ref cursor).Write(value);
				return;
			}
		}
		
		public ushort Word24 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 24);
				ShortCursor cursor = ShortCursor.FromBuffer(ref pointer);
				ushort num = ShortCursor.ToReader(ref cursor).Read();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 24);
				ShortCursor cursor = ShortCursor.FromBuffer(ref pointer);
				ShortCursor.ToReader(ref cursor).Write(value);
				return;
			}
		}
		
		public ushort Word26 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 26);
				ShortCursor cursor = ShortCursor.FromBuffer(ref pointer);
				ushort num = ShortCursor.ToReader(ref cursor).Read();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 26);
				ShortCursor cursor = ShortCursor.FromBuffer(ref pointer);
				ShortCursor.ToReader(ref cursor).Write(value);
				return;
			}
		}
		
		/// <summary>
		/// This is the last field. Its 4 bytes at 28 end at byte 32, so RecordSize cannot drop
		/// below 32 without cutting it.
		/// </summary>
		public uint DWord28 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 28);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref pointer);
				uint num = UIntPointer.ToUIntReader(ref cursor).ReadUInt();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 28);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref pointer);
				UIntPointer.ToUIntReader(ref cursor).WriteUInt(value);
				return;
			}
		}
		
		// Methods
		public BootSector(BootSector source) {
			// Copies only the pointer, so both objects alias the same bytes and a write through
			// either is seen by both. Use CopyFrom when the content must be duplicated.
			ref BufferPointer target = ref this.Data;
			target = source.Data;
			return;
		}
		
		public BootSector(BufferPointer buffer) {
			// Wraps the given buffer without copying it. The buffer must offer at least 32 bytes
			// from its position, because DWord28 reads up to byte 31.
			this.Data = buffer;
			return;
		}
		
		public BootSector() {
			// Allocates a new zero-filled array of RecordSize bytes, so a record made this way
			// shares its bytes with nothing else until its pointer is handed out.
			BufferPointer buffer = new BufferPointer(new ByteArrayMemory(new byte[BootSector.RecordSize()]) as MemoryStore, 0);
			this.Data = buffer;
			return;
		}
		
		[SpecialName]
		public static BootSector Identity(BootSector bootSector) {
			// Returns the same reference unchanged; no bytes or fields are copied.
			BootSector result = bootSector;
			return result;
		}
		
		[SpecialName]
		public static BytePointer GetBytes(BootSector bootSector) {
			// Converts the record's pointer to a byte pointer at the same position for raw byte
			// access.
			BytePointer result = BufferPointer.ToBytePointer(ref bootSector.Data);
			return result;
		}
		
		[SpecialName]
		public static BufferPointer GetBuffer(BootSector bootSector) {
			BufferPointer result = bootSector.Data;
			return result;
		}
		
		[SpecialName]
		public BootSector CopyFrom(BootSector source) {
			BytePointer sourceBytes = BufferPointer.ToBytePointer(ref source.Data);
			// Copies exactly RecordSize bytes from source into this record's existing buffer, so
			// the two stay independent afterwards. Source must have 32 readable bytes. Returns
			// this so calls can be chained.
			BufferPointer.CopyFromBytes(ref sourceBytes, ref this.Data, (int)BootSector.RecordSize());
			BootSector result = this;
			return result;
		}
		
		/// <summary>
		/// One size drives both the default constructor's allocation and the CopyFrom length.
		/// Changing it changes both together, and it must stay at least 32 for DWord28.
		/// </summary>
		public static uint RecordSize() {
			uint size = 32;
			return size;
		}
	}

	internal partial struct DirectoryEntryList {
		
		// Fields
		public DirectoryEntry Records;
		
		// Methods
		public DirectoryEntryList(BytePointer bytes) {
			// Turns the byte pointer back into a buffer pointer, so the first entry wraps the same
			// memory the caller passed in.
			BufferPointer buffer = BufferPointer.FromBytePointer(ref bytes);
			this.Records = new DirectoryEntry(buffer);
			return;
		}
		
		public DirectoryEntryList(BufferPointer buffer) {
			this.Records = new DirectoryEntry(buffer);
			return;
		}
		
		public DirectoryEntryList(DirectoryEntry entry) {
			this.Records = entry;
			return;
		}
		
		[SpecialName]
		public static DirectoryEntryList From(DirectoryEntryBuffer entryBuffer) {
			// Takes the entry stored in the buffer struct, so the list and the buffer struct share
			// the same DirectoryEntry object.
			DirectoryEntryList list = new DirectoryEntryList(entryBuffer.GetEntry());
			DirectoryEntryList result = list;
			return result;
		}
		
		[SpecialName]
		public static DirectoryEntryList From(DirectoryEntry entry) {
			DirectoryEntryList list = new DirectoryEntryList(entry);
			DirectoryEntryList result = list;
			return result;
		}
		
		[SpecialName]
		public static DirectoryEntryList From(BytePointer bytes) {
			BufferPointer buffer = BufferPointer.FromBytePointer(ref bytes);
			DirectoryEntryList list = new DirectoryEntryList(buffer);
			DirectoryEntryList result = list;
			return result;
		}
		
		[SpecialName]
		public static DirectoryEntryList From(BufferPointer buffer) {
			// Goes through a DirectoryEntryBuffer and then takes its entry. The result wraps the
			// same position as the constructor that takes a BufferPointer directly.
			DirectoryEntryBuffer entryBuffer = new DirectoryEntryBuffer(buffer);
			DirectoryEntryList result = DirectoryEntryList.From(entryBuffer);
			return result;
		}
		
		[SpecialName]
		public static BytePointer ToBytes(DirectoryEntryList list) {
			// Converts the first entry's pointer, so the bytes start at entry 0 of the run.
			BytePointer result = DirectoryEntry.ToBytes(list.Records);
			return result;
		}
		
		[SpecialName]
		public DirectoryEntry GetRecords() {
			DirectoryEntry result = this.Records;
			return result;
		}
		
		/// <summary>
		/// Two lists are equal when both have no entry, or when their entries start at the same
		/// buffer position; a missing entry stands for a null pointer.
		/// </summary>
		[SpecialName]
		public static bool IsEqual(DirectoryEntryList leftList, DirectoryEntryList rightList) {
			// Both pointers are built before the null test. A side with no entry is stood in for
			// by BufferPointer.FromValue(null), so when only one side is empty, that null pointer
			// is compared with the other side's buffer position by AreEqual.
			BufferPointer left = (leftList.Records == null) ? BufferPointer.FromValue(null) : DirectoryEntry.ToBuffer(leftList.Records);
			BufferPointer right = (rightList.Records == null) ? BufferPointer.FromValue(null) : DirectoryEntry.ToBuffer(rightList.Records);
			// Two empty lists count as equal without calling AreEqual at all.
			if (leftList.Records == null && rightList.Records == null) {
				return true;
			}
			return BufferPointer.AreEqual(ref left, ref right);
		}
		
		[SpecialName]
		public static bool IsNotEqual(DirectoryEntryList left, DirectoryEntryList right) {
			int notEqual;

			// Negation of IsEqual through an int flag: the flag is 1 when IsEqual is false and 0
			// otherwise, and the result is the flag compared with 0.
			if (!DirectoryEntryList.IsEqual(left, right)) {
				notEqual = 1;
			} else {
				notEqual = (0);
			}

			bool result = notEqual != (0);
			return result;
		}
		
		[SpecialName]
		public static DirectoryEntry RecordsOf(DirectoryEntryList list) {
			// Returns the stored first-entry reference, the same object GetRecords returns.
			DirectoryEntry result = list.Records;
			return result;
		}
		
		[IndexerName("Entry")]
		public DirectoryEntry this[int index] {
	 		get {
				// Entry n starts n times 32 bytes past the first entry; for index 3 that is byte
				// 96. No range check is made here, so index must name an entry inside the buffer.
				// The new entry is built on a pointer into the same buffer and is passed through
				// ByteSearch.PassThrough before being cast back. The list has only this getter;
				// indexed writes go through DirectoryEntryBuffer.
				DirectoryEntry entry = new DirectoryEntry(BufferPointer.Add(ref this.Records.Data, (int)DirectoryEntry.RecordSize() * index));
				DirectoryEntry result = (DirectoryEntry)ByteSearch.PassThrough(entry);
				return result;
			}
		}
	}

	/// <summary>
	/// Holds the first entry of a run. Unlike DirectoryEntryList, it can also overwrite an entry by
	/// index with a byte copy.
	/// </summary>
	internal struct DirectoryEntryBuffer {
		
		// Fields
		private DirectoryEntry entries;
		
		// Methods
		public DirectoryEntryBuffer(BufferPointer buffer) {
			// Wraps the given buffer as entry 0 without copying any bytes.
			this.entries = new DirectoryEntry(buffer);
			return;
		}
		
		public DirectoryEntryBuffer(DirectoryEntry entry) {
			this.entries = entry;
			return;
		}
		
		[SpecialName]
		public static DirectoryEntryBuffer From(DirectoryEntry entry) {
			DirectoryEntryBuffer entryBuffer = new DirectoryEntryBuffer(entry);
			DirectoryEntryBuffer result = entryBuffer;
			return result;
		}
		
		[SpecialName]
		public static DirectoryEntryBuffer From(BufferPointer buffer) {
			DirectoryEntryBuffer entryBuffer = new DirectoryEntryBuffer(buffer);
			DirectoryEntryBuffer result = entryBuffer;
			return result;
		}
		
		[SpecialName]
		public static BufferPointer ToBuffer(DirectoryEntryBuffer entryBuffer) {
			// Returns the first entry's pointer itself, not a copy of its bytes.
			BufferPointer result = DirectoryEntry.ToBuffer(entryBuffer.entries);
			return result;
		}
		
		[SpecialName]
		public DirectoryEntry GetEntries() {
			DirectoryEntry result = this.entries;
			return result;
		}
		
		[SpecialName]
		public DirectoryEntry GetEntry() {
			// Returns the same field as GetEntries. Both hand out the stored entry reference
			// rather than a new object.
			DirectoryEntry result = this.entries;
			return result;
		}
		
		[SpecialName]
		public static bool IsEqual(DirectoryEntryBuffer left, DirectoryEntryBuffer right) {
			bool result;

			// Gives the same results as DirectoryEntryList.IsEqual, with the same argument order
			// in each AreEqual call. The difference is that the null pointer is built only on the
			// branch that needs it.
			if (left.entries == null && right.entries == null) {
				result = true;
			} else if (left.entries == null) {
				// Only the left side is empty, so a null pointer stands in for it and is compared
				// with the right side's position.
				BufferPointer rightBuffer = DirectoryEntryBuffer.ToBuffer(right);
				BufferPointer nullBuffer = BufferPointer.FromValue((ValueType)null);
				result = BufferPointer.AreEqual(ref nullBuffer, ref rightBuffer);
			} else if (right.entries == null) {
				BufferPointer nullBuffer = BufferPointer.FromValue((ValueType)null);
				BufferPointer leftBuffer = DirectoryEntryBuffer.ToBuffer(left);
				result = BufferPointer.AreEqual(ref leftBuffer, ref nullBuffer);
			} else {
				BufferPointer rightBuffer = DirectoryEntryBuffer.ToBuffer(right);
				BufferPointer leftBuffer = DirectoryEntryBuffer.ToBuffer(left);
				result = BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
			}

			return result;
		}
		
		[SpecialName]
		public static bool IsNotEqual(DirectoryEntryBuffer left, DirectoryEntryBuffer right) {
			int notEqual;

			// Negation of IsEqual, using the same int-flag pattern as the list struct.
			if (!DirectoryEntryBuffer.IsEqual(left, right)) {
				notEqual = 1;
			} else {
				notEqual = (0);
			}

			bool result = notEqual != (0);
			return result;
		}
		
		[SpecialName]
		public static DirectoryEntry EntriesOf(DirectoryEntryBuffer entryBuffer) {
			DirectoryEntry result = entryBuffer.entries;
			return result;
		}
		
		[IndexerName("Entry")]
		public DirectoryEntry this[int index] {
	 		get {
				// Uses the same stride as the list getter. Index 2 yields the entry at byte 64. No
				// range check is made.
				DirectoryEntry entry = new DirectoryEntry(BufferPointer.Add(ref this.entries.Data, (int)DirectoryEntry.RecordSize() * index));
				DirectoryEntry result = (DirectoryEntry)ByteSearch.PassThrough(entry);
				return result;
			}
			set {
				// Computes the destination slot at index times 32. Example: index 2 covers bytes
				// 64 to 95 of the run.
				BufferPointer slot = BufferPointer.Add(ref this.entries.Data, (int)DirectoryEntry.RecordSize() * index);
				BytePointer sourceBytes = BufferPointer.ToBytePointer(ref value.Data);
				// Copies 32 bytes from value into the slot, so the slot never aliases value's
				// buffer afterwards. Value must be non-null and have 32 readable bytes.
				BufferPointer.CopyFromBytes(ref sourceBytes, ref slot, (int)DirectoryEntry.RecordSize());
				return;
			}
		}
	}

	/// <summary>
	/// A 32-byte entry. Byte 0 and bytes 11 to 13 are single bytes, and Word26 is the one 16-bit
	/// value read directly. Offsets 1, 14 and 28 are exposed only as ShortCursor views, which
	/// callers read or write through the returned cursor.
	/// </summary>
	internal class DirectoryEntry {
		
		// Fields
		public BufferPointer Data;
		
		// Properties
		public byte Byte0 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 0);
				byte num = BufferPointer.ToReader(ref pointer).ReadByte();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 0);
				BufferPointer.ToReader(ref pointer).WriteByte(value);
				return;
			}
		}
		
		public ShortCursor View1 {
	 		get {
				// Returns a cursor at byte 1 rather than a value. The next typed field starts at
				// 11, so bytes 1 to 10 lie between the two.
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 1);
				ShortCursor cursor = ShortCursor.FromBuffer(ref pointer);
				return cursor;
			}
		}
		
		public byte Byte11 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 11);
				byte num = BufferPointer.ToReader(ref pointer).ReadByte();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 11);
				BufferPointer.ToReader(ref pointer).WriteByte(value);
				return;
			}
		}
		
		public byte Byte12 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 12);
				byte num = BufferPointer.ToReader(ref pointer).ReadByte();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 12);
				BufferPointer.ToReader(ref pointer).WriteByte(value);
				return;
			}
		}
		
		public byte Byte13 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 13);
				byte num = BufferPointer.ToReader(ref pointer).ReadByte();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 13);
				BufferPointer.ToReader(ref pointer).WriteByte(value);
				return;
			}
		}
		
		public ShortCursor View14 {
	 		get {
				// Cursor at byte 14. The next typed field is Word26, which leaves 12 bytes, 14 to
				// 25, reachable through this view.
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 14);
				ShortCursor cursor = ShortCursor.FromBuffer(ref pointer);
				return cursor;
			}
		}
		
		public ushort Word26 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 26);
				ShortCursor cursor = ShortCursor.FromBuffer(ref pointer);
				ushort num = ShortCursor.ToReader(ref cursor).Read();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 26);
				ShortCursor cursor = ShortCursor.FromBuffer(ref pointer);
				ShortCursor.ToReader(ref cursor).Write(value);
				return;
			}
		}
		
		public ShortCursor View28 {
	 		get {
				// Cursor at byte 28, which covers the last 4 bytes of the 32-byte entry.
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 28);
				ShortCursor cursor = ShortCursor.FromBuffer(ref pointer);
				return cursor;
			}
		}
		
		// Methods
		public DirectoryEntry(DirectoryEntry source) {
			// Copies only the pointer, so both entries alias the same 32 bytes.
			ref BufferPointer target = ref this.Data;
			target = source.Data;
			return;
		}
		
		public DirectoryEntry(BufferPointer buffer) {
			this.Data = buffer;
			return;
		}
		
		public DirectoryEntry() {
			// Allocates a new zero-filled 32-byte array for a stand-alone entry.
			BufferPointer buffer = new BufferPointer(new ByteArrayMemory(new byte[DirectoryEntry.RecordSize()]) as MemoryStore, 0);
			this.Data = buffer;
			return;
		}
		
		[SpecialName]
		public static DirectoryEntry Clone(DirectoryEntry entry) {
			// Returns the very same reference, so changes through the result affect the original.
			// Use CopyFrom or the buffer indexer setter when the bytes must be duplicated.
			DirectoryEntry result = entry;
			return result;
		}
		
		[SpecialName]
		public static BytePointer ToBytes(DirectoryEntry entry) {
			BytePointer result = BufferPointer.ToBytePointer(ref entry.Data);
			return result;
		}
		
		[SpecialName]
		public static BufferPointer ToBuffer(DirectoryEntry entry) {
			BufferPointer result = entry.Data;
			return result;
		}
		
		[SpecialName]
		public DirectoryEntry CopyFrom(DirectoryEntry source) {
			BytePointer sourceBytes = BufferPointer.ToBytePointer(ref source.Data);
			// Copies 32 bytes from source into this entry's own buffer and returns this.
			BufferPointer.CopyFromBytes(ref sourceBytes, ref this.Data, (int)DirectoryEntry.RecordSize());
			DirectoryEntry result = this;
			return result;
		}
		
		public static uint RecordSize() {
			uint size = 32;
			return size;
		}
	}

	/// <summary>
	/// Bag of volume fields with no invariants enforced here. Attach passes source and then this to
	/// ByteSearch.CopyFieldValues and returns this, so the call can be chained.
	/// </summary>
	internal class VolumeContext {
		
		// Fields
		public Tag Disk;
		public uint FirstSector;
		public uint SectorCount;
		public object Handle;
		public long Position;
		public uint Capacity;
		public uint Version;
		public uint Attributes;
		
		// Methods
		[SpecialName]
		public static VolumeContext Identity(VolumeContext context) {
			VolumeContext result = context;
			return result;
		}
		
		[SpecialName]
		public VolumeContext Attach(VolumeContext source) {
			ByteSearch.CopyFieldValues(VolumeContext.Identity(source), this);
			VolumeContext result = this;
			return result;
		}
	}

	/// <summary>
	/// A value type: assignment, and returning the struct from a method, each produce a separate
	/// copy with its own Payload field. The buffer created by LazyData therefore persists only when
	/// the getter runs on a variable or an array element, such as Blocks[i].LazyData.
	/// </summary>
	internal struct CacheBlock {
		
		// Fields
		public byte Kind;
		public NativeString Owner;
		public BufferPointer Payload;
		public uint Timestamp;
		public byte Flags;
		public byte Mode;
		public ushort Count;
		public ushort Index;
		public ushort Limit;
		public ushort Length;
		public ushort Tag;
		public uint Serial;
		
		// Properties
		public BufferPointer LazyData {
	 		get {
				BufferPointer buffer;

				// The 512-byte buffer (a long name holds up to 255 UTF-16 chars) is created on first
				// read only when Payload compares equal to a null pointer. Later reads return that
				// same buffer until Payload is replaced.
				if (BufferPointer.AreEqual((ValueType)this.Payload, null)) {
					// Allocated once. Later reads of the same stored block get this same pointer
					// back instead of a fresh buffer.
					buffer = new BufferPointer(512);
					this.Payload = buffer;
				}

				BufferPointer payload = this.Payload;
				return payload;
			}
		}
	}

	/// <summary>
	/// Pairs a CacheBlock array with a start Offset. Equality means the same array object and the
	/// same Offset, not equal contents.
	/// </summary>
	internal struct CacheBlockSpan {
		
		// Fields
		public CacheBlock[] Blocks;
		public int Offset;
		
		// Methods
		public CacheBlockSpan(CacheBlock[] blocks) {
			this.Blocks = blocks;
			this.Offset = (0);
			return;
		}
		
		public CacheBlockSpan(CacheBlock[] blocks, int offset) {
			this.Blocks = blocks;
			this.Offset = offset;
			return;
		}

		public CacheBlockSpan(uint count) {
			// Any exception from the allocation, such as running out of memory for a very large
			// count, leaves Blocks null instead of propagating. Callers must test Blocks for null.
			// A count of 0 still yields an empty, non-null array.
			try {
				this.Blocks = new CacheBlock[count];
			} catch (Exception) {
				this.Blocks = null;
			}

			this.Offset = (0);
		}
		
		[SpecialName]
		public static CacheBlockSpan FromValue(ValueType value) {
			CacheBlockSpan empty, result;

			// A null box yields the default span, with Blocks null and Offset 0. Any other value
			// must be a boxed CacheBlockSpan, or the cast throws InvalidCastException.
			if (object.ReferenceEquals((object)value, (object)null)) {
				empty = new CacheBlockSpan();
				result = empty;
				return result;
			} else {
				// Unboxes and copies both fields, so the new span shares the same array.
				CacheBlockSpan span = new CacheBlockSpan(((CacheBlockSpan)value).Blocks, ((CacheBlockSpan)value).Offset);
				result = span;
			}

			return result;
		}
		
		[SpecialName]
		public static ref CacheBlock First(ref CacheBlockSpan span) {
			// Returns a reference to element 0 of Blocks, not to Blocks[Offset]. Writes through it
			// land directly in the shared array. Throws if Blocks is null or empty.
			return ref span.Blocks[0];
		}
		
		[SpecialName]
		public static bool AreEqual(ValueType left, ValueType right) {
			bool result;

			// A null box stands for a span with no array, so null equals any span whose Blocks is
			// null, whatever its Offset. Example: null against a span with Blocks null and Offset
			// 5 gives true. Two spans on the same array with Offsets 0 and 1 give false.
			if (object.ReferenceEquals((object)left, (object)null) && object.ReferenceEquals((object)right, (object)null)) {
				result = true;
			} else if (object.ReferenceEquals((object)right, (object)null)) {
				result = object.ReferenceEquals((object)((CacheBlockSpan)left).Blocks, null);
			} else if (object.ReferenceEquals((object)left, (object)null)) {
				result = object.ReferenceEquals((object)((CacheBlockSpan)right).Blocks, null);
			} else {
				int equal;

				if (object.ReferenceEquals((object)((CacheBlockSpan)left).Blocks, (object)((CacheBlockSpan)right).Blocks) && ((CacheBlockSpan)left).Offset == ((CacheBlockSpan)right).Offset) {
					equal = 1;
				} else {
					equal = (0);
				}

				result = equal != (0);
			}

			return result;
		}
		
		[SpecialName]
		public static bool AreEqual(ref CacheBlockSpan left, ref CacheBlockSpan right) {
			int equal;

			// Same test as the boxed overload without the null-box cases. Both arrays being null
			// with equal Offsets also counts as equal.
			if (object.ReferenceEquals((object)left.Blocks, (object)right.Blocks) && left.Offset == right.Offset) {
				equal = 1;
			} else {
				equal = (0);
			}

			bool result = equal != (0);
			return result;
		}
		
		[SpecialName]
		public static bool AreNotEqual(ValueType left, ValueType right) {
			int notEqual;

			// Negation of the boxed AreEqual through an int flag.
			if (!CacheBlockSpan.AreEqual(left, right)) {
				notEqual = 1;
			} else {
				notEqual = (0);
			}

			bool result = notEqual != (0);
			return result;
		}
		
		[SpecialName]
		public static bool AreNotEqual(ref CacheBlockSpan left, ref CacheBlockSpan right) {
			int notEqual;

			// Negation of the by-ref AreEqual through an int flag.
			if (!CacheBlockSpan.AreEqual(ref left, ref right)) {
				notEqual = 1;
			} else {
				notEqual = (0);
			}

			bool result = notEqual != (0);
			return result;
		}
		
		[SpecialName]
		public static CacheBlockSpan Slice(ref CacheBlockSpan span, int offset) {
			// Offsets add: a span at 2 sliced by 3 starts at 5. The same array is shared and
			// nothing is copied. The new Offset is not checked against Blocks.Length.
			CacheBlockSpan slice = new CacheBlockSpan(span.Blocks, span.Offset + offset);
			CacheBlockSpan result = slice;
			return result;
		}
	}

	/// <summary>
	/// Bag of node fields. Attach copies values from source in the same way as VolumeContext.Attach
	/// and returns this.
	/// </summary>
	internal class FileNode {
		
		// Fields
		public uint Index;
		public uint Count;
		public BufferPointer Content;
		public uint Size;
		
		// Methods
		[SpecialName]
		public static FileNode Identity(FileNode node) {
			FileNode result = node;
			return result;
		}
		
		[SpecialName]
		public FileNode Attach(FileNode source) {
			ByteSearch.CopyFieldValues(FileNode.Identity(source), this);
			FileNode result = this;
			return result;
		}
	}

	/// <summary>
	/// State type for slot 0 of the IoDispatch tables. ReleasePartition and TransferPartition cast
	/// their object argument to this class.
	/// </summary>
	internal class PartitionInfo {
		
		// Fields
		public uint Start;
		public uint End;
		public uint Total;
		public BufferPointer Data;
	}

	internal partial class SectorInfo {
		
		// Fields
		public uint Start;
		public uint Length;
		public uint Capacity;
		public BufferPointer Payload;
		
		// Methods
		[SpecialName]
		public static SectorInfo Identity(SectorInfo info) {
			SectorInfo result = info;
			return result;
		}
		
		[SpecialName]
		public SectorInfo CopyFrom(SectorInfo source) {
			// Passes source and this to ByteSearch.CopyFieldValues like the Attach methods.
			// SectorInfo is the state type expected by ReleaseFile and TransferFile in slot 3.
			ByteSearch.CopyFieldValues(SectorInfo.Identity(source), this);
			SectorInfo result = this;
			return result;
		}
	}

	/// <summary>
	/// State type for slot 5: ReleaseGeometry and TransferGeometry cast their argument to this
	/// class.
	/// </summary>
	internal class DiskGeometry {
		
		// Fields
		public uint Cylinders;
		public uint Heads;
		public uint SectorsPerTrack;
		public uint TotalSectors;
		public UIntPointer Extent;
		
		// Methods
		[SpecialName]
		public static DiskGeometry Identity(DiskGeometry geometry) {
			DiskGeometry result = geometry;
			return result;
		}
	}

	/// <summary>
	/// State type for slot 6, the last slot in each IoDispatch table.
	/// </summary>
	internal class ControllerState {
		
		// Fields
		public uint Generation;
		public BufferPointer Data;
		
		// Methods
		[SpecialName]
		public static ControllerState Identity(ControllerState state) {
			ControllerState result = state;
			return result;
		}
		/// <summary>
		/// Each instance gets its own ObjectTable when it is constructed. Because the field is
		/// readonly, that reference cannot be replaced after construction.
		/// </summary>
		public readonly ObjectTable Sync = new ObjectTable();
	}

	/// <summary>
	/// Each handler takes an untyped state object and casts it to its kind's concrete type. Passing
	/// any other type throws InvalidCastException, so the slot index a caller picks must match the
	/// object it holds.
	/// </summary>
	internal struct IoDispatch {
		
		// Methods
		public static void ReleasePartition(object state) {
			// Slot 0 release: expects a PartitionInfo.
			ByteSearch.ReleaseVolumeState((PartitionInfo)state);
		}
		
		public static void ReleaseVolume(object state) {
			// Slot 1 release: expects a Meta.
			ByteSearch.ReleaseBitmapState((Meta)state);
		}
		
		public static void ReleaseSession(object state) {
			// Slot 2 release: expects a TagInfo.
			ByteSearch.ReleaseChainHandle((TagInfo)state);
		}
		
		public static void ReleaseFile(object state) {
			// Slot 3 release: expects a SectorInfo.
			ByteSearch.ReleaseChainState((SectorInfo)state);
		}
		
		public static void ReleaseNode(object state) {
			// Slot 4 release: expects a Descriptor.
			ByteSearch.ReleaseChainState((Descriptor)state);
		}
		
		public static void ReleaseGeometry(object state) {
			// Slot 5 release: expects a DiskGeometry.
			ByteSearch.FinishSession((DiskGeometry)state);
		}
		
		public static void ReleaseController(object state) {
			// Slot 6 release: expects a ControllerState.
			ByteSearch.ReleaseControllerState((ControllerState)state);
		}
		
		public static int TransferPartition(object state, uint start, uint count, BufferPointer target, uint targetIndex) {
			// Forwards start, count, target and targetIndex unchanged and returns the callee's int
			// result as is. The other six Transfer methods follow this same pattern for their own
			// state types.
			int result = ByteSearch.FillSectorMap((PartitionInfo)state, start, count, target, targetIndex);
			return result;
		}
		
		public static int TransferVolume(object state, uint start, uint count, BufferPointer target, uint targetIndex) {
			int result = ByteSearch.FillUsedBlockMap((Meta)state, start, count, target, targetIndex);
			return result;
		}
		
		public static int TransferSession(object state, uint start, uint count, BufferPointer target, uint targetIndex) {
			int result = ByteSearch.ReadChainRange((TagInfo)state, start, count, target, targetIndex);
			return result;
		}
		
		public static int TransferFile(object state, uint start, uint count, BufferPointer target, uint targetIndex) {
			int result = ByteSearch.FillClusterMap((SectorInfo)state, start, count, target, targetIndex);
			return result;
		}
		
		public static int TransferNode(object state, uint start, uint count, BufferPointer target, uint targetIndex) {
			int result = ByteSearch.FillSectorRange((Descriptor)state, start, count, target, targetIndex);
			return result;
		}
		
		public static int TransferGeometry(object state, uint start, uint count, BufferPointer target, uint targetIndex) {
			int result = ByteSearch.WriteUpdate((DiskGeometry)state, start, count, target, targetIndex);
			return result;
		}
		
		public static int TransferController(object state, uint start, uint count, BufferPointer target, uint targetIndex) {
			int result = ByteSearch.TransferControllerRange((ControllerState)state, start, count, target, targetIndex);
			return result;
		}

		/// <summary>
		/// Runs once, before the first use of any static member, so all three tables are filled
		/// before any caller can index them. Each table holds seven entries, and adding a kind
		/// means adding it at the same index in all three.
		/// </summary>
		static IoDispatch() {
			ReadTable = new ReadSectorsHandler[] {
				ByteSearch.ReadPartitionSectors,
				ByteSearch.ReadVolumeSectors,
				ByteSearch.ReadSessionSectors,
				ByteSearch.ReadFileSectors,
				ByteSearch.ReadNodeSectors,
				ByteSearch.ReadGeometrySectors,
				ByteSearch.ReadControllerSectors
			};
			ReleaseTable = new ReleaseHandler[] {
				ReleasePartition,
				ReleaseVolume,
				ReleaseSession,
				ReleaseFile,
				ReleaseNode,
				ReleaseGeometry,
				ReleaseController
			};
			// Same order as the Read and Release tables: the index is the kind a probe found.
			TransferTable = new TransferHandler[] {
				TransferPartition,
				TransferVolume,
				TransferSession,
				TransferFile,
				TransferNode,
				TransferGeometry,
				TransferController
			};
		}

		// Fields
		public static ReadSectorsHandler[] ReadTable;
		/// <summary>
		/// These fields are public and not readonly, so assigning a new array anywhere changes
		/// dispatch for every later caller.
		/// </summary>
		public static ReleaseHandler[] ReleaseTable;
		public static TransferHandler[] TransferTable;
		
		// Nested Types
		public delegate void ReleaseHandler(object pv);
		
		/// <summary>
		/// Read handler: takes a record, a disk tag, the first sector and the number of sectors,
		/// and returns an int result.
		/// </summary>
		public delegate int ReadSectorsHandler(BlockRecord pn, Tag pnDisk, uint uiBeginSector, uint uiSectorNum);
		
		/// <summary>
		/// Matches the seven Transfer methods: state, position, length, a target buffer and an
		/// offset into that buffer.
		/// </summary>
		public delegate int TransferHandler(object pn, uint uiPos, uint uiLength, BufferPointer pucBitmap, uint uiOffset);
	}

	/// <summary>
	/// A 16-byte record: single bytes at 0, 1, 4 and 5, 16-bit words at 2 and 6, and 32-bit values
	/// at 8 and 12. The last field ends at byte 16, which is exactly RecordSize.
	/// </summary>
	internal class FileHeader {
		
		// Fields
		public BufferPointer Data;
		
		// Properties
		public byte Byte0 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 0);
				byte num = BufferPointer.ToReader(ref pointer).ReadByte();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 0);
				BufferPointer.ToReader(ref pointer).WriteByte(value);
				return;
			}
		}
		
		public byte Byte1 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 1);
				byte num = BufferPointer.ToReader(ref pointer).ReadByte();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 1);
				BufferPointer.ToReader(ref pointer).WriteByte(value);
				return;
			}
		}
		
		public ushort Word2 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 2);
				ShortCursor cursor = ShortCursor.FromBuffer(ref pointer);
				ushort num = ShortCursor.ToReader(ref cursor).Read();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 2);
				ShortCursor cursor = ShortCursor.FromBuffer(ref pointer);
				ShortCursor.ToReader(ref cursor).Write(value);
				return;
			}
		}
		
		public byte Byte4 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 4);
				byte num = BufferPointer.ToReader(ref pointer).ReadByte();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 4);
				BufferPointer.ToReader(ref pointer).WriteByte(value);
				return;
			}
		}
		
		public byte Byte5 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 5);
				byte num = BufferPointer.ToReader(ref pointer).ReadByte();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 5);
				BufferPointer.ToReader(ref pointer).WriteByte(value);
				return;
			}
		}
		
		public ushort Word6 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 6);
				ShortCursor cursor = ShortCursor.FromBuffer(ref pointer);
				ushort num = ShortCursor.ToReader(ref cursor).Read();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 6);
				ShortCursor cursor = ShortCursor.FromBuffer(ref pointer);
				ShortCursor.ToReader(ref cursor).Write(value);
				return;
			}
		}
		
		public uint DWord8 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 8);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref pointer);
				uint num = UIntPointer.ToUIntReader(ref cursor).ReadUInt();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 8);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref pointer);
				UIntPointer.ToUIntReader(ref cursor).WriteUInt(value);
				return;
			}
		}
		
		public uint DWord12 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 12);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref pointer);
				uint num = UIntPointer.ToUIntReader(ref cursor).ReadUInt();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Data, 12);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref pointer);
				UIntPointer.ToUIntReader(ref cursor).WriteUInt(value);
				return;
			}
		}
		
		// Methods
		public FileHeader(FileHeader source) {
			ref BufferPointer target = ref this.Data;
			// Copies only the pointer, so both headers alias the same 16 bytes.
			target = source.Data;
			return;
		}
		
		public FileHeader(BufferPointer buffer) {
			this.Data = buffer;
			return;
		}
		
		public FileHeader() {
			// Allocates a new zero-filled 16-byte array.
			BufferPointer buffer = new BufferPointer(new ByteArrayMemory(new byte[FileHeader.RecordSize()]) as MemoryStore, 0);
			this.Data = buffer;
			return;
		}
		
		[SpecialName]
		public static FileHeader Identity(FileHeader header) {
			FileHeader result = header;
			return result;
		}
		
		[SpecialName]
		public static BytePointer ToBytes(FileHeader header) {
			BytePointer result = BufferPointer.ToBytePointer(ref header.Data);
			return result;
		}
		
		[SpecialName]
		public static BufferPointer ToBuffer(FileHeader header) {
			BufferPointer result = header.Data;
			return result;
		}
		
		[SpecialName]
		public FileHeader CopyFrom(FileHeader source) {
			BytePointer sourceBytes = BufferPointer.ToBytePointer(ref source.Data);
			// Copies 16 bytes from source into this header's buffer and returns this.
			BufferPointer.CopyFromBytes(ref sourceBytes, ref this.Data, (int)FileHeader.RecordSize());
			FileHeader result = this;
			return result;
		}
		
		/// <summary>
		/// Drives both the allocation and the copy length. It must stay at least 16 so that DWord12
		/// fits.
		/// </summary>
		public static uint RecordSize() {
			uint size = 16;
			return size;
		}
	}

	/// <summary>
	/// A 512-byte record with these typed fields: 32-bit values at 8 to 20, and 64-bit values at 24
	/// to 48 and at 72. It also has 32-bit values at 80 to 88, plus raw views at 0, 56 and 92. The
	/// typed fields stop at byte 92; everything beyond that is reached only through View92.
	/// </summary>
	internal class SectorImage {
		
		// Fields
		public BufferPointer Buffer;
		
		// Properties
		public BufferPointer View0 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 0);
				return pointer;
			}
		}
		
		public uint DWord8 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 8);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref pointer);
				uint num = UIntPointer.ToUIntReader(ref cursor).ReadUInt();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 8);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref pointer);
				UIntPointer.ToUIntReader(ref cursor).WriteUInt(value);
				return;
			}
		}
		
		public uint DWord12 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 12);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref pointer);
				uint num = UIntPointer.ToUIntReader(ref cursor).ReadUInt();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 12);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref pointer);
				UIntPointer.ToUIntReader(ref cursor).WriteUInt(value);
				return;
			}
		}
		
		public uint DWord16 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 16);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref pointer);
				uint num = UIntPointer.ToUIntReader(ref cursor).ReadUInt();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 16);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref pointer);
				UIntPointer.ToUIntReader(ref cursor).WriteUInt(value);
				return;
			}
		}
		
		public uint DWord20 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 20);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref pointer);
				uint num = UIntPointer.ToUIntReader(ref cursor).ReadUInt();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 20);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref pointer);
				UIntPointer.ToUIntReader(ref cursor).WriteUInt(value);
				return;
			}
		}
		
		public ulong QWord24 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 24);
				// 64-bit fields go through a BufferCursor built on the offset pointer and return
				// the ulong its reader yields, instead of using UIntPointer.
				BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
				ulong num = BufferCursor.ToReader(ref cursor).ReadValue();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 24);
				BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
				BufferCursor.ToReader(ref cursor).WriteValue(value);
				return;
			}
		}
		
		public ulong QWord32 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 32);
				BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
				ulong num = BufferCursor.ToReader(ref cursor).ReadValue();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 32);
				BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
				BufferCursor.ToReader(ref cursor).WriteValue(value);
				return;
			}
		}
		
		public ulong QWord40 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 40);
				BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
				ulong num = BufferCursor.ToReader(ref cursor).ReadValue();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 40);
				BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
				BufferCursor.ToReader(ref cursor).WriteValue(value);
				return;
			}
		}
		
		public ulong QWord48 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 48);
				BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
				ulong num = BufferCursor.ToReader(ref cursor).ReadValue();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 48);
				BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
				BufferCursor.ToReader(ref cursor).WriteValue(value);
				return;
			}
		}
		
		public BufferPointer View56 {
	 		get {
				// Raw pointer at 56. The next typed field is QWord72, so 16 bytes lie between,
				// covering bytes 56 to 71.
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 56);
				return pointer;
			}
		}
		
		public ulong QWord72 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 72);
				BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
				ulong num = BufferCursor.ToReader(ref cursor).ReadValue();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 72);
				BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
				BufferCursor.ToReader(ref cursor).WriteValue(value);
				return;
			}
		}
		
		public uint DWord80 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 80);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref pointer);
				uint num = UIntPointer.ToUIntReader(ref cursor).ReadUInt();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 80);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref pointer);
				UIntPointer.ToUIntReader(ref cursor).WriteUInt(value);
				return;
			}
		}
		
		public uint DWord84 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 84);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref pointer);
				uint num = UIntPointer.ToUIntReader(ref cursor).ReadUInt();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 84);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref pointer);
				UIntPointer.ToUIntReader(ref cursor).WriteUInt(value);
				return;
			}
		}
		
		public uint DWord88 {
	 		get {
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 88);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref pointer);
				uint num = UIntPointer.ToUIntReader(ref cursor).ReadUInt();
				return num;
			}
			set {
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 88);
				UIntPointer cursor = UIntPointer.FromBufferPointer(ref pointer);
				UIntPointer.ToUIntReader(ref cursor).WriteUInt(value);
				return;
			}
		}
		
		public BufferPointer View92 {
	 		get {
				// Raw pointer at 92. With RecordSize at 512, 420 bytes run from here to the end of
				// the record.
				BufferPointer pointer = BufferPointer.Add(ref this.Buffer, 92);
				return pointer;
			}
		}
		
		// Methods
		public SectorImage(SectorImage source) {
			ref BufferPointer target = ref this.Buffer;
			// Copies only the pointer, so both images alias the same 512 bytes.
			target = source.Buffer;
			return;
		}
		
		public SectorImage(BufferPointer buffer) {
			this.Buffer = buffer;
			return;
		}
		
		public SectorImage() {
			// Allocates a new zero-filled 512-byte array.
			BufferPointer buffer = new BufferPointer(new ByteArrayMemory(new byte[SectorImage.RecordSize()]) as MemoryStore, 0);
			this.Buffer = buffer;
			return;
		}
		
		[SpecialName]
		public static SectorImage Identity(SectorImage image) {
			SectorImage result = image;
			return result;
		}
		
		[SpecialName]
		public static BytePointer ToBytes(SectorImage image) {
			BytePointer result = BufferPointer.ToBytePointer(ref image.Buffer);
			return result;
		}
		
		[SpecialName]
		public static BufferPointer ToBuffer(SectorImage image) {
			BufferPointer result = image.Buffer;
			return result;
		}
		
		[SpecialName]
		public SectorImage CopyFrom(SectorImage source) {
			BytePointer sourceBytes = BufferPointer.ToBytePointer(ref source.Buffer);
			// Copies all 512 bytes from source into this image's buffer, so source must have that
			// many readable bytes. Returns this.
			BufferPointer.CopyFromBytes(ref sourceBytes, ref this.Buffer, (int)SectorImage.RecordSize());
			SectorImage result = this;
			return result;
		}
		
		public static uint RecordSize() {
			uint size = 512;
			return size;
		}
	}
}

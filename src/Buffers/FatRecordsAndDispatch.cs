namespace Buffers {
	using System;
	using System.Runtime.CompilerServices;
	using App.Bytes;

	/// <summary>
	/// A 32-byte boot-sector view. The fields sit at fixed offsets 11 to 31, and DWord28 covers
	/// bytes 28 to 31, the last ones in the record. The reads and writes go straight to the shared
	/// buffer.
	/// </summary>
	internal class BootSector {
		
		// Fields
		public BufferPointer Data;
		
		// Properties
		public BufferPointer Bytes {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 0);
				return @as;
			}
		}
		
		public byte Byte11 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 11);
				byte num = BufferPointer.ToReader(ref @as).ReadByte();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 11);
				BufferPointer.ToReader(ref @as).WriteByte(value);
				return;
			}
		}
		
		public byte Byte12 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 12);
				byte num = BufferPointer.ToReader(ref @as).ReadByte();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 12);
				BufferPointer.ToReader(ref @as).WriteByte(value);
				return;
			}
		}
		
		public byte Byte13 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 13);
				byte num = BufferPointer.ToReader(ref @as).ReadByte();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 13);
				BufferPointer.ToReader(ref @as).WriteByte(value);
				return;
			}
		}
		
		public ushort Word14 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 14);
				ShortCursor by = ShortCursor.FromBuffer(ref @as);
				ushort num = ShortCursor.ToReader(ref by).Read();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 14);
				ShortCursor by = ShortCursor.FromBuffer(ref @as);
				ShortCursor.ToReader(ref by).Write(value);
				return;
			}
		}
		
		public ushort Word16 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 16);
				ShortCursor by = ShortCursor.FromBuffer(ref @as);
				ushort num = ShortCursor.ToReader(ref by).Read();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 16);
				ShortCursor by = ShortCursor.FromBuffer(ref @as);
				ShortCursor.ToReader(ref by).Write(value);
				return;
			}
		}
		
		public ushort Word18 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 18);
				ShortCursor by = ShortCursor.FromBuffer(ref @as);
				ushort num = ShortCursor.ToReader(ref by).Read();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 18);
				ShortCursor by = ShortCursor.FromBuffer(ref @as);
				ShortCursor.ToReader(ref by).Write(value);
				return;
			}
		}
		
		public ushort Word20 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 20);
				ShortCursor by = ShortCursor.FromBuffer(ref @as);
				ushort num = ShortCursor.ToReader(ref by).Read();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 20);
				ShortCursor by = ShortCursor.FromBuffer(ref @as);
				ShortCursor.ToReader(ref by).Write(value);
				return;
			}
		}
		
		public ushort Word22 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 22);
				ShortCursor by = ShortCursor.FromBuffer(ref @as);
				ushort num = ShortCursor.ToReader(ref by).Read();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 22);
				ShortCursor by = ShortCursor.FromBuffer(ref @as);
				ShortCursor.ToReader(ref by).Write(value);
				return;
			}
		}
		
		public ushort Word24 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 24);
				ShortCursor by = ShortCursor.FromBuffer(ref @as);
				ushort num = ShortCursor.ToReader(ref by).Read();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 24);
				ShortCursor by = ShortCursor.FromBuffer(ref @as);
				ShortCursor.ToReader(ref by).Write(value);
				return;
			}
		}
		
		public ushort Word26 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 26);
				ShortCursor by = ShortCursor.FromBuffer(ref @as);
				ushort num = ShortCursor.ToReader(ref by).Read();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 26);
				ShortCursor by = ShortCursor.FromBuffer(ref @as);
				ShortCursor.ToReader(ref by).Write(value);
				return;
			}
		}
		
		public uint DWord28 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 28);
				UIntPointer by = UIntPointer.FromBufferPointer(ref @as);
				uint num = UIntPointer.ToUIntReader(ref by).ReadUInt();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 28);
				UIntPointer by = UIntPointer.FromBufferPointer(ref @as);
				UIntPointer.ToUIntReader(ref by).WriteUInt(value);
				return;
			}
		}
		
		// Methods
		public BootSector(BootSector @as) {
			ref BufferPointer by = ref this.Data;
			by = @as.Data;
			return;
		}
		
		public BootSector(BufferPointer @as) {
			this.Data = @as;
			return;
		}
		
		/// <summary>
		/// Allocates a private zero-filled buffer of RecordSize bytes.
		/// </summary>
		public BootSector() {
			BufferPointer @as = new BufferPointer(new ByteArrayMemory(new byte[BootSector.RecordSize()]) as MemoryStore, 0);
			this.Data = @as;
			return;
		}
		
		[SpecialName]
		public static BootSector Identity(BootSector @as) {
			BootSector by = @as;
			return by;
		}
		
		[SpecialName]
		public static BytePointer GetBytes(BootSector @as) {
			BytePointer by = BufferPointer.ToBytePointer(ref @as.Data);
			return by;
		}
		
		[SpecialName]
		public static BufferPointer GetBuffer(BootSector @as) {
			BufferPointer by = @as.Data;
			return by;
		}
		
		[SpecialName]
		public BootSector CopyFrom(BootSector @as) {
			BytePointer by = BufferPointer.ToBytePointer(ref @as.Data);
			BufferPointer.CopyFromBytes(ref by, ref this.Data, (int)BootSector.RecordSize());
			BootSector @do = this;
			return @do;
		}
		
		/// <summary>
		/// Used for allocation and for copy length. Changing it changes both together, and it must
		/// still reach the end of DWord28.
		/// </summary>
		public static uint RecordSize() {
			uint @as = 32;
			return @as;
		}
	}

	internal partial struct DirectoryEntryList {
		
		// Fields
		public DirectoryEntry Records;
		
		// Methods
		public DirectoryEntryList(BytePointer @as) {
			BufferPointer by = BufferPointer.FromBytePointer(ref @as);
			this.Records = new DirectoryEntry(by);
			return;
		}
		
		public DirectoryEntryList(BufferPointer @as) {
			this.Records = new DirectoryEntry(@as);
			return;
		}
		
		public DirectoryEntryList(DirectoryEntry @as) {
			this.Records = @as;
			return;
		}
		
		[SpecialName]
		public static DirectoryEntryList From(DirectoryEntryBuffer @as) {
			DirectoryEntryList by = new DirectoryEntryList(@as.GetEntry());
			DirectoryEntryList @do = by;
			return @do;
		}
		
		[SpecialName]
		public static DirectoryEntryList From(DirectoryEntry @as) {
			DirectoryEntryList by = new DirectoryEntryList(@as);
			DirectoryEntryList @do = by;
			return @do;
		}
		
		[SpecialName]
		public static DirectoryEntryList From(BytePointer @as) {
			BufferPointer by = BufferPointer.FromBytePointer(ref @as);
			DirectoryEntryList @do = new DirectoryEntryList(by);
			DirectoryEntryList hn = @do;
			return hn;
		}
		
		[SpecialName]
		public static DirectoryEntryList From(BufferPointer @as) {
			DirectoryEntryBuffer by = new DirectoryEntryBuffer(@as);
			DirectoryEntryList @do = DirectoryEntryList.From(by);
			return @do;
		}
		
		[SpecialName]
		public static BytePointer ToBytes(DirectoryEntryList @as) {
			BytePointer by = DirectoryEntry.ToBytes(@as.Records);
			return by;
		}
		
		[SpecialName]
		public DirectoryEntry GetRecords() {
			DirectoryEntry @as = this.Records;
			return @as;
		}
		
		/// <summary>
		/// Two lists are equal when both have no entry, or when their entries start at the same
		/// buffer position; a missing entry stands for a null pointer.
		/// </summary>
		[SpecialName]
		public static bool IsEqual(DirectoryEntryList @as, DirectoryEntryList by) {
			BufferPointer left = (@as.Records == null) ? BufferPointer.FromValue(null) : DirectoryEntry.ToBuffer(@as.Records);
			BufferPointer right = (by.Records == null) ? BufferPointer.FromValue(null) : DirectoryEntry.ToBuffer(by.Records);
			if (@as.Records == null && by.Records == null) {
				return true;
			}
			return BufferPointer.AreEqual(ref left, ref right);
		}
		
		[SpecialName]
		public static bool IsNotEqual(DirectoryEntryList @as, DirectoryEntryList by) {
			int hn;

			if (!DirectoryEntryList.IsEqual(@as, by)) {
				hn = 1;
			} else {
				hn = (0);
			}

			bool @do = hn != (0);
			return @do;
		}
		
		[SpecialName]
		public static DirectoryEntry RecordsOf(DirectoryEntryList @as) {
			DirectoryEntry by = @as.Records;
			return by;
		}
		
		/// <summary>
		/// Entry i starts at i * 32 bytes from Records, so index 3 starts at byte 96. The index is
		/// not checked here, and negative values reach memory before the base.
		/// </summary>
		[IndexerName("Entry")]
		public DirectoryEntry this[int @as] {
	 		get {
				DirectoryEntry by = new DirectoryEntry(BufferPointer.Add(ref this.Records.Data, (int)DirectoryEntry.RecordSize() * @as));
				DirectoryEntry @do = (DirectoryEntry)ByteSearch.PassThrough(by);
				return @do;
			}
		}
	}

	internal struct DirectoryEntryBuffer {
		
		// Fields
		private DirectoryEntry entries;
		
		// Methods
		public DirectoryEntryBuffer(BufferPointer @as) {
			this.entries = new DirectoryEntry(@as);
			return;
		}
		
		public DirectoryEntryBuffer(DirectoryEntry @as) {
			this.entries = @as;
			return;
		}
		
		[SpecialName]
		public static DirectoryEntryBuffer From(DirectoryEntry @as) {
			DirectoryEntryBuffer by = new DirectoryEntryBuffer(@as);
			DirectoryEntryBuffer @do = by;
			return @do;
		}
		
		[SpecialName]
		public static DirectoryEntryBuffer From(BufferPointer @as) {
			DirectoryEntryBuffer by = new DirectoryEntryBuffer(@as);
			DirectoryEntryBuffer @do = by;
			return @do;
		}
		
		[SpecialName]
		public static BufferPointer ToBuffer(DirectoryEntryBuffer @as) {
			BufferPointer by = DirectoryEntry.ToBuffer(@as.entries);
			return by;
		}
		
		[SpecialName]
		public DirectoryEntry GetEntries() {
			DirectoryEntry @as = this.entries;
			return @as;
		}
		
		[SpecialName]
		public DirectoryEntry GetEntry() {
			DirectoryEntry @as = this.entries;
			return @as;
		}
		
		[SpecialName]
		public static bool IsEqual(DirectoryEntryBuffer @as, DirectoryEntryBuffer by) {
			bool @do;

			// A null entries field is compared as the pointer made from a null value. An empty
			// buffer therefore equals one wrapping such a pointer, not just another empty buffer.
			if (@as.entries == null && by.entries == null) {
				@do = true;
			} else if (@as.entries == null) {
				BufferPointer hn = DirectoryEntryBuffer.ToBuffer(by);
				BufferPointer @if = BufferPointer.FromValue((ValueType)null);
				@do = BufferPointer.AreEqual(ref @if, ref hn);
			} else if (by.entries == null) {
				BufferPointer @in = BufferPointer.FromValue((ValueType)null);
				BufferPointer @is = DirectoryEntryBuffer.ToBuffer(@as);
				@do = BufferPointer.AreEqual(ref @is, ref @in);
			} else {
				BufferPointer on = DirectoryEntryBuffer.ToBuffer(by);
				BufferPointer @or = DirectoryEntryBuffer.ToBuffer(@as);
				@do = BufferPointer.AreEqual(ref @or, ref on);
			}

			return @do;
		}
		
		[SpecialName]
		public static bool IsNotEqual(DirectoryEntryBuffer @as, DirectoryEntryBuffer by) {
			int hn;

			if (!DirectoryEntryBuffer.IsEqual(@as, by)) {
				hn = 1;
			} else {
				hn = (0);
			}

			bool @do = hn != (0);
			return @do;
		}
		
		[SpecialName]
		public static DirectoryEntry EntriesOf(DirectoryEntryBuffer @as) {
			DirectoryEntry by = @as.entries;
			return by;
		}
		
		[IndexerName("Entry")]
		public DirectoryEntry this[int @as] {
	 		get {
				// Returns a view into the same buffer rather than a copy, so writes through the
				// returned entry change the underlying directory bytes.
				DirectoryEntry by = new DirectoryEntry(BufferPointer.Add(ref this.entries.Data, (int)DirectoryEntry.RecordSize() * @as));
				DirectoryEntry @do = (DirectoryEntry)ByteSearch.PassThrough(by);
				return @do;
			}
			// Copies exactly 32 bytes from the given entry into slot i. Afterwards the slot and
			// value stay separate buffers.
			set {
				BufferPointer by = BufferPointer.Add(ref this.entries.Data, (int)DirectoryEntry.RecordSize() * @as);
				BytePointer @do = BufferPointer.ToBytePointer(ref value.Data);
				BufferPointer.CopyFromBytes(ref @do, ref by, (int)DirectoryEntry.RecordSize());
				return;
			}
		}
	}

	/// <summary>
	/// A 32-byte directory record viewed over shared bytes. The properties read and write in place
	/// at fixed offsets, and View1, View14 and View28 return cursors that start at those offsets.
	/// </summary>
	internal class DirectoryEntry {
		
		// Fields
		public BufferPointer Data;
		
		// Properties
		public byte Byte0 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 0);
				byte num = BufferPointer.ToReader(ref @as).ReadByte();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 0);
				BufferPointer.ToReader(ref @as).WriteByte(value);
				return;
			}
		}
		
		/// <summary>
		/// The cursor runs from byte 1 up to byte 11, where Byte11 begins. Writing past that
		/// through the cursor overwrites the fields that follow.
		/// </summary>
		public ShortCursor View1 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 1);
				ShortCursor by = ShortCursor.FromBuffer(ref @as);
				return by;
			}
		}
		
		public byte Byte11 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 11);
				byte num = BufferPointer.ToReader(ref @as).ReadByte();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 11);
				BufferPointer.ToReader(ref @as).WriteByte(value);
				return;
			}
		}
		
		public byte Byte12 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 12);
				byte num = BufferPointer.ToReader(ref @as).ReadByte();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 12);
				BufferPointer.ToReader(ref @as).WriteByte(value);
				return;
			}
		}
		
		public byte Byte13 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 13);
				byte num = BufferPointer.ToReader(ref @as).ReadByte();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 13);
				BufferPointer.ToReader(ref @as).WriteByte(value);
				return;
			}
		}
		
		public ShortCursor View14 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 14);
				ShortCursor by = ShortCursor.FromBuffer(ref @as);
				return by;
			}
		}
		
		public ushort Word26 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 26);
				ShortCursor by = ShortCursor.FromBuffer(ref @as);
				ushort num = ShortCursor.ToReader(ref by).Read();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 26);
				ShortCursor by = ShortCursor.FromBuffer(ref @as);
				ShortCursor.ToReader(ref by).Write(value);
				return;
			}
		}
		
		public ShortCursor View28 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 28);
				ShortCursor by = ShortCursor.FromBuffer(ref @as);
				return by;
			}
		}
		
		// Methods
		public DirectoryEntry(DirectoryEntry @as) {
			ref BufferPointer by = ref this.Data;
			by = @as.Data;
			return;
		}
		
		public DirectoryEntry(BufferPointer @as) {
			this.Data = @as;
			return;
		}
		
		/// <summary>
		/// Allocates a fresh zero-filled buffer of RecordSize bytes that belongs to this record
		/// alone.
		/// </summary>
		public DirectoryEntry() {
			BufferPointer @as = new BufferPointer(new ByteArrayMemory(new byte[DirectoryEntry.RecordSize()]) as MemoryStore, 0);
			this.Data = @as;
			return;
		}
		
		/// <summary>
		/// Returns the same reference. No bytes are duplicated. Use CopyFrom to copy bytes.
		/// </summary>
		[SpecialName]
		public static DirectoryEntry Clone(DirectoryEntry @as) {
			DirectoryEntry by = @as;
			return by;
		}
		
		[SpecialName]
		public static BytePointer ToBytes(DirectoryEntry @as) {
			BytePointer by = BufferPointer.ToBytePointer(ref @as.Data);
			return by;
		}
		
		[SpecialName]
		public static BufferPointer ToBuffer(DirectoryEntry @as) {
			BufferPointer by = @as.Data;
			return by;
		}
		
		/// <summary>
		/// Copies RecordSize bytes from the source into this record's existing buffer and returns
		/// this. The source buffer must hold at least 32 bytes.
		/// </summary>
		[SpecialName]
		public DirectoryEntry CopyFrom(DirectoryEntry @as) {
			BytePointer by = BufferPointer.ToBytePointer(ref @as.Data);
			BufferPointer.CopyFromBytes(ref by, ref this.Data, (int)DirectoryEntry.RecordSize());
			DirectoryEntry @do = this;
			return @do;
		}
		
		public static uint RecordSize() {
			uint @as = 32;
			return @as;
		}
	}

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
		public static VolumeContext Identity(VolumeContext @as) {
			VolumeContext by = @as;
			return by;
		}
		
		[SpecialName]
		public VolumeContext Attach(VolumeContext @as) {
			ByteSearch.CopyFieldValues(VolumeContext.Identity(@as), this);
			VolumeContext by = this;
			return by;
		}
	}

	/// <summary>
	/// Cache slot record. The struct is copied on assignment, so changes made through one copy,
	/// including the buffer that LazyData creates, are not seen by other copies.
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
				BufferPointer @as;

				// The 512-byte buffer (a long name holds up to 255 UTF-16 chars) is created on first
				// read only when Payload compares equal to a null pointer. Later reads return that
				// same buffer until Payload is replaced.
				if (BufferPointer.AreEqual((ValueType)this.Payload, null)) {
					@as = new BufferPointer(512);
					// This stores into the struct the getter runs on. Reading LazyData from a copy
					// or from a readonly field leaves the original Payload unset, so the next read
					// there allocates again.
					this.Payload = @as;
				}

				BufferPointer by = this.Payload;
				return by;
			}
		}
	}

	/// <summary>
	/// An array of cache blocks plus a starting index. Two spans are equal only when they hold the
	/// same array instance and the same Offset. Equal contents in different arrays do not count.
	/// </summary>
	internal struct CacheBlockSpan {
		
		// Fields
		public CacheBlock[] Blocks;
		public int Offset;
		
		// Methods
		public CacheBlockSpan(CacheBlock[] @as) {
			this.Blocks = @as;
			this.Offset = (0);
			return;
		}
		
		public CacheBlockSpan(CacheBlock[] @as, int by) {
			this.Blocks = @as;
			this.Offset = by;
			return;
		}

		/// <summary>
		/// If allocation throws, for example on a huge count, Blocks is left null instead of the
		/// exception propagating. Callers must check Blocks before indexing.
		/// </summary>
		public CacheBlockSpan(uint @as) {
			try {
				this.Blocks = new CacheBlock[@as];
			} catch (Exception) {
				this.Blocks = null;
			}

			this.Offset = (0);
		}
		
		[SpecialName]
		public static CacheBlockSpan FromValue(ValueType @as) {
			CacheBlockSpan by, @do;

			// A null boxed value maps to the default span, which has null Blocks and Offset 0.
			// This matches what AreEqual treats as equal to null.
			if (object.ReferenceEquals((object)@as, (object)null)) {
				by = new CacheBlockSpan();
				@do = by;
				return @do;
			} else {
				CacheBlockSpan hn = new CacheBlockSpan(((CacheBlockSpan)@as).Blocks, ((CacheBlockSpan)@as).Offset);
				@do = hn;
			}

			return @do;
		}
		
		[SpecialName]
		public static ref CacheBlock First(ref CacheBlockSpan @as) {
			// This indexes element 0 of the whole array and does not apply Offset.
			return ref @as.Blocks[0];
		}
		
		[SpecialName]
		public static bool AreEqual(ValueType @as, ValueType by) {
			bool @do;

			// Null and a span whose Blocks is null compare equal in either argument order. Two
			// nulls are also equal.
			if (object.ReferenceEquals((object)@as, (object)null) && object.ReferenceEquals((object)by, (object)null)) {
				@do = true;
			} else if (object.ReferenceEquals((object)by, (object)null)) {
				@do = object.ReferenceEquals((object)((CacheBlockSpan)@as).Blocks, null);
			} else if (object.ReferenceEquals((object)@as, (object)null)) {
				@do = object.ReferenceEquals((object)((CacheBlockSpan)by).Blocks, null);
			} else {
				int hn;

				if (object.ReferenceEquals((object)((CacheBlockSpan)@as).Blocks, (object)((CacheBlockSpan)by).Blocks) && ((CacheBlockSpan)@as).Offset == ((CacheBlockSpan)by).Offset) {
					hn = 1;
				} else {
					hn = (0);
				}

				@do = hn != (0);
			}

			return @do;
		}
		
		[SpecialName]
		public static bool AreEqual(ref CacheBlockSpan @as, ref CacheBlockSpan by) {
			int @do;

			if (object.ReferenceEquals((object)@as.Blocks, (object)by.Blocks) && @as.Offset == by.Offset) {
				@do = 1;
			} else {
				@do = (0);
			}

			bool hn = @do != (0);
			return hn;
		}
		
		[SpecialName]
		public static bool AreNotEqual(ValueType @as, ValueType by) {
			int hn;

			if (!CacheBlockSpan.AreEqual(@as, by)) {
				hn = 1;
			} else {
				hn = (0);
			}

			bool @do = hn != (0);
			return @do;
		}
		
		[SpecialName]
		public static bool AreNotEqual(ref CacheBlockSpan @as, ref CacheBlockSpan by) {
			int hn;

			if (!CacheBlockSpan.AreEqual(ref @as, ref by)) {
				hn = 1;
			} else {
				hn = (0);
			}

			bool @do = hn != (0);
			return @do;
		}
		
		[SpecialName]
		public static CacheBlockSpan Slice(ref CacheBlockSpan @as, int by) {
			// No copy is made. The new span shares Blocks and only moves Offset, so offset 3
			// sliced by 2 gives offset 5 on the same array. Nothing here checks that against the
			// array length.
			CacheBlockSpan @do = new CacheBlockSpan(@as.Blocks, @as.Offset + by);
			CacheBlockSpan hn = @do;
			return hn;
		}
	}

	internal class FileNode {
		
		// Fields
		public uint Index;
		public uint Count;
		public BufferPointer Content;
		public uint Size;
		
		// Methods
		[SpecialName]
		public static FileNode Identity(FileNode @as) {
			FileNode by = @as;
			return by;
		}
		
		[SpecialName]
		public FileNode Attach(FileNode @as) {
			ByteSearch.CopyFieldValues(FileNode.Identity(@as), this);
			FileNode by = this;
			return by;
		}
	}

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
		public static SectorInfo Identity(SectorInfo @as) {
			SectorInfo by = @as;
			return by;
		}
		
		[SpecialName]
		public SectorInfo CopyFrom(SectorInfo @as) {
			ByteSearch.CopyFieldValues(SectorInfo.Identity(@as), this);
			SectorInfo by = this;
			return by;
		}
	}

	internal class DiskGeometry {
		
		// Fields
		public uint Cylinders;
		public uint Heads;
		public uint SectorsPerTrack;
		public uint TotalSectors;
		public UIntPointer Extent;
		
		// Methods
		[SpecialName]
		public static DiskGeometry Identity(DiskGeometry @as) {
			DiskGeometry by = @as;
			return by;
		}
	}

	internal class ControllerState {
		
		// Fields
		public uint Generation;
		public BufferPointer Data;
		
		// Methods
		[SpecialName]
		public static ControllerState Identity(ControllerState @as) {
			ControllerState by = @as;
			return by;
		}
		/// <summary>
		/// One table instance per controller, created with the object and never replaced.
		/// </summary>
		public readonly ObjectTable Sync = new ObjectTable();
	}

	/// <summary>
	/// Dispatch tables for each storage kind. The kind is the array index, so reordering any
	/// initializer changes which handler a kind reaches. Each table has 7 entries. The handlers
	/// cast their object argument to a fixed type and throw InvalidCastException on a mismatch.
	/// </summary>
	internal struct IoDispatch {
		
		// Methods
		public static void ReleasePartition(object @as) {
			ByteSearch.ReleaseVolumeState((PartitionInfo)@as);
		}
		
		public static void ReleaseVolume(object @as) {
			ByteSearch.ReleaseBitmapState((Meta)@as);
		}
		
		public static void ReleaseSession(object @as) {
			ByteSearch.ReleaseChainHandle((TagInfo)@as);
		}
		
		public static void ReleaseFile(object @as) {
			ByteSearch.ReleaseChainState((SectorInfo)@as);
		}
		
		public static void ReleaseNode(object @as) {
			ByteSearch.ReleaseChainState((Descriptor)@as);
		}
		
		public static void ReleaseGeometry(object @as) {
			ByteSearch.FinishSession((DiskGeometry)@as);
		}
		
		public static void ReleaseController(object @as) {
			ByteSearch.ReleaseControllerState((ControllerState)@as);
		}
		
		public static int TransferPartition(object @as, uint by, uint @do, BufferPointer hn, uint @if) {
			int @in = ByteSearch.FillSectorMap((PartitionInfo)@as, by, @do, hn, @if);
			return @in;
		}
		
		public static int TransferVolume(object @as, uint by, uint @do, BufferPointer hn, uint @if) {
			int @in = ByteSearch.FillUsedBlockMap((Meta)@as, by, @do, hn, @if);
			return @in;
		}
		
		public static int TransferSession(object @as, uint by, uint @do, BufferPointer hn, uint @if) {
			int @in = ByteSearch.ReadChainRange((TagInfo)@as, by, @do, hn, @if);
			return @in;
		}
		
		public static int TransferFile(object @as, uint by, uint @do, BufferPointer hn, uint @if) {
			int @in = ByteSearch.FillClusterMap((SectorInfo)@as, by, @do, hn, @if);
			return @in;
		}
		
		public static int TransferNode(object @as, uint by, uint @do, BufferPointer hn, uint @if) {
			int @in = ByteSearch.FillSectorRange((Descriptor)@as, by, @do, hn, @if);
			return @in;
		}
		
		public static int TransferGeometry(object @as, uint by, uint @do, BufferPointer hn, uint @if) {
			int @in = ByteSearch.WriteUpdate((DiskGeometry)@as, by, @do, hn, @if);
			return @in;
		}
		
		public static int TransferController(object @as, uint by, uint @do, BufferPointer hn, uint @if) {
			int @in = ByteSearch.TransferControllerRange((ControllerState)@as, by, @do, hn, @if);
			return @in;
		}

		/// <summary>
		/// Static tables are filled once, before first use of the type. Each position is bound to
		/// the handler placed there.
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
		public static ReleaseHandler[] ReleaseTable;
		public static TransferHandler[] TransferTable;
		
		// Nested Types
		public delegate void ReleaseHandler(object pv);
		
		public delegate int ReadSectorsHandler(BlockRecord pn, Tag pnDisk, uint uiBeginSector, uint uiSectorNum);
		
		/// <summary>
		/// uiPos and uiLength select the range. pucBitmap is the destination, written starting at
		/// uiOffset, and the int result is whatever the handler returns.
		/// </summary>
		public delegate int TransferHandler(object pn, uint uiPos, uint uiLength, BufferPointer pucBitmap, uint uiOffset);
	}

	/// <summary>
	/// A 16-byte header view. DWord12 occupies bytes 12 to 15, the last in the record.
	/// </summary>
	internal class FileHeader {
		
		// Fields
		public BufferPointer Data;
		
		// Properties
		public byte Byte0 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 0);
				byte num = BufferPointer.ToReader(ref @as).ReadByte();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 0);
				BufferPointer.ToReader(ref @as).WriteByte(value);
				return;
			}
		}
		
		public byte Byte1 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 1);
				byte num = BufferPointer.ToReader(ref @as).ReadByte();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 1);
				BufferPointer.ToReader(ref @as).WriteByte(value);
				return;
			}
		}
		
		public ushort Word2 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 2);
				ShortCursor by = ShortCursor.FromBuffer(ref @as);
				ushort num = ShortCursor.ToReader(ref by).Read();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 2);
				ShortCursor by = ShortCursor.FromBuffer(ref @as);
				ShortCursor.ToReader(ref by).Write(value);
				return;
			}
		}
		
		public byte Byte4 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 4);
				byte num = BufferPointer.ToReader(ref @as).ReadByte();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 4);
				BufferPointer.ToReader(ref @as).WriteByte(value);
				return;
			}
		}
		
		public byte Byte5 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 5);
				byte num = BufferPointer.ToReader(ref @as).ReadByte();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 5);
				BufferPointer.ToReader(ref @as).WriteByte(value);
				return;
			}
		}
		
		public ushort Word6 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 6);
				ShortCursor by = ShortCursor.FromBuffer(ref @as);
				ushort num = ShortCursor.ToReader(ref by).Read();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 6);
				ShortCursor by = ShortCursor.FromBuffer(ref @as);
				ShortCursor.ToReader(ref by).Write(value);
				return;
			}
		}
		
		public uint DWord8 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 8);
				UIntPointer by = UIntPointer.FromBufferPointer(ref @as);
				uint num = UIntPointer.ToUIntReader(ref by).ReadUInt();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 8);
				UIntPointer by = UIntPointer.FromBufferPointer(ref @as);
				UIntPointer.ToUIntReader(ref by).WriteUInt(value);
				return;
			}
		}
		
		public uint DWord12 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 12);
				UIntPointer by = UIntPointer.FromBufferPointer(ref @as);
				uint num = UIntPointer.ToUIntReader(ref by).ReadUInt();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Data, 12);
				UIntPointer by = UIntPointer.FromBufferPointer(ref @as);
				UIntPointer.ToUIntReader(ref by).WriteUInt(value);
				return;
			}
		}
		
		// Methods
		public FileHeader(FileHeader @as) {
			ref BufferPointer by = ref this.Data;
			by = @as.Data;
			return;
		}
		
		public FileHeader(BufferPointer @as) {
			this.Data = @as;
			return;
		}
		
		public FileHeader() {
			BufferPointer @as = new BufferPointer(new ByteArrayMemory(new byte[FileHeader.RecordSize()]) as MemoryStore, 0);
			this.Data = @as;
			return;
		}
		
		[SpecialName]
		public static FileHeader Identity(FileHeader @as) {
			FileHeader by = @as;
			return by;
		}
		
		[SpecialName]
		public static BytePointer ToBytes(FileHeader @as) {
			BytePointer by = BufferPointer.ToBytePointer(ref @as.Data);
			return by;
		}
		
		[SpecialName]
		public static BufferPointer ToBuffer(FileHeader @as) {
			BufferPointer by = @as.Data;
			return by;
		}
		
		/// <summary>
		/// Copies 16 bytes into the existing buffer and returns this.
		/// </summary>
		[SpecialName]
		public FileHeader CopyFrom(FileHeader @as) {
			BytePointer by = BufferPointer.ToBytePointer(ref @as.Data);
			BufferPointer.CopyFromBytes(ref by, ref this.Data, (int)FileHeader.RecordSize());
			FileHeader @do = this;
			return @do;
		}
		
		public static uint RecordSize() {
			uint @as = 16;
			return @as;
		}
	}

	/// <summary>
	/// A 512-byte sector view. The 64-bit fields lie at 24 to 55 and at 72. View56 and View92 are
	/// raw offsets with no length, and View92 reaches to byte 511.
	/// </summary>
	internal class SectorImage {
		
		// Fields
		public BufferPointer Buffer;
		
		// Properties
		public BufferPointer View0 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Buffer, 0);
				return @as;
			}
		}
		
		public uint DWord8 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Buffer, 8);
				UIntPointer by = UIntPointer.FromBufferPointer(ref @as);
				uint num = UIntPointer.ToUIntReader(ref by).ReadUInt();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Buffer, 8);
				UIntPointer by = UIntPointer.FromBufferPointer(ref @as);
				UIntPointer.ToUIntReader(ref by).WriteUInt(value);
				return;
			}
		}
		
		public uint DWord12 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Buffer, 12);
				UIntPointer by = UIntPointer.FromBufferPointer(ref @as);
				uint num = UIntPointer.ToUIntReader(ref by).ReadUInt();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Buffer, 12);
				UIntPointer by = UIntPointer.FromBufferPointer(ref @as);
				UIntPointer.ToUIntReader(ref by).WriteUInt(value);
				return;
			}
		}
		
		public uint DWord16 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Buffer, 16);
				UIntPointer by = UIntPointer.FromBufferPointer(ref @as);
				uint num = UIntPointer.ToUIntReader(ref by).ReadUInt();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Buffer, 16);
				UIntPointer by = UIntPointer.FromBufferPointer(ref @as);
				UIntPointer.ToUIntReader(ref by).WriteUInt(value);
				return;
			}
		}
		
		public uint DWord20 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Buffer, 20);
				UIntPointer by = UIntPointer.FromBufferPointer(ref @as);
				uint num = UIntPointer.ToUIntReader(ref by).ReadUInt();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Buffer, 20);
				UIntPointer by = UIntPointer.FromBufferPointer(ref @as);
				UIntPointer.ToUIntReader(ref by).WriteUInt(value);
				return;
			}
		}
		
		public ulong QWord24 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Buffer, 24);
				BufferCursor by = BufferCursor.FromPointer(ref @as);
				ulong num = BufferCursor.ToReader(ref by).ReadValue();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Buffer, 24);
				BufferCursor by = BufferCursor.FromPointer(ref @as);
				BufferCursor.ToReader(ref by).WriteValue(value);
				return;
			}
		}
		
		public ulong QWord32 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Buffer, 32);
				BufferCursor by = BufferCursor.FromPointer(ref @as);
				ulong num = BufferCursor.ToReader(ref by).ReadValue();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Buffer, 32);
				BufferCursor by = BufferCursor.FromPointer(ref @as);
				BufferCursor.ToReader(ref by).WriteValue(value);
				return;
			}
		}
		
		public ulong QWord40 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Buffer, 40);
				BufferCursor by = BufferCursor.FromPointer(ref @as);
				ulong num = BufferCursor.ToReader(ref by).ReadValue();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Buffer, 40);
				BufferCursor by = BufferCursor.FromPointer(ref @as);
				BufferCursor.ToReader(ref by).WriteValue(value);
				return;
			}
		}
		
		public ulong QWord48 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Buffer, 48);
				BufferCursor by = BufferCursor.FromPointer(ref @as);
				ulong num = BufferCursor.ToReader(ref by).ReadValue();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Buffer, 48);
				BufferCursor by = BufferCursor.FromPointer(ref @as);
				BufferCursor.ToReader(ref by).WriteValue(value);
				return;
			}
		}
		
		public BufferPointer View56 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Buffer, 56);
				return @as;
			}
		}
		
		public ulong QWord72 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Buffer, 72);
				BufferCursor by = BufferCursor.FromPointer(ref @as);
				ulong num = BufferCursor.ToReader(ref by).ReadValue();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Buffer, 72);
				BufferCursor by = BufferCursor.FromPointer(ref @as);
				BufferCursor.ToReader(ref by).WriteValue(value);
				return;
			}
		}
		
		public uint DWord80 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Buffer, 80);
				UIntPointer by = UIntPointer.FromBufferPointer(ref @as);
				uint num = UIntPointer.ToUIntReader(ref by).ReadUInt();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Buffer, 80);
				UIntPointer by = UIntPointer.FromBufferPointer(ref @as);
				UIntPointer.ToUIntReader(ref by).WriteUInt(value);
				return;
			}
		}
		
		public uint DWord84 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Buffer, 84);
				UIntPointer by = UIntPointer.FromBufferPointer(ref @as);
				uint num = UIntPointer.ToUIntReader(ref by).ReadUInt();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Buffer, 84);
				UIntPointer by = UIntPointer.FromBufferPointer(ref @as);
				UIntPointer.ToUIntReader(ref by).WriteUInt(value);
				return;
			}
		}
		
		public uint DWord88 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Buffer, 88);
				UIntPointer by = UIntPointer.FromBufferPointer(ref @as);
				uint num = UIntPointer.ToUIntReader(ref by).ReadUInt();
				return num;
			}
			set {
				BufferPointer @as = BufferPointer.Add(ref this.Buffer, 88);
				UIntPointer by = UIntPointer.FromBufferPointer(ref @as);
				UIntPointer.ToUIntReader(ref by).WriteUInt(value);
				return;
			}
		}
		
		public BufferPointer View92 {
	 		get {
				BufferPointer @as = BufferPointer.Add(ref this.Buffer, 92);
				return @as;
			}
		}
		
		// Methods
		public SectorImage(SectorImage @as) {
			ref BufferPointer by = ref this.Buffer;
			by = @as.Buffer;
			return;
		}
		
		public SectorImage(BufferPointer @as) {
			this.Buffer = @as;
			return;
		}
		
		/// <summary>
		/// Allocates a private zero-filled 512-byte buffer.
		/// </summary>
		public SectorImage() {
			BufferPointer @as = new BufferPointer(new ByteArrayMemory(new byte[SectorImage.RecordSize()]) as MemoryStore, 0);
			this.Buffer = @as;
			return;
		}
		
		[SpecialName]
		public static SectorImage Identity(SectorImage @as) {
			SectorImage by = @as;
			return by;
		}
		
		[SpecialName]
		public static BytePointer ToBytes(SectorImage @as) {
			BytePointer by = BufferPointer.ToBytePointer(ref @as.Buffer);
			return by;
		}
		
		[SpecialName]
		public static BufferPointer ToBuffer(SectorImage @as) {
			BufferPointer by = @as.Buffer;
			return by;
		}
		
		/// <summary>
		/// Copies all 512 bytes from the source into this buffer. The source must hold at least
		/// that many bytes.
		/// </summary>
		[SpecialName]
		public SectorImage CopyFrom(SectorImage @as) {
			BytePointer by = BufferPointer.ToBytePointer(ref @as.Buffer);
			BufferPointer.CopyFromBytes(ref by, ref this.Buffer, (int)SectorImage.RecordSize());
			SectorImage @do = this;
			return @do;
		}
		
		public static uint RecordSize() {
			uint @as = 512;
			return @as;
		}
	}
}

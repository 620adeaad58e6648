using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using App.Bytes;

namespace Buffers
{
    internal struct BufferCursor
    {
        public MemoryStore Storage;
        public int Offset;

        // Methods
        public BufferCursor(uint @as)
        {
            // Takes an element count, not a byte count. For example, 4 gives a 32-byte zeroed
            // buffer with the cursor at its start.
            this.Storage = new ByteArrayMemory(new byte[((int) @as) * 8]);
            this.Offset = 0;
        }

        /// <summary>
        /// Shares the given store and keeps the byte offset as it is, so writes through this cursor
        /// show in every other view of the same store.
        /// </summary>
        public BufferCursor(MemoryStore @as, int by)
        {
            this.Storage = @as;
            this.Offset = by;
        }

        [SpecialName]
        public static BufferCursor FromPointer(ref BufferPointer @as)
        {
            BufferCursor by = new BufferCursor(@as.Storage, @as.Offset);
            BufferCursor @do = by;
            return @do;
        }

        [SpecialName]
        public static BufferCursor FromInterval(ref Cursor2 @as)
        {
            BufferCursor by = new BufferCursor((object) @as.Page as MemoryStore, @as.Offset);
            BufferCursor @do = by;
            return @do;
        }

        [SpecialName]
        public static BufferCursor Unbox(System.ValueType @as)
        {
            // A null box unboxes to the default cursor, whose Storage is null and Offset is 0.
            if (object.ReferenceEquals(@as, null))
            {
                BufferCursor hn2 = new BufferCursor();
                return hn2;
            }
            BufferCursor by2 = new BufferCursor(((BufferCursor) @as).Storage, ((BufferCursor) @as).Offset);
            BufferCursor hn = by2;
            return hn;
        }

        /// <summary>
        /// A null box equals a cursor whose Storage is null, whatever that cursor's Offset is. Two
        /// non-null cursors are equal only when they share the same store instance and the same
        /// byte offset.
        /// </summary>
        [SpecialName] [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsSameCursor(System.ValueType @as, System.ValueType by)
        {
            bool @do;
            if (object.ReferenceEquals(@as, null) && object.ReferenceEquals(by, null))
            {
                @do = true;
            }
            else if (object.ReferenceEquals(@as, null))
            {
                @do = object.ReferenceEquals(((BufferCursor) by).Storage, null);
            }
            else if (object.ReferenceEquals(by, null))
            {
                @do = object.ReferenceEquals(((BufferCursor) @as).Storage, null);
            }
            else
            {
                int hn;
                if (object.ReferenceEquals(((BufferCursor) @as).Storage, ((BufferCursor) by).Storage) && (((BufferCursor) @as).Offset == ((BufferCursor) by).Offset))
                {
                    hn = 1;
                }
                else
                {
                    hn = 0;
                }
                @do = hn != 0;
            }
            return @do;
        }

        [SpecialName] [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsSameCursorRef(ref BufferCursor @as, ref BufferCursor by)
        {
            // Compares the store by reference, so two stores holding the same bytes still count as
            // different.
            return object.ReferenceEquals(@as.Storage, by.Storage) && (@as.Offset == by.Offset);
        }

        [return: MarshalAs(UnmanagedType.U1)] [SpecialName]
        public static bool Differs(System.ValueType @as, System.ValueType by)
        {
            return !IsSameCursor(@as, by);
        }

        [return: MarshalAs(UnmanagedType.U1)] [SpecialName]
        public static bool DiffersRef(ref BufferCursor @as, ref BufferCursor by)
        {
            return !IsSameCursorRef(ref @as, ref by);
        }

        [IndexerName("Values")]
        public ulong this[int @as]
        {
            get
            {
                return this.Storage.GetUInt64(this.Offset + (@as * 8));
            }
            set
            {
                this.Storage.SetUInt64(this.Offset + (@as * 8), value);
            }
        }
        [SpecialName]
        public static BufferCursor Advance(ref BufferCursor @as, int by)
        {
            BufferCursor @do = new BufferCursor(@as.Storage, @as.Offset + (by * 8));
            BufferCursor hn = @do;
            return hn;
        }

        [SpecialName]
        public static int Distance(ref BufferCursor @as, ref BufferCursor by)
        {
            return ((@as.Offset - by.Offset) / 8);
        }

        [SpecialName]
        public static BufferCursor Retreat(ref BufferCursor @as, int by)
        {
            BufferCursor @do = new BufferCursor(@as.Storage, @as.Offset - (by * 8));
            BufferCursor hn = @do;
            return hn;
        }

        [SpecialName]
        public static Reader ToReader(ref BufferCursor @as)
        {
            Reader by = (Reader) ByteSearch.PassThrough(new Reader(@as.Storage, @as.Offset));
            return by;
        }

        [SpecialName]
        public static Cursor2 ToInterval(ref BufferCursor @as)
        {
            Cursor2 by = new Cursor2(@as.Storage, @as.Offset);
            Cursor2 @do = by;
            return @do;
        }

        public static void WriteFrom(ref Cursor2 @as, ref BufferCursor by, int @do)
        {
            by.Storage.CopyBytes(by.Offset, @as.Page, @as.Offset, @do);
        }

        /// <summary>
        /// Works in bytes, not 8-byte elements, starting at the cursor's byte offset. A count of
        /// zero or less writes nothing.
        /// </summary>
        public static void Fill(BufferCursor @as, byte by, int @do)
        {
            int hn = 0;
            while (hn < @do)
            {
                @as.Storage.SetByte(@as.Offset + hn, by);
                hn++;
            }
        }

        [SpecialName]
        public static BufferPointer ToPointer(ref BufferCursor @as)
        {
            BufferPointer by = new BufferPointer(@as.Storage, @as.Offset);
            BufferPointer @do = by;
            return @do;
        }

        /// <summary>
        /// A one-shot view that reads the single 8-byte value at a fixed byte offset.
        /// </summary>
        public class Reader
        {
            // Fields
            private MemoryStore storage;
            private int offset;

            // Methods
            public Reader(MemoryStore @as, int by)
            {
                this.storage = @as;
                this.offset = by;
            }

            [SpecialName]
            public ulong ReadValue()
            {
                ulong @as = this.storage.GetUInt64(this.offset);
                return @as;
            }

            public void WriteValue(ulong value)
            {
                this.storage.SetUInt64(this.offset, value);
            }
        }
    }

    /// <summary>
    /// Cursor over an ElementItem array. Index counts elements, not bytes.
    /// </summary>
    internal struct ElementCursor
    {
        public ElementItem[] Elements;
        public int Index;

        // Methods
        public ElementCursor(ElementItem[] @as)
        {
            this.Elements = @as;
            this.Index = 0;
        }

        public ElementCursor(ElementItem[] @as, int by)
        {
            this.Elements = @as;
            this.Index = by;
        }

        /// <summary>
        /// If the allocation throws, Elements is left null instead of passing the exception on.
        /// Callers must check Elements before use.
        /// </summary>
        public ElementCursor(uint @as)
        {
            try
            {
                this.Elements = new ElementItem[@as];
            }
            catch (Exception)
            {
                this.Elements = null;
            }
            this.Index = 0;
        }

        [SpecialName]
        public static ElementCursor Unbox(System.ValueType @as)
        {
            if (object.ReferenceEquals(@as, null))
            {
                ElementCursor hn2 = new ElementCursor();
                return hn2;
            }
            ElementCursor by2 = new ElementCursor(((ElementCursor) @as).Elements, ((ElementCursor) @as).Index);
            ElementCursor hn = by2;
            return hn;
        }

        /// <summary>
        /// Always returns slot 0 of the array and ignores Index. It throws when Elements is null or
        /// empty.
        /// </summary>
        [SpecialName]
        public static ref ElementItem FirstElement(ref ElementCursor @as)
        {
            return ref @as.Elements[0];
        }

        /// <summary>
        /// Same null rules as BufferCursor: a null box equals a cursor with a null array. Otherwise
        /// both the array reference and the Index must match.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] [SpecialName]
        public static bool IsSameElements(System.ValueType @as, System.ValueType by)
        {
            bool @do;
            if (object.ReferenceEquals(@as, null) && object.ReferenceEquals(by, null))
            {
                @do = true;
            }
            else if (object.ReferenceEquals(@as, null))
            {
                @do = object.ReferenceEquals(((ElementCursor) by).Elements, null);
            }
            else if (object.ReferenceEquals(by, null))
            {
                @do = object.ReferenceEquals(((ElementCursor) @as).Elements, null);
            }
            else
            {
                int hn;
                if (object.ReferenceEquals(((ElementCursor) @as).Elements, ((ElementCursor) by).Elements) && (((ElementCursor) @as).Index == ((ElementCursor) by).Index))
                {
                    hn = 1;
                }
                else
                {
                    hn = 0;
                }
                @do = hn != 0;
            }
            return @do;
        }

        [SpecialName] [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsSameElementsRef(ref ElementCursor @as, ref ElementCursor by)
        {
            return object.ReferenceEquals(@as.Elements, by.Elements) && (@as.Index == by.Index);
        }

        [return: MarshalAs(UnmanagedType.U1)] [SpecialName]
        public static bool Differs(System.ValueType @as, System.ValueType by)
        {
            return !IsSameElements(@as, by);
        }

        [return: MarshalAs(UnmanagedType.U1)] [SpecialName]
        public static bool DiffersRef(ref ElementCursor @as, ref ElementCursor by)
        {
            return !IsSameElementsRef(ref @as, ref by);
        }

        [SpecialName]
        public static ElementCursor Skip(ref ElementCursor @as, int by)
        {
            ElementCursor @do = new ElementCursor(@as.Elements, @as.Index + by);
            ElementCursor hn = @do;
            return hn;
        }
    }

    /// <summary>
    /// Treats a buffer as a sequence of 16-byte Records laid end to end.
    /// </summary>
    internal struct RecordView
    {
        private Record record;

        // Methods
        public RecordView(BufferPointer @as)
        {
            this.record = new Record(@as);
        }

        public RecordView(Record @as)
        {
            this.record = @as;
        }

        [SpecialName]
        public static RecordView FromRecord(Record @as)
        {
            RecordView by = new RecordView(@as);
            RecordView @do = by;
            return @do;
        }

        [SpecialName]
        public static RecordView FromRef(BufferPointer @as)
        {
            RecordView by = new RecordView(@as);
            RecordView @do = by;
            return @do;
        }

        [SpecialName]
        public static BufferPointer ToRef(RecordView @as)
        {
            BufferPointer by = Record.ToBuffer(@as.record);
            return by;
        }

        [SpecialName]
        public Record GetRecord()
        {
            Record @as = this.record;
            return @as;
        }

        [SpecialName]
        public Record ReadRecord()
        {
            Record @as = this.record;
            return @as;
        }

        /// <summary>
        /// A null record is compared against the null pointer, so a view with no record equals one
        /// whose record wraps a null buffer.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] [SpecialName]
        public static bool IsEqual(RecordView @as, RecordView by)
        {
            bool @do;
            if ((@as.record == null) && (by.record == null))
            {
                @do = true;
            }
            else if (@as.record == null)
            {
                BufferPointer hn = ToRef(by);
                BufferPointer @if = BufferPointer.FromValue((System.ValueType) null);
                @do = BufferPointer.AreEqual(ref @if, ref hn);
            }
            else if (by.record == null)
            {
                BufferPointer @in = BufferPointer.FromValue((System.ValueType) null);
                BufferPointer @is = ToRef(@as);
                @do = BufferPointer.AreEqual(ref @is, ref @in);
            }
            else
            {
                BufferPointer on = ToRef(by);
                BufferPointer @or = ToRef(@as);
                @do = BufferPointer.AreEqual(ref @or, ref on);
            }
            return @do;
        }

        [return: MarshalAs(UnmanagedType.U1)] [SpecialName]
        public static bool NotEqual(RecordView @as, RecordView by)
        {
            return !IsEqual(@as, by);
        }

        [SpecialName]
        public static Record RecordOf(RecordView @as)
        {
            Record by = @as.record;
            return by;
        }

        /// <summary>
        /// Record i starts at byte 16 * i of the first record's buffer. For example, index 3 starts
        /// at byte 48.
        /// </summary>
        [IndexerName("Records")]
        public Record this[int @as]
        {
            get
            {
                // The getter returns a new Record over the same bytes, so setting its fields
                // writes straight into this view's buffer.
                Record by = new Record(BufferPointer.Add(ref this.record.Data, ((int) Record.HeaderSize()) * @as));
                Record @do = (Record) ByteSearch.PassThrough(by);
                return @do;
            }
            set
            {
                // The setter copies exactly 16 bytes from the given record into slot i. Later
                // changes to that record do not carry over.
                BufferPointer by = BufferPointer.Add(ref this.record.Data, ((int) Record.HeaderSize()) * @as);
                BytePointer @do = BufferPointer.ToBytePointer(ref value.Data);
                BufferPointer.CopyFromBytes(ref @do, ref by, (int) Record.HeaderSize());
            }
        }
    }

    /// <summary>
    /// Fixed 16-byte record. Layout: 0 Kind, 1 Tag, 2 Level, 3 Mode, 4-5 Version, 6 Reserved, 7
    /// Status, 8 Extra, 9-13 Payload, 14-15 Checksum.
    /// </summary>
    internal class Record
    {
        public BufferPointer Data;

        // Methods
        public Record(Record @as)
        {
            ref BufferPointer by = ref this.Data;
            by = @as.Data;
        }

        public Record(BufferPointer @as)
        {
            this.Data = @as;
        }

        /// <summary>
        /// Gives the record its own 16-byte zeroed buffer.
        /// </summary>
        public Record()
        {
            BufferPointer @as = new BufferPointer(new ByteArrayMemory(new byte[HeaderSize()]), 0);
            this.Data = @as;
        }

        [SpecialName]
        public static Record Copy(Record @as)
        {
            Record by = @as;
            return by;
        }

        [SpecialName]
        public static BytePointer ToBytePointer(Record @as)
        {
            BytePointer by = BufferPointer.ToBytePointer(ref @as.Data);
            return by;
        }

        [SpecialName]
        public static BufferPointer ToBuffer(Record @as)
        {
            BufferPointer by = @as.Data;
            return by;
        }

        [SpecialName]
        public Record CopyFrom(Record @as)
        {
            BytePointer by = BufferPointer.ToBytePointer(ref @as.Data);
            BufferPointer.CopyFromBytes(ref by, ref this.Data, (int) HeaderSize());
            Record @do = this;
            return @do;
        }

        /// <summary>
        /// Every offset in this class and every stride in RecordView depends on this size. Changing
        /// it moves all records.
        /// </summary>
        public static uint HeaderSize()
        {
            uint @as = 0x10;
            return @as;
        }

        // Properties
        public byte Kind
        {
            get
            {
                BufferPointer @as = BufferPointer.Add(ref this.Data, 0);
                byte by = BufferPointer.ToReader(ref @as).ReadByte();
                return by;
            }
            set
            {
                BufferPointer @as = BufferPointer.Add(ref this.Data, 0);
                BufferPointer.ToReader(ref @as).WriteByte(value);
            }
        }
        public byte Tag
        {
            get
            {
                BufferPointer @as = BufferPointer.Add(ref this.Data, 1);
                byte by = BufferPointer.ToReader(ref @as).ReadByte();
                return by;
            }
            set
            {
                BufferPointer @as = BufferPointer.Add(ref this.Data, 1);
                BufferPointer.ToReader(ref @as).WriteByte(value);
            }
        }
        public byte Level
        {
            get
            {
                BufferPointer @as = BufferPointer.Add(ref this.Data, 2);
                byte by = BufferPointer.ToReader(ref @as).ReadByte();
                return by;
            }
            set
            {
                BufferPointer @as = BufferPointer.Add(ref this.Data, 2);
                BufferPointer.ToReader(ref @as).WriteByte(value);
            }
        }
        public byte Mode
        {
            get
            {
                BufferPointer @as = BufferPointer.Add(ref this.Data, 3);
                byte by = BufferPointer.ToReader(ref @as).ReadByte();
                return by;
            }
            set
            {
                BufferPointer @as = BufferPointer.Add(ref this.Data, 3);
                BufferPointer.ToReader(ref @as).WriteByte(value);
            }
        }
        /// <summary>
        /// Two bytes at offsets 4 and 5, read through a 16-bit cursor.
        /// </summary>
        public ushort Version
        {
            get
            {
                BufferPointer @as = BufferPointer.Add(ref this.Data, 4);
                ShortCursor by = ShortCursor.FromBuffer(ref @as);
                ushort @do = ShortCursor.ToReader(ref by).Read();
                return @do;
            }
            set
            {
                BufferPointer @as = BufferPointer.Add(ref this.Data, 4);
                ShortCursor by = ShortCursor.FromBuffer(ref @as);
                ShortCursor.ToReader(ref by).Write(value);
            }
        }
        public byte Reserved
        {
            get
            {
                BufferPointer @as = BufferPointer.Add(ref this.Data, 6);
                byte by = BufferPointer.ToReader(ref @as).ReadByte();
                return by;
            }
            set
            {
                BufferPointer @as = BufferPointer.Add(ref this.Data, 6);
                BufferPointer.ToReader(ref @as).WriteByte(value);
            }
        }
        public byte Status
        {
            get
            {
                BufferPointer @as = BufferPointer.Add(ref this.Data, 7);
                byte by = BufferPointer.ToReader(ref @as).ReadByte();
                return by;
            }
            set
            {
                BufferPointer @as = BufferPointer.Add(ref this.Data, 7);
                BufferPointer.ToReader(ref @as).WriteByte(value);
            }
        }
        public byte Extra
        {
            get
            {
                BufferPointer @as = BufferPointer.Add(ref this.Data, 8);
                byte by = BufferPointer.ToReader(ref @as).ReadByte();
                return by;
            }
            set
            {
                BufferPointer @as = BufferPointer.Add(ref this.Data, 8);
                BufferPointer.ToReader(ref @as).WriteByte(value);
            }
        }
        /// <summary>
        /// Exposes only a position. The payload runs from byte 9 up to the checksum at byte 14, so
        /// it is 5 bytes long.
        /// </summary>
        public BufferPointer Payload
        {
            get
            {
                BufferPointer @as = BufferPointer.Add(ref this.Data, 9);
                return @as;
            }
        }
        /// <summary>
        /// Last two bytes of the record, offsets 14 and 15.
        /// </summary>
        public ushort Checksum
        {
            get
            {
                BufferPointer @as = BufferPointer.Add(ref this.Data, 14);
                ShortCursor by = ShortCursor.FromBuffer(ref @as);
                ushort @do = ShortCursor.ToReader(ref by).Read();
                return @do;
            }
            set
            {
                BufferPointer @as = BufferPointer.Add(ref this.Data, 14);
                ShortCursor by = ShortCursor.FromBuffer(ref @as);
                ShortCursor.ToReader(ref by).Write(value);
            }
        }
    }

    /// <summary>
    /// Per-image state for the archive format. It is closed, sized and read through the Dispatcher
    /// entries that cast to this type.
    /// </summary>
    internal class ArchiveState
    {
        public FileStream Stream;
        public DiskGeometry2 Owner;
        public BufferPointer FirstBuffer;
        public BufferPointer SecondBuffer;
        public uint Count;
        public uint Length;
        public byte Flag;
        public uint Start;
        public uint Size;

        // Methods
        [SpecialName]
        public static ArchiveState Self(ArchiveState @as)
        {
            ArchiveState by = @as;
            return by;
        }

        /// <summary>
        /// Copies the other instance's field values into this one and returns this, so the two then
        /// share any referenced objects.
        /// </summary>
        [SpecialName]
        public ArchiveState CopyFrom(ArchiveState @as)
        {
            ByteSearch.CopyFieldValues(Self(@as), this);
            ArchiveState by = this;
            return by;
        }

        // Properties
        public BufferPointer FirstBufferProperty
        {
            // Created lazily with size 0xa2 on the first read while the field is null. Later reads
            // return that same buffer.
            get
            {
                if (BufferPointer.AreEqual(this.FirstBuffer, null))
                {
                    BufferPointer @as = new BufferPointer(0xa2);
                    this.FirstBuffer = @as;
                    BufferPointer by = this.FirstBuffer;
                    return by;
                }
                BufferPointer @do = this.FirstBuffer;
                return @do;
            }
        }
        /// <summary>
        /// Same lazy rule as the first buffer, with its own separate 0xa2 allocation.
        /// </summary>
        public BufferPointer SecondBufferProperty
        {
            get
            {
                if (BufferPointer.AreEqual(this.SecondBuffer, null))
                {
                    BufferPointer @as = new BufferPointer(0xa2);
                    this.SecondBuffer = @as;
                    BufferPointer by = this.SecondBuffer;
                    return by;
                }
                BufferPointer @do = this.SecondBuffer;
                return @do;
            }
        }
    }

    internal class Writer
    {
        public DiskGeometry2 Geometry;
        public uint Position;
        public uint Reserved;
        public ItemSlice Items;
        public SectorList Sectors;
        public byte Flag;
        public Tag TagInfo;
        public readonly Compression.CompressionStream Compressor;

        // Methods
        public Writer()
        {
            this.Compressor = new Compression.CompressionStream();
        }

        [SpecialName]
        public static Writer Self(Writer @as)
        {
            Writer by = @as;
            return by;
        }

        [SpecialName]
        public Writer CopyFrom(Writer @as)
        {
            ByteSearch.CopyFieldValues(Self(@as), this);
            Writer by = this;
            return by;
        }
    }

    internal class Packer
    {
        public DiskGeometry2 Geometry;
        public FileStream Stream;
        public UIntPointer Table;
        public uint TableCount;
        public BufferPointer Buffer;
        public uint BlockSize;
        public uint BlockCount;
        public uint SectorsPerBlock;
        public uint HeaderLength;
        public ulong DataOffset;
        public ulong DataLength;
        public uint CurrentBlock;
        public uint Reserved;
        public byte Flag;
        public Tag TagInfo;
        public readonly ControlBlock4 Control;

        // Methods
        public Packer()
        {
            this.Control = new ControlBlock4();
        }

        [SpecialName]
        public static Packer Self(Packer @as)
        {
            Packer by = @as;
            return by;
        }

        [SpecialName]
        public Packer CopyFrom(Packer @as)
        {
            ByteSearch.CopyFieldValues(Self(@as), this);
            Packer by = this;
            return by;
        }
    }

    /// <summary>
    /// A state holding only a FileState, which is created with the object.
    /// </summary>
    internal class Slot
    {
        public readonly FileState State = new FileState();

        // Methods
        [SpecialName]
        public static Slot Self(Slot @as)
        {
            Slot by = @as;
            return by;
        }

        [SpecialName]
        public Slot CopyFrom(Slot @as)
        {
            ByteSearch.CopyFieldValues(Self(@as), this);
            Slot by = this;
            return by;
        }
    }

    internal class Reader
    {
        public DiskGeometry2 Geometry;
        public FileStream Stream;
        public UIntPointer Table;
        public uint Count;
        public uint BlockSize;

        // Methods
        [SpecialName]
        public static Reader Self(Reader @as)
        {
            Reader by = @as;
            return by;
        }

        [SpecialName]
        public Reader CopyFrom(Reader @as)
        {
            ByteSearch.CopyFieldValues(Self(@as), this);
            Reader by = this;
            return by;
        }
    }

    internal partial class Scanner
    {
        public DiskGeometry2 Geometry;
        public uint Count;
        public VectorSlice Vectors;
        public byte Flag;

        // Methods
        [SpecialName]
        public Scanner CopyFrom(Scanner @as)
        {
            ByteSearch.CopyFieldValues(Self(@as), this);
            Scanner by = this;
            return by;
        }
    }

    internal class Encryptor
    {
        public DiskGeometry2 Geometry;
        public FileStream Stream;
        public readonly HeaderRecord2 Header;
        public Tag TagInfo;
        public ulong TableOffset;
        public ulong TableSize;
        public uint EntryCount;
        public ulong PrimaryOffset;
        /// <summary>
        /// Holds 8-byte elements over a MemoryStore. Offset is a byte offset, so element i sits at
        /// Offset + i * 8.
        /// </summary>
        public BufferCursor PrimaryTable;
        public ulong PrimarySize;
        public uint PrimaryCount;
        public ulong SecondaryOffset;
        public BufferCursor SecondaryTable;
        public uint SecondaryCount;
        public ulong SecondarySize;
        public ulong ClusterSize;
        public ulong OffsetMask;
        public ulong DataOffset;
        public ulong DataSize;
        public ulong CachedIndex;
        public BufferPointer CacheBuffer;
        public BufferPointer ScratchBuffer;
        public ulong CachedBlock;
        public readonly Compression.CompressionStream Decompressor;
        public byte Flags;
        public RijndaelManaged Cipher;

        // Methods
        public Encryptor()
        {
            this.Header = new HeaderRecord2();
            this.Decompressor = new Compression.CompressionStream();
        }

        [SpecialName]
        public static Encryptor Self(Encryptor @as)
        {
            Encryptor by = @as;
            return by;
        }

        [SpecialName]
        public Encryptor CopyFrom(Encryptor @as)
        {
            ByteSearch.CopyFieldValues(Self(@as), this);
            Encryptor by = this;
            return by;
        }
    }

    internal class Decoder
    {
        public DiskGeometry2 Geometry;
        public FileStream Stream;
        public readonly ChannelConfig Channel;
        public UIntPointer Table;
        public uint Count;
        public uint BlockStride;
        /// <summary>
        /// Points to another Decoder of the same type, which forms a chain of layers.
        /// </summary>
        public Decoder Parent;

        // Methods
        public Decoder()
        {
            this.Channel = new ChannelConfig();
        }

        [SpecialName]
        public static Decoder Self(Decoder @as)
        {
            Decoder by = @as;
            return by;
        }

        [SpecialName]
        public Decoder CopyFrom(Decoder @as)
        {
            ByteSearch.CopyFieldValues(Self(@as), this);
            Decoder by = this;
            return by;
        }
    }

    internal class Splitter
    {
        public readonly FileState State = new FileState();

        // Methods
        [SpecialName]
        public static Splitter Self(Splitter @as)
        {
            Splitter by = @as;
            return by;
        }

        [SpecialName]
        public Splitter CopyFrom(Splitter @as)
        {
            ByteSearch.CopyFieldValues(Self(@as), this);
            Splitter by = this;
            return by;
        }
    }

    internal class Joiner
    {
        public readonly FileState State = new FileState();

        // Methods
        [SpecialName]
        public static Joiner Self(Joiner @as)
        {
            Joiner by = @as;
            return by;
        }

        [SpecialName]
        public Joiner CopyFrom(Joiner @as)
        {
            ByteSearch.CopyFieldValues(Self(@as), this);
            Joiner by = this;
            return by;
        }
    }

    internal class Loader
    {
        public FileStream SourceStream;
        public FileStream TargetStream;
        public DiskGeometry2 Geometry;
        public uint Count;
        public uint BlockSize;
        public PairHandle Handles;
        public UIntPointer FirstTable;
        public UIntPointer SecondTable;

        // Methods
        [SpecialName]
        public static Loader Self(Loader @as)
        {
            Loader by = @as;
            return by;
        }

        [SpecialName]
        public Loader CopyFrom(Loader @as)
        {
            ByteSearch.CopyFieldValues(Self(@as), this);
            Loader by = this;
            return by;
        }
    }

    internal class Saver
    {
        public a.ImageStream Image;
        public DiskGeometry2 Geometry;
        public byte Flag;
        public BufferPointer Buffer;
        public byte Mode;

        // Methods
        [SpecialName]
        public static Saver Self(Saver @as)
        {
            Saver by = @as;
            return by;
        }

        [SpecialName]
        public Saver CopyFrom(Saver @as)
        {
            ByteSearch.CopyFieldValues(Self(@as), this);
            Saver by = this;
            return by;
        }
    }

    /// <summary>
    /// Routing layer. Each handler receives the state as object and casts it to the type its format
    /// uses. Passing the wrong state type throws InvalidCastException.
    /// </summary>
    internal struct Dispatcher
    {
        // Fields
        public static FormatEntry[] OpenHandlers;
        public static CloseEntry[] CloseHandlers;
        public static GeometryEntry[] GeometryHandlers;
        public static ReadEntry[] ReadHandlers;
        public static DiskGeometry2[] KnownGeometries;

        /// <summary>
        /// Each format sits at the kind number its opener stores in Tag.Kind (0..34). Slots with
        /// no format stay null; ExecuteAt skips them. KnownGeometries lists the raw floppy sizes
        /// the floppy formats accept, in FindGeometry's search order.
        /// </summary>
        static Dispatcher()
        {
            OpenHandlers = new FormatEntry[35];
            CloseHandlers = new CloseEntry[35];
            GeometryHandlers = new GeometryEntry[35];
            ReadHandlers = new ReadEntry[35];
            Register(0, ByteSearch.OpenPrimary, CloseWriter, GetWriterGeometry, ReadFromWriter);
            Register(9, ByteSearch.OpenSecondary, ClosePacker, GetPackerGeometry, ReadFromPacker);
            Register(10, ByteSearch.OpenTertiary, CloseSlot, GetSlotGeometry, ReadFromSlot);
            Register(14, ByteSearch.OpenQuaternary, CloseReader, GetReaderGeometry, ReadFromReader);
            Register(15, ByteSearch.OpenQuinary, CloseScanner, GetScannerGeometry, ReadFromScanner);
            Register(16, ByteSearch.OpenSenary, ClosePageWriter, GetPageWriterGeometry, ReadFromPageWriter);
            Register(17, ByteSearch.OpenSeptenary, CloseTableWriter, GetTableWriterGeometry, ReadFromTableWriter);
            Register(18, ByteSearch.OpenOctonary, CloseEncryptor, GetEncryptorGeometry, ReadFromEncryptor);
            Register(19, ByteSearch.OpenNonary, CloseDecoder, GetDecoderGeometry, ReadFromDecoder);
            Register(26, ByteSearch.OpenDenary, CloseFileHost, GetFileHostGeometry, ReadFromFileHost);
            Register(27, ByteSearch.OpenUndenary, CloseIndexWriter, GetIndexWriterGeometry, ReadFromIndexWriter);
            Register(28, ByteSearch.OpenDuodenary, CloseSplitter, GetSplitterGeometry, ReadFromSplitter);
            Register(29, ByteSearch.OpenTredenary, CloseJoiner, GetJoinerGeometry, ReadFromJoiner);
            Register(30, ByteSearch.OpenSession, CloseArchive, GetArchiveGeometry, ReadFromArchive);
            Register(31, ByteSearch.OpenRecord, CloseLoader, GetLoaderGeometry, ReadFromLoader);
            Register(33, ByteSearch.OpenBlock, CloseSaver, GetSaverGeometry, ReadFromSaver);
            KnownGeometries = new DiskGeometry2[] {
                Floppy(80, 8, 512),     // 640K 2DD
                Floppy(80, 9, 512),     // 720K 2DD
                Floppy(80, 15, 512),    // 1.2M 2HC
                Floppy(77, 8, 1024),    // 1.25M 2HD
                Floppy(80, 18, 512),    // 1.44M 2HD
                Floppy(80, 36, 512)     // 2.88M 2ED
            };
        }

        private static void Register(uint kind, FormatEntry open, CloseEntry close, GeometryEntry geometry, ReadEntry read)
        {
            OpenHandlers[kind] = open;
            CloseHandlers[kind] = close;
            GeometryHandlers[kind] = geometry;
            ReadHandlers[kind] = read;
        }

        private static DiskGeometry2 Floppy(uint cylinders, uint sectorsPerTrack, uint sectorSize)
        {
            DiskGeometry2 geometry = new DiskGeometry2();
            geometry.Cylinders = cylinders;
            geometry.Heads = 2;
            geometry.SectorsPerTrack = sectorsPerTrack;
            geometry.SectorSize = sectorSize;
            geometry.TotalSectors = cylinders * 2 * sectorsPerTrack;
            return geometry;
        }

        // Methods
        public static void CloseWriter(object @as)
        {
            ByteSearch.DisposeLoader((Writer) @as);
        }

        public static void ClosePacker(object @as)
        {
            ByteSearch.DisposeExtendedState((Packer) @as);
        }

        /// <summary>
        /// Slot and Saver both close through CloseContext, which is chosen by the overload matching
        /// the cast type.
        /// </summary>
        public static void CloseSlot(object @as)
        {
            ByteSearch.CloseContext((Slot) @as);
        }

        public static void CloseReader(object @as)
        {
            ByteSearch.ReleaseState((FileContext) @as);
        }

        public static void CloseScanner(object @as)
        {
            ByteSearch.ReleaseCursor((Scanner) @as);
        }

        public static void ClosePageWriter(object @as)
        {
            ByteSearch.CloseRedoImage((PageWriter) @as);
        }

        public static void CloseTableWriter(object @as)
        {
            ByteSearch.CloseGrowingImage((TableWriter) @as);
        }

        public static void CloseEncryptor(object @as)
        {
            ByteSearch.DisposeDiskContext((Encryptor) @as);
        }

        public static void CloseDecoder(object @as)
        {
            ByteSearch.DisposeLayeredState((Decoder) @as);
        }

        /// <summary>
        /// ResetDiskState is the FDI call that closes the file (CloseDiskState only clears fields).
        /// </summary>
        public static void CloseFileHost(object @as)
        {
            ByteSearch.ResetDiskState((FileHost) @as);
        }

        public static void CloseIndexWriter(object @as)
        {
            ByteSearch.CloseSnapshotImage((IndexWriter) @as);
        }

        public static void CloseSplitter(object @as)
        {
            ByteSearch.CloseFileStream((Splitter) @as);
        }

        public static void CloseJoiner(object @as)
        {
            ByteSearch.ReleaseImageStream((Joiner) @as);
        }

        public static void CloseArchive(object @as)
        {
            ByteSearch.ReleaseSession((ArchiveState) @as);
        }

        public static void CloseLoader(object @as)
        {
            ByteSearch.ReleaseReaderState((Loader) @as);
        }

        public static void CloseSaver(object @as)
        {
            ByteSearch.CloseContext((Saver) @as);
        }

        /// <summary>
        /// Fills the caller's geometry through the ref argument and returns nothing.
        /// </summary>
        public static void GetWriterGeometry(object @as, ref DiskGeometry2 by)
        {
            ByteSearch.GetLoaderGeometry((Writer) @as, ref by);
        }

        public static void GetPackerGeometry(object @as, ref DiskGeometry2 by)
        {
            ByteSearch.GetGeometry((Packer) @as, ref by);
        }

        public static void GetSlotGeometry(object @as, ref DiskGeometry2 by)
        {
            ByteSearch.GetContextGeometry((Slot) @as, ref by);
        }

        public static void GetReaderGeometry(object @as, ref DiskGeometry2 by)
        {
            ByteSearch.GetHeader((FileContext) @as, ref by);
        }

        public static void GetScannerGeometry(object @as, ref DiskGeometry2 by)
        {
            ByteSearch.GetGeometry((Scanner) @as, ref by);
        }

        public static void GetPageWriterGeometry(object @as, ref DiskGeometry2 by)
        {
            ByteSearch.GetRedoGeometry((PageWriter) @as, ref by);
        }

        public static void GetTableWriterGeometry(object @as, ref DiskGeometry2 by)
        {
            ByteSearch.GetGrowingGeometry((TableWriter) @as, ref by);
        }

        public static void GetEncryptorGeometry(object @as, ref DiskGeometry2 by)
        {
            ByteSearch.GetImageGeometry((Encryptor) @as, ref by);
        }

        public static void GetDecoderGeometry(object @as, ref DiskGeometry2 by)
        {
            ByteSearch.GetLayerGeometry((Decoder) @as, ref by);
        }

        public static void GetFileHostGeometry(object @as, ref DiskGeometry2 by)
        {
            ByteSearch.GetDiskGeometry((FileHost) @as, ref by);
        }

        public static void GetIndexWriterGeometry(object @as, ref DiskGeometry2 by)
        {
            ByteSearch.GetSnapshotGeometry((IndexWriter) @as, ref by);
        }

        public static void GetSplitterGeometry(object @as, ref DiskGeometry2 by)
        {
            ByteSearch.GetFileGeometry((Splitter) @as, ref by);
        }

        public static void GetJoinerGeometry(object @as, ref DiskGeometry2 by)
        {
            ByteSearch.ReadImageGeometry((Joiner) @as, ref by);
        }

        public static void GetArchiveGeometry(object @as, ref DiskGeometry2 by)
        {
            ByteSearch.GetGeometry((ArchiveState) @as, ref by);
        }

        public static void GetLoaderGeometry(object @as, ref DiskGeometry2 by)
        {
            ByteSearch.GetReaderParams((Loader) @as, ref by);
        }

        public static void GetSaverGeometry(object @as, ref DiskGeometry2 by)
        {
            ByteSearch.GetGeometry((Saver) @as, ref by);
        }

        /// <summary>
        /// Common read shape: state, byte offset as long, length as uint, and destination buffer.
        /// The int result is passed back as the format handler returns it.
        /// </summary>
        public static int ReadFromWriter(object @as, long by, uint @do, BufferPointer hn)
        {
            int @if = ByteSearch.ReadBytes((Writer) @as, by, @do, hn);
            return @if;
        }

        public static int ReadFromPacker(object @as, long by, uint @do, BufferPointer hn)
        {
            int @if = ByteSearch.ReadRange((Packer) @as, by, @do, hn);
            return @if;
        }

        public static int ReadFromSlot(object @as, long by, uint @do, BufferPointer hn)
        {
            int @if = ByteSearch.ReadFromContext((Slot) @as, by, @do, hn);
            return @if;
        }

        public static int ReadFromReader(object @as, long by, uint @do, BufferPointer hn)
        {
            int @if = ByteSearch.ReadBytes((FileContext) @as, by, @do, hn);
            return @if;
        }

        public static int ReadFromScanner(object @as, long by, uint @do, BufferPointer hn)
        {
            int @if = ByteSearch.ReadSectors((Scanner) @as, by, @do, hn);
            return @if;
        }

        public static int ReadFromPageWriter(object @as, long by, uint @do, BufferPointer hn)
        {
            int @if = ByteSearch.ReadRedoData((PageWriter) @as, by, @do, hn);
            return @if;
        }

        public static int ReadFromTableWriter(object @as, long by, uint @do, BufferPointer hn)
        {
            int @if = ByteSearch.ReadGrowingData((TableWriter) @as, by, @do, hn);
            return @if;
        }

        public static int ReadFromEncryptor(object @as, long by, uint @do, BufferPointer hn)
        {
            int @if = ByteSearch.ReadImageBytes((Encryptor) @as, by, @do, hn);
            return @if;
        }

        public static int ReadFromDecoder(object @as, long by, uint @do, BufferPointer hn)
        {
            int @if = ByteSearch.ReadLayerBytes((Decoder) @as, by, @do, hn);
            return @if;
        }

        public static int ReadFromFileHost(object @as, long by, uint @do, BufferPointer hn)
        {
            int @if = ByteSearch.ReadDiskBlock((FileHost) @as, by, @do, hn);
            return @if;
        }

        public static int ReadFromIndexWriter(object @as, long by, uint @do, BufferPointer hn)
        {
            int @if = ByteSearch.ReadExtent((IndexWriter) @as, by, @do, hn);
            return @if;
        }

        public static int ReadFromSplitter(object @as, long by, uint @do, BufferPointer hn)
        {
            int @if = ByteSearch.ReadFileSectors((Splitter) @as, by, @do, hn);
            return @if;
        }

        public static int ReadFromJoiner(object @as, long by, uint @do, BufferPointer hn)
        {
            int @if = ByteSearch.ReadImageBytes((Joiner) @as, by, @do, hn);
            return @if;
        }

        public static int ReadFromArchive(object @as, long by, uint @do, BufferPointer hn)
        {
            int @if = ByteSearch.ReadExtent((ArchiveState) @as, by, @do, hn);
            return @if;
        }

        public static int ReadFromLoader(object @as, long by, uint @do, BufferPointer hn)
        {
            int @if = ByteSearch.ReadRangeInto((Loader) @as, by, @do, hn);
            return @if;
        }

        public static int ReadFromSaver(object @as, long by, uint @do, BufferPointer hn)
        {
            int @if = ByteSearch.ReadFromContext((Saver) @as, by, @do, hn);
            return @if;
        }
    }

    /// <summary>
    /// Cursor over an array of byte pointers. Index counts array slots.
    /// </summary>
    internal struct ElementSpan
    {
        public BytePointer[] Items;
        public int Index;

        // Methods
        public ElementSpan(BytePointer[] @as)
        {
            this.Items = @as;
            this.Index = 0;
        }

        public ElementSpan(BytePointer[] @as, int by)
        {
            this.Items = @as;
            this.Index = by;
        }

        /// <summary>
        /// As in ElementCursor, a failed allocation leaves Items null and Index 0.
        /// </summary>
        public ElementSpan(uint @as)
        {
            try
            {
                this.Items = new BytePointer[@as];
            }
            catch (Exception)
            {
                this.Items = null;
            }
            this.Index = 0;
        }

        [SpecialName]
        public static ElementSpan Unbox(System.ValueType @as)
        {
            if (object.ReferenceEquals(@as, null))
            {
                ElementSpan hn2 = new ElementSpan();
                return hn2;
            }
            ElementSpan by2 = new ElementSpan(((ElementSpan) @as).Items, ((ElementSpan) @as).Index);
            ElementSpan hn = by2;
            return hn;
        }

        /// <summary>
        /// Always returns slot 0 and ignores Index. It throws when Items is null or empty.
        /// </summary>
        [SpecialName]
        public static ref BytePointer FirstItem(ref ElementSpan @as)
        {
            return ref @as.Items[0];
        }

        /// <summary>
        /// A null box equals a span whose array is null. Otherwise both the array reference and the
        /// Index must match.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] [SpecialName]
        public static bool IsSameSpan(System.ValueType @as, System.ValueType by)
        {
            bool @do;
            if (object.ReferenceEquals(@as, null) && object.ReferenceEquals(by, null))
            {
                @do = true;
            }
            else if (object.ReferenceEquals(@as, null))
            {
                @do = object.ReferenceEquals(((ElementSpan) by).Items, null);
            }
            else if (object.ReferenceEquals(by, null))
            {
                @do = object.ReferenceEquals(((ElementSpan) @as).Items, null);
            }
            else
            {
                int hn;
                if (object.ReferenceEquals(((ElementSpan) @as).Items, ((ElementSpan) by).Items) && (((ElementSpan) @as).Index == ((ElementSpan) by).Index))
                {
                    hn = 1;
                }
                else
                {
                    hn = 0;
                }
                @do = hn != 0;
            }
            return @do;
        }

        [return: MarshalAs(UnmanagedType.U1)] [SpecialName]
        public static bool IsSameSpanRef(ref ElementSpan @as, ref ElementSpan by)
        {
            return object.ReferenceEquals(@as.Items, by.Items) && (@as.Index == by.Index);
        }

        [return: MarshalAs(UnmanagedType.U1)] [SpecialName]
        public static bool Differs(System.ValueType @as, System.ValueType by)
        {
            return !IsSameSpan(@as, by);
        }

        [return: MarshalAs(UnmanagedType.U1)] [SpecialName]
        public static bool DiffersRef(ref ElementSpan @as, ref ElementSpan by)
        {
            return !IsSameSpanRef(ref @as, ref by);
        }

        [SpecialName]
        public static ElementSpan Skip(ref ElementSpan @as, int by)
        {
            ElementSpan @do = new ElementSpan(@as.Items, @as.Index + by);
            ElementSpan hn = @do;
            return hn;
        }
    }

    internal class Entry
    {
        public Tag TagInfo;
        public byte Flag;
        public DiskGeometry2 Geometry;
        public uint Index;
    }

    /// <summary>
    /// Partition list of an opened disk: Count volumes in Blocks. CopyFrom copies field values from
    /// another instance into this one.
    /// </summary>
    internal class Cursor
    {
        public uint Count;
        public BlockSpan Blocks;

        // Methods
        [SpecialName]
        public static Cursor Self(Cursor @as)
        {
            Cursor by = @as;
            return by;
        }

        [SpecialName]
        public Cursor CopyFrom(Cursor @as)
        {
            ByteSearch.CopyFieldValues(Self(@as), this);
            Cursor by = this;
            return by;
        }
    }
}

/*
 * Provides low-level views over shared byte storage and the state objects for a set of disk-image
 * kinds. BufferCursor steps through a MemoryStore in 8-byte slots, ElementCursor and ElementSpan
 * pair an array with an index, and Record reads and writes a fixed 16-byte layout in place, which
 * RecordView indexes as a packed run. The per-kind state classes hold streams, tables, buffers and
 * a DiskGeometry2, and each has an identity Self plus a CopyFrom that hands field copying to
 * ByteSearch. Dispatcher's static constructor fills four parallel tables indexed by kind number
 * with open, close, geometry and read handlers. Each close, geometry and read handler casts its
 * untyped state back to one concrete class before calling ByteSearch.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// A position in a MemoryStore addressed in 8-byte units. Offset is a byte offset, and the
    /// indexer, Advance, Retreat and Distance scale element counts by 8. Copies of the struct share
    /// the same Storage reference, so a write through any copy lands in the same bytes for all of
    /// them.
    /// </summary>
    internal struct BufferCursor
    {
        public MemoryStore Storage;
        /// <summary>
        /// Byte offset, not an element index. Nothing here keeps it a multiple of 8 or inside the
        /// storage, so the arithmetic methods can push it past either end.
        /// </summary>
        public int Offset;

        // Methods
        public BufferCursor(uint count)
        {
            // Backs the cursor with a new zero-filled array holding count 64-bit slots. For
            // example, count 4 gives 32 bytes, and Offset starts at the first slot.
            this.Storage = new ByteArrayMemory(new byte[((int) count) * 8]);
            this.Offset = 0;
        }

        public BufferCursor(MemoryStore storage, int offset)
        {
            // Keeps a reference to the given store, so no bytes are copied. The offset is taken
            // exactly as given.
            this.Storage = storage;
            this.Offset = offset;
        }

        [SpecialName]
        public static BufferCursor FromPointer(ref BufferPointer pointer)
        {
            // Carries over the pointer's storage and byte offset unchanged, so the cursor and the
            // pointer address the same first byte.
            BufferCursor cursor = new BufferCursor(pointer.Storage, pointer.Offset);
            BufferCursor result = cursor;
            return result;
        }

        [SpecialName]
        public static BufferCursor FromInterval(ref Cursor2 interval)
        {
            // The `as` cast yields a null Storage when the interval's Page is not a MemoryStore.
            // No error is raised at this point; the cursor simply compares as null-storage from
            // then on.
            BufferCursor cursor = new BufferCursor((object) interval.Page as MemoryStore, interval.Offset);
            BufferCursor result = cursor;
            return result;
        }

        [SpecialName]
        public static BufferCursor Unbox(System.ValueType boxed)
        {
            // A null box becomes the default cursor (null Storage, Offset 0). IsSameCursor treats
            // that same value as equal to null.
            if (object.ReferenceEquals(boxed, null))
            {
                BufferCursor empty = new BufferCursor();
                return empty;
            }
            // The unboxing cast throws InvalidCastException if the box holds any value type other
            // than BufferCursor.
            BufferCursor cursor = new BufferCursor(((BufferCursor) boxed).Storage, ((BufferCursor) boxed).Offset);
            BufferCursor result = cursor;
            return result;
        }

        [SpecialName] [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsSameCursor(System.ValueType left, System.ValueType right)
        {
            bool result;
            // Two nulls are equal. A null and a boxed cursor are equal only when that cursor's
            // Storage is null, whatever its Offset. Otherwise both the storage reference and the
            // byte offset must match, so two cursors over one store at offsets 8 and 16 differ.
            if (object.ReferenceEquals(left, null) && object.ReferenceEquals(right, null))
            {
                result = true;
            }
            else if (object.ReferenceEquals(left, null))
            {
                result = object.ReferenceEquals(((BufferCursor) right).Storage, null);
            }
            else if (object.ReferenceEquals(right, null))
            {
                result = object.ReferenceEquals(((BufferCursor) left).Storage, null);
            }
            else
            {
                int matches;
                // This compares Storage by reference identity, not by content. Two distinct stores
                // holding identical bytes never compare equal.
                if (object.ReferenceEquals(((BufferCursor) left).Storage, ((BufferCursor) right).Storage) && (((BufferCursor) left).Offset == ((BufferCursor) right).Offset))
                {
                    matches = 1;
                }
                else
                {
                    matches = 0;
                }
                result = matches != 0;
            }
            return result;
        }

        [SpecialName] [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsSameCursorRef(ref BufferCursor left, ref BufferCursor right)
        {
            // Same test as the boxed form without the null branches. Two default cursors compare
            // equal, because both Storage fields are null and both offsets are 0.
            return object.ReferenceEquals(left.Storage, right.Storage) && (left.Offset == right.Offset);
        }

        [return: MarshalAs(UnmanagedType.U1)] [SpecialName]
        public static bool Differs(System.ValueType left, System.ValueType right)
        {
            // Exact negation of IsSameCursor, null rules included, so a null box differs from any
            // cursor whose Storage is set.
            return !IsSameCursor(left, right);
        }

        [return: MarshalAs(UnmanagedType.U1)] [SpecialName]
        public static bool DiffersRef(ref BufferCursor left, ref BufferCursor right)
        {
            return !IsSameCursorRef(ref left, ref right);
        }

        [IndexerName("Values")]
        public ulong this[int index]
        {
            get
            {
                // Reads slot index at byte Offset + index*8. For example, Offset 16 and index 2
                // read the eight bytes starting at byte 32. A negative index reaches before
                // Offset, and there is no range check at this level.
                return this.Storage.GetUInt64(this.Offset + (index * 8));
            }
            set
            {
                // Writes eight bytes at the same position the getter reads. The change is visible
                // to every cursor sharing this Storage.
                this.Storage.SetUInt64(this.Offset + (index * 8), value);
            }
        }
        [SpecialName]
        public static BufferCursor Advance(ref BufferCursor cursor, int count)
        {
            // Returns a new cursor count slots further on and leaves the argument untouched. For
            // example, Offset 8 advanced by 3 becomes 32.
            BufferCursor moved = new BufferCursor(cursor.Storage, cursor.Offset + (count * 8));
            BufferCursor result = moved;
            return result;
        }

        [SpecialName]
        public static int Distance(ref BufferCursor left, ref BufferCursor right)
        {
            // Slot difference, computed as left minus right with integer division. Offsets 40 and
            // 16 give 3. A gap that is not a multiple of 8, such as 20, truncates toward zero to
            // 2.
            return ((left.Offset - right.Offset) / 8);
        }

        [SpecialName]
        public static BufferCursor Retreat(ref BufferCursor cursor, int count)
        {
            // Moves back count slots. Offset 8 retreated by 2 gives -8, and nothing here stops a
            // negative offset.
            BufferCursor moved = new BufferCursor(cursor.Storage, cursor.Offset - (count * 8));
            BufferCursor result = moved;
            return result;
        }

        [SpecialName]
        public static Reader ToReader(ref BufferCursor cursor)
        {
            // Builds a nested Reader fixed at the cursor's current byte offset, then casts
            // PassThrough's result back to Reader. Later moves of the cursor do not move that
            // reader.
            Reader result = (Reader) ByteSearch.PassThrough(new Reader(cursor.Storage, cursor.Offset));
            return result;
        }

        [SpecialName]
        public static Cursor2 ToInterval(ref BufferCursor cursor)
        {
            // The interval gets the same storage and byte offset. FromInterval maps it back,
            // provided its Page is still a MemoryStore.
            Cursor2 interval = new Cursor2(cursor.Storage, cursor.Offset);
            Cursor2 result = interval;
            return result;
        }

        public static void WriteFrom(ref Cursor2 source, ref BufferCursor destination, int count)
        {
            // count goes to CopyBytes unchanged, unlike the indexer and Advance, which multiply by
            // 8. The destination position comes first in the call and the source second.
            destination.Storage.CopyBytes(destination.Offset, source.Page, source.Offset, count);
        }

        public static void Fill(BufferCursor cursor, byte value, int count)
        {
            // Writes value into count consecutive bytes, one at a time, starting at Offset. A
            // count of zero or less writes nothing. The cursor is passed by value, but Storage is
            // shared, so every holder sees the filled bytes.
            int index = 0;
            while (index < count)
            {
                cursor.Storage.SetByte(cursor.Offset + index, value);
                index++;
            }
        }

        [SpecialName]
        public static BufferPointer ToPointer(ref BufferCursor cursor)
        {
            BufferPointer pointer = new BufferPointer(cursor.Storage, cursor.Offset);
            BufferPointer result = pointer;
            return result;
        }

        /// <summary>
        /// Accessor bound to one 8-byte slot at a fixed byte offset. It never moves, so every
        /// ReadValue and WriteValue call hits the same eight bytes.
        /// </summary>
        public class Reader
        {
            // Fields
            private MemoryStore storage;
            private int offset;

            // Methods
            public Reader(MemoryStore storage, int offset)
            {
                this.storage = storage;
                this.offset = offset;
            }

            [SpecialName]
            public ulong ReadValue()
            {
                ulong result = this.storage.GetUInt64(this.offset);
                return result;
            }

            public void WriteValue(ulong value)
            {
                this.storage.SetUInt64(this.offset, value);
            }
        }
    }

    /// <summary>
    /// A position inside an ElementItem array, held as the array plus an index. Equality uses array
    /// identity and index, as BufferCursor does, but Skip moves by whole elements rather than
    /// bytes.
    /// </summary>
    internal struct ElementCursor
    {
        public ElementItem[] Elements;
        public int Index;

        // Methods
        public ElementCursor(ElementItem[] elements)
        {
            this.Elements = elements;
            this.Index = 0;
        }

        public ElementCursor(ElementItem[] elements, int index)
        {
            this.Elements = elements;
            this.Index = index;
        }

        public ElementCursor(uint count)
        {
            try
            {
                // An exception during allocation, such as a count too large for memory, is caught
                // here. Elements is left null with Index 0, so callers must check Elements before
                // use.
                this.Elements = new ElementItem[count];
            }
            catch (Exception)
            {
                this.Elements = null;
            }
            this.Index = 0;
        }

        [SpecialName]
        public static ElementCursor Unbox(System.ValueType boxed)
        {
            // A null box yields a default cursor with null Elements, which IsSameElements treats
            // as equal to null.
            if (object.ReferenceEquals(boxed, null))
            {
                ElementCursor empty = new ElementCursor();
                return empty;
            }
            ElementCursor cursor = new ElementCursor(((ElementCursor) boxed).Elements, ((ElementCursor) boxed).Index);
            ElementCursor result = cursor;
            return result;
        }

        [SpecialName]
        public static ref ElementItem FirstElement(ref ElementCursor cursor)
        {
            // Returns a reference to element 0 whatever Index is, so writes through it change the
            // shared array. A null or empty array makes this throw.
            return ref cursor.Elements[0];
        }

        [return: MarshalAs(UnmanagedType.U1)] [SpecialName]
        public static bool IsSameElements(System.ValueType left, System.ValueType right)
        {
            bool result;
            if (object.ReferenceEquals(left, null) && object.ReferenceEquals(right, null))
            {
                result = true;
            }
            else if (object.ReferenceEquals(left, null))
            {
                result = object.ReferenceEquals(((ElementCursor) right).Elements, null);
            }
            else if (object.ReferenceEquals(right, null))
            {
                result = object.ReferenceEquals(((ElementCursor) left).Elements, null);
            }
            else
            {
                int matches;
                if (object.ReferenceEquals(((ElementCursor) left).Elements, ((ElementCursor) right).Elements) && (((ElementCursor) left).Index == ((ElementCursor) right).Index))
                {
                    matches = 1;
                }
                else
                {
                    matches = 0;
                }
                result = matches != 0;
            }
            return result;
        }

        [SpecialName] [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsSameElementsRef(ref ElementCursor left, ref ElementCursor right)
        {
            // Unboxed form of the same test. Copies of one cursor stay equal until either one is
            // Skipped.
            return object.ReferenceEquals(left.Elements, right.Elements) && (left.Index == right.Index);
        }

        [return: MarshalAs(UnmanagedType.U1)] [SpecialName]
        public static bool Differs(System.ValueType left, System.ValueType right)
        {
            return !IsSameElements(left, right);
        }

        [return: MarshalAs(UnmanagedType.U1)] [SpecialName]
        public static bool DiffersRef(ref ElementCursor left, ref ElementCursor right)
        {
            return !IsSameElementsRef(ref left, ref right);
        }

        [SpecialName]
        public static ElementCursor Skip(ref ElementCursor cursor, int count)
        {
            // Adds count to Index with no bounds check. Index can pass the array length or go
            // negative, and the problem shows only when an element is accessed.
            ElementCursor moved = new ElementCursor(cursor.Elements, cursor.Index + count);
            ElementCursor result = moved;
            return result;
        }
    }

    /// <summary>
    /// Treats its record's Data as the start of a packed run of 16-byte records, which the indexer
    /// reads and writes by position. Equality goes through BufferPointer.AreEqual on the records'
    /// buffers.
    /// </summary>
    internal struct RecordView
    {
        private Record record;

        // Methods
        public RecordView(BufferPointer buffer)
        {
            // Wraps the buffer in a new Record without copying any bytes, so the view works on the
            // caller's storage.
            this.record = new Record(buffer);
        }

        public RecordView(Record record)
        {
            this.record = record;
        }

        [SpecialName]
        public static RecordView FromRecord(Record record)
        {
            RecordView view = new RecordView(record);
            RecordView result = view;
            return result;
        }

        [SpecialName]
        public static RecordView FromRef(BufferPointer buffer)
        {
            RecordView view = new RecordView(buffer);
            RecordView result = view;
            return result;
        }

        [SpecialName]
        public static BufferPointer ToRef(RecordView view)
        {
            // Reads view.record.Data through Record.ToBuffer, so it needs a non-null record.
            // IsEqual calls it only for views whose record is set.
            BufferPointer result = Record.ToBuffer(view.record);
            return result;
        }

        [SpecialName]
        public Record GetRecord()
        {
            Record result = this.record;
            return result;
        }

        [SpecialName]
        public Record ReadRecord()
        {
            // Returns the same record reference as GetRecord and RecordOf. No separate copy is
            // made.
            Record result = this.record;
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)] [SpecialName]
        public static bool IsEqual(RecordView left, RecordView right)
        {
            bool result;
            // Two null-record views are equal. When only one side is null, that side is
            // represented by BufferPointer.FromValue(null) and compared with the other side's
            // buffer. Otherwise the two records' buffers are compared by AreEqual.
            if ((left.record == null) && (right.record == null))
            {
                result = true;
            }
            else if (left.record == null)
            {
                BufferPointer rightBuffer = ToRef(right);
                BufferPointer nullBuffer = BufferPointer.FromValue((System.ValueType) null);
                result = BufferPointer.AreEqual(ref nullBuffer, ref rightBuffer);
            }
            else if (right.record == null)
            {
                BufferPointer nullBuffer = BufferPointer.FromValue((System.ValueType) null);
                BufferPointer leftBuffer = ToRef(left);
                result = BufferPointer.AreEqual(ref leftBuffer, ref nullBuffer);
            }
            else
            {
                BufferPointer rightBuffer = ToRef(right);
                BufferPointer leftBuffer = ToRef(left);
                result = BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
            }
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)] [SpecialName]
        public static bool NotEqual(RecordView left, RecordView right)
        {
            // Exact negation of IsEqual, including its null handling.
            return !IsEqual(left, right);
        }

        [SpecialName]
        public static Record RecordOf(RecordView view)
        {
            Record result = view.record;
            return result;
        }

        [IndexerName("Records")]
        public Record this[int index]
        {
            get
            {
                // Record slot index starts at Data + 16*index, so index 3 starts at byte 48. The
                // new Record wraps that position without copying, so field writes through it
                // change the packed storage directly.
                Record slot = new Record(BufferPointer.Add(ref this.record.Data, ((int) Record.HeaderSize()) * index));
                Record result = (Record) ByteSearch.PassThrough(slot);
                return result;
            }
            set
            {
                // Copies exactly HeaderSize (16) bytes from the assigned record's buffer into the
                // slot. Later changes to the assigned record do not reach the slot.
                BufferPointer slot = BufferPointer.Add(ref this.record.Data, ((int) Record.HeaderSize()) * index);
                BytePointer pointer = BufferPointer.ToBytePointer(ref value.Data);
                BufferPointer.CopyFromBytes(ref pointer, ref slot, (int) Record.HeaderSize());
            }
        }
    }

    /// <summary>
    /// A fixed 16-byte layout read and written directly in the buffer Data points to. Every
    /// property computes a fresh position from Data, so nothing is cached and each read sees the
    /// current bytes. Kind, Tag, Level and Mode are bytes 0 to 3; Version is bytes 4 and 5;
    /// Reserved, Status and Extra are bytes 6, 7 and 8; Payload starts at 9; Checksum is bytes 14
    /// and 15.
    /// </summary>
    internal class Record
    {
        public BufferPointer Data;

        // Methods
        public Record(Record source)
        {
            ref BufferPointer data = ref this.Data;
            // Takes source's Data, so both records address the same bytes. No bytes are duplicated
            // here, unlike CopyFrom.
            data = source.Data;
        }

        public Record(BufferPointer buffer)
        {
            this.Data = buffer;
        }

        public Record()
        {
            // Gives the record its own zero-filled 16-byte buffer, so every field reads 0 until it
            // is set.
            BufferPointer buffer = new BufferPointer(new ByteArrayMemory(new byte[HeaderSize()]), 0);
            this.Data = buffer;
        }

        [SpecialName]
        public static Record Copy(Record source)
        {
            // Returns the same reference; no new Record is made, so changes through the result
            // show in source.
            Record result = source;
            return result;
        }

        [SpecialName]
        public static BytePointer ToBytePointer(Record record)
        {
            // Exposes the record's start as a BytePointer. This is the form the CopyFromBytes
            // calls here take as their source.
            BytePointer result = BufferPointer.ToBytePointer(ref record.Data);
            return result;
        }

        [SpecialName]
        public static BufferPointer ToBuffer(Record record)
        {
            BufferPointer result = record.Data;
            return result;
        }

        [SpecialName]
        public Record CopyFrom(Record source)
        {
            BytePointer pointer = BufferPointer.ToBytePointer(ref source.Data);
            // Copies exactly 16 bytes from source's buffer into this record's buffer, then returns
            // this so calls can be chained. Source and this may share storage; this code does not
            // check for that.
            BufferPointer.CopyFromBytes(ref pointer, ref this.Data, (int) HeaderSize());
            Record self = this;
            return self;
        }

        public static uint HeaderSize()
        {
            // 0x10 is 16, the span covered by the fields at offsets 0 to 15. It is also the stride
            // RecordView's indexer uses between records.
            uint result = 0x10;
            return result;
        }

        // Properties
        public byte Kind
        {
            get
            {
                BufferPointer position = BufferPointer.Add(ref this.Data, 0);
                byte result = BufferPointer.ToReader(ref position).ReadByte();
                return result;
            }
            set
            {
                BufferPointer position = BufferPointer.Add(ref this.Data, 0);
                BufferPointer.ToReader(ref position).WriteByte(value);
            }
        }
        public byte Tag
        {
            get
            {
                BufferPointer position = BufferPointer.Add(ref this.Data, 1);
                byte result = BufferPointer.ToReader(ref position).ReadByte();
                return result;
            }
            set
            {
                BufferPointer position = BufferPointer.Add(ref this.Data, 1);
                BufferPointer.ToReader(ref position).WriteByte(value);
            }
        }
        public byte Level
        {
            get
            {
                BufferPointer position = BufferPointer.Add(ref this.Data, 2);
                byte result = BufferPointer.ToReader(ref position).ReadByte();
                return result;
            }
            set
            {
                BufferPointer position = BufferPointer.Add(ref this.Data, 2);
                BufferPointer.ToReader(ref position).WriteByte(value);
            }
        }
        public byte Mode
        {
            get
            {
                BufferPointer position = BufferPointer.Add(ref this.Data, 3);
                byte result = BufferPointer.ToReader(ref position).ReadByte();
                return result;
            }
            set
            {
                BufferPointer position = BufferPointer.Add(ref this.Data, 3);
                BufferPointer.ToReader(ref position).WriteByte(value);
            }
        }
        public ushort Version
        {
            get
            {
                // Two-byte field over bytes 4 and 5, read through ShortCursor's reader. The byte
                // order is whatever that reader uses.
                BufferPointer position = BufferPointer.Add(ref this.Data, 4);
                ShortCursor cursor = ShortCursor.FromBuffer(ref position);
                ushort result = ShortCursor.ToReader(ref cursor).Read();
                return result;
            }
            set
            {
                BufferPointer position = BufferPointer.Add(ref this.Data, 4);
                ShortCursor cursor = ShortCursor.FromBuffer(ref position);
                ShortCursor.ToReader(ref cursor).Write(value);
            }
        }
        public byte Reserved
        {
            get
            {
                // Single byte at offset 6, between the Version field and Status.
                BufferPointer position = BufferPointer.Add(ref this.Data, 6);
                byte result = BufferPointer.ToReader(ref position).ReadByte();
                return result;
            }
            set
            {
                BufferPointer position = BufferPointer.Add(ref this.Data, 6);
                BufferPointer.ToReader(ref position).WriteByte(value);
            }
        }
        public byte Status
        {
            get
            {
                BufferPointer position = BufferPointer.Add(ref this.Data, 7);
                byte result = BufferPointer.ToReader(ref position).ReadByte();
                return result;
            }
            set
            {
                BufferPointer position = BufferPointer.Add(ref this.Data, 7);
                BufferPointer.ToReader(ref position).WriteByte(value);
            }
        }
        public byte Extra
        {
            get
            {
                BufferPointer position = BufferPointer.Add(ref this.Data, 8);
                byte result = BufferPointer.ToReader(ref position).ReadByte();
                return result;
            }
            set
            {
                BufferPointer position = BufferPointer.Add(ref this.Data, 8);
                BufferPointer.ToReader(ref position).WriteByte(value);
            }
        }
        public BufferPointer Payload
        {
            get
            {
                // Returns only a position, not a copy. The bytes from 9 to 13 lie between Extra
                // and Checksum, and writes through the returned pointer change the record in
                // place.
                BufferPointer position = BufferPointer.Add(ref this.Data, 9);
                return position;
            }
        }
        public ushort Checksum
        {
            get
            {
                // Final two bytes of the record, 14 and 15, read with the same ShortCursor path as
                // Version.
                BufferPointer position = BufferPointer.Add(ref this.Data, 14);
                ShortCursor cursor = ShortCursor.FromBuffer(ref position);
                ushort result = ShortCursor.ToReader(ref cursor).Read();
                return result;
            }
            set
            {
                BufferPointer position = BufferPointer.Add(ref this.Data, 14);
                ShortCursor cursor = ShortCursor.FromBuffer(ref position);
                ShortCursor.ToReader(ref cursor).Write(value);
            }
        }
    }

    /// <summary>
    /// State for image kind 30, which Dispatcher pairs with CloseArchive, GetArchiveGeometry and
    /// ReadFromArchive. Its two work buffers are created on first access through the properties.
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
        public static ArchiveState Self(ArchiveState source)
        {
            // Identity function; CopyFrom passes its result as the source of the field copy.
            ArchiveState result = source;
            return result;
        }

        [SpecialName]
        public ArchiveState CopyFrom(ArchiveState source)
        {
            // Field copying is done entirely by ByteSearch.CopyFieldValues, and then this is
            // returned for chaining.
            ByteSearch.CopyFieldValues(Self(source), this);
            ArchiveState self = this;
            return self;
        }

        // Properties
        public BufferPointer FirstBufferProperty
        {
            get
            {
                // On first access, when the field equals null, a pointer is allocated with the
                // constructor argument 0xa2 and stored. Later calls return that same pointer.
                // Assigning FirstBuffer directly skips this allocation.
                if (BufferPointer.AreEqual(this.FirstBuffer, null))
                {
                    BufferPointer allocated = new BufferPointer(0xa2);
                    this.FirstBuffer = allocated;
                    BufferPointer created = this.FirstBuffer;
                    return created;
                }
                BufferPointer existing = this.FirstBuffer;
                return existing;
            }
        }
        public BufferPointer SecondBufferProperty
        {
            get
            {
                // Same lazy rule as FirstBufferProperty, applied to the second buffer
                // independently. Touching one property never allocates the other.
                if (BufferPointer.AreEqual(this.SecondBuffer, null))
                {
                    BufferPointer allocated = new BufferPointer(0xa2);
                    this.SecondBuffer = allocated;
                    BufferPointer created = this.SecondBuffer;
                    return created;
                }
                BufferPointer existing = this.SecondBuffer;
                return existing;
            }
        }
    }

    /// <summary>
    /// State for image kind 0, used by CloseWriter, GetWriterGeometry and ReadFromWriter.
    /// Compressor is created once per instance and cannot be replaced afterwards.
    /// </summary>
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
        public static Writer Self(Writer source)
        {
            Writer result = source;
            return result;
        }

        [SpecialName]
        public Writer CopyFrom(Writer source)
        {
            ByteSearch.CopyFieldValues(Self(source), this);
            Writer self = this;
            return self;
        }
    }

    /// <summary>
    /// State for image kind 9. Control is created by the constructor and is readonly; the remaining
    /// fields start at their defaults.
    /// </summary>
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
        public static Packer Self(Packer source)
        {
            Packer result = source;
            return result;
        }

        [SpecialName]
        public Packer CopyFrom(Packer source)
        {
            ByteSearch.CopyFieldValues(Self(source), this);
            Packer self = this;
            return self;
        }
    }

    /// <summary>
    /// State for image kind 10, wrapping one FileState that is created along with the object.
    /// </summary>
    internal class Slot
    {
        public readonly FileState State = new FileState();

        // Methods
        [SpecialName]
        public static Slot Self(Slot source)
        {
            Slot result = source;
            return result;
        }

        [SpecialName]
        public Slot CopyFrom(Slot source)
        {
            ByteSearch.CopyFieldValues(Self(source), this);
            Slot self = this;
            return self;
        }
    }

    /// <summary>
    /// Distinct from the nested BufferCursor.Reader; inside BufferCursor, the name Reader resolves
    /// to the nested class. Dispatcher's kind 14 handlers cast their state to FileContext, not to
    /// this class.
    /// </summary>
    internal class Reader
    {
        public DiskGeometry2 Geometry;
        public FileStream Stream;
        public UIntPointer Table;
        public uint Count;
        public uint BlockSize;

        // Methods
        [SpecialName]
        public static Reader Self(Reader source)
        {
            Reader result = source;
            return result;
        }

        [SpecialName]
        public Reader CopyFrom(Reader source)
        {
            ByteSearch.CopyFieldValues(Self(source), this);
            Reader self = this;
            return self;
        }
    }

    internal partial class Scanner
    {
        /// <summary>
        /// State for image kind 15, whose reads go through ByteSearch.ReadSectors.
        /// </summary>
        public DiskGeometry2 Geometry;
        public uint Count;
        public VectorSlice Vectors;
        public byte Flag;

        // Methods
        [SpecialName]
        public Scanner CopyFrom(Scanner source)
        {
            ByteSearch.CopyFieldValues(Self(source), this);
            Scanner self = this;
            return self;
        }
    }

    /// <summary>
    /// State for image kind 18, used by CloseEncryptor, GetEncryptorGeometry and ReadFromEncryptor.
    /// Header and Decompressor are fixed per instance, while Cipher is a plain field.
    /// </summary>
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
        /// Cursor over the primary table's 8-byte entries, paired with PrimaryOffset, PrimarySize
        /// and PrimaryCount. SecondaryTable has the matching fields below.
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
        /// <summary>
        /// No value is assigned in this class, so it stays null until set elsewhere.
        /// </summary>
        public RijndaelManaged Cipher;

        // Methods
        public Encryptor()
        {
            this.Header = new HeaderRecord2();
            this.Decompressor = new Compression.CompressionStream();
        }

        [SpecialName]
        public static Encryptor Self(Encryptor source)
        {
            Encryptor result = source;
            return result;
        }

        [SpecialName]
        public Encryptor CopyFrom(Encryptor source)
        {
            ByteSearch.CopyFieldValues(Self(source), this);
            Encryptor self = this;
            return self;
        }
    }

    /// <summary>
    /// State for image kind 19. Channel is created by the constructor and is readonly.
    /// </summary>
    internal class Decoder
    {
        public DiskGeometry2 Geometry;
        public FileStream Stream;
        public readonly ChannelConfig Channel;
        public UIntPointer Table;
        public uint Count;
        public uint BlockStride;
        /// <summary>
        /// Another Decoder of the same class. The chain this forms has no depth limit or cycle
        /// check here.
        /// </summary>
        public Decoder Parent;

        // Methods
        public Decoder()
        {
            this.Channel = new ChannelConfig();
        }

        [SpecialName]
        public static Decoder Self(Decoder source)
        {
            Decoder result = source;
            return result;
        }

        [SpecialName]
        public Decoder CopyFrom(Decoder source)
        {
            ByteSearch.CopyFieldValues(Self(source), this);
            Decoder self = this;
            return self;
        }
    }

    /// <summary>
    /// State for image kind 28, wrapping one FileState created with the object.
    /// </summary>
    internal class Splitter
    {
        public readonly FileState State = new FileState();

        // Methods
        [SpecialName]
        public static Splitter Self(Splitter source)
        {
            Splitter result = source;
            return result;
        }

        [SpecialName]
        public Splitter CopyFrom(Splitter source)
        {
            ByteSearch.CopyFieldValues(Self(source), this);
            Splitter self = this;
            return self;
        }
    }

    /// <summary>
    /// State for image kind 29; its reads go through the same ReadImageBytes name as Encryptor's.
    /// </summary>
    internal class Joiner
    {
        public readonly FileState State = new FileState();

        // Methods
        [SpecialName]
        public static Joiner Self(Joiner source)
        {
            Joiner result = source;
            return result;
        }

        [SpecialName]
        public Joiner CopyFrom(Joiner source)
        {
            ByteSearch.CopyFieldValues(Self(source), this);
            Joiner self = this;
            return self;
        }
    }

    /// <summary>
    /// State for image kind 31, which holds separate source and target streams and two tables.
    /// </summary>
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
        public static Loader Self(Loader source)
        {
            Loader result = source;
            return result;
        }

        [SpecialName]
        public Loader CopyFrom(Loader source)
        {
            ByteSearch.CopyFieldValues(Self(source), this);
            Loader self = this;
            return self;
        }
    }

    /// <summary>
    /// State for image kind 33. Saver and Slot share the CloseContext and ReadFromContext names,
    /// and the argument type selects the overload.
    /// </summary>
    internal class Saver
    {
        public a.ImageStream Image;
        public DiskGeometry2 Geometry;
        public byte Flag;
        public BufferPointer Buffer;
        public byte Mode;

        // Methods
        [SpecialName]
        public static Saver Self(Saver source)
        {
            Saver result = source;
            return result;
        }

        [SpecialName]
        public Saver CopyFrom(Saver source)
        {
            ByteSearch.CopyFieldValues(Self(source), this);
            Saver self = this;
            return self;
        }
    }

    /// <summary>
    /// Four parallel handler tables indexed by kind number. A kind's open, close, geometry and read
    /// entries all sit at the same index.
    /// </summary>
    internal struct Dispatcher
    {
        // Fields
        public static FormatEntry[] OpenHandlers;
        public static CloseEntry[] CloseHandlers;
        public static GeometryEntry[] GeometryHandlers;
        public static ReadEntry[] ReadHandlers;
        /// <summary>
        /// Filled once by the static constructor as a list of six entries.
        /// </summary>
        public static DiskGeometry2[] KnownGeometries;

        /// <summary>
        /// Each format sits at the kind number its opener stores in Tag.Kind (0..34). Slots with
        /// no format stay null; ExecuteAt skips them. KnownGeometries lists the raw floppy sizes
        /// the floppy formats accept, in FindGeometry's search order.
        /// </summary>
        static Dispatcher()
        {
            // The four arrays are sized together, so that Register can write one index into each
            // of them.
            OpenHandlers = new FormatEntry[35];
            CloseHandlers = new CloseEntry[35];
            GeometryHandlers = new GeometryEntry[35];
            ReadHandlers = new ReadEntry[35];
            // Sixteen kinds are registered: 0, 9, 10, 14 to 19, 26 to 31 and 33. Every other index
            // from 0 to 34 stays null in all four tables.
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
            // Each entry gets its total sector count from Floppy. For example, 80 cylinders by 18
            // sectors gives 2880 sectors, which at 512 bytes each is 1,474,560 bytes.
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
            // A kind above 34 throws IndexOutOfRangeException. Registering a kind twice overwrites
            // all four of its entries.
            OpenHandlers[kind] = open;
            CloseHandlers[kind] = close;
            GeometryHandlers[kind] = geometry;
            ReadHandlers[kind] = read;
        }

        private static DiskGeometry2 Floppy(uint cylinders, uint sectorsPerTrack, uint sectorSize)
        {
            DiskGeometry2 geometry = new DiskGeometry2();
            geometry.Cylinders = cylinders;
            // Head count is fixed at 2 for every entry built here.
            geometry.Heads = 2;
            geometry.SectorsPerTrack = sectorsPerTrack;
            geometry.SectorSize = sectorSize;
            // Total is cylinders * 2 * sectorsPerTrack. For example, 77 and 8 give 1232 sectors,
            // which at 1024 bytes each is 1,261,568 bytes.
            geometry.TotalSectors = cylinders * 2 * sectorsPerTrack;
            return geometry;
        }

        // Methods
        public static void CloseWriter(object state)
        {
            // Each close handler casts state to its kind's class, so a state object from another
            // kind throws InvalidCastException.
            ByteSearch.DisposeLoader((Writer) state);
        }

        public static void ClosePacker(object state)
        {
            ByteSearch.DisposeExtendedState((Packer) state);
        }

        public static void CloseSlot(object state)
        {
            ByteSearch.CloseContext((Slot) state);
        }

        public static void CloseReader(object state)
        {
            // Kind 14's state is a FileContext, the same class its geometry and read handlers cast
            // to.
            ByteSearch.ReleaseState((FileContext) state);
        }

        public static void CloseScanner(object state)
        {
            ByteSearch.ReleaseCursor((Scanner) state);
        }

        public static void ClosePageWriter(object state)
        {
            ByteSearch.CloseRedoImage((PageWriter) state);
        }

        public static void CloseTableWriter(object state)
        {
            ByteSearch.CloseGrowingImage((TableWriter) state);
        }

        public static void CloseEncryptor(object state)
        {
            ByteSearch.DisposeDiskContext((Encryptor) state);
        }

        public static void CloseDecoder(object state)
        {
            ByteSearch.DisposeLayeredState((Decoder) state);
        }

        /// <summary>
        /// ResetDiskState is the FDI call that closes the file (CloseDiskState only clears fields).
        /// </summary>
        public static void CloseFileHost(object state)
        {
            ByteSearch.ResetDiskState((FileHost) state);
        }

        public static void CloseIndexWriter(object state)
        {
            ByteSearch.CloseSnapshotImage((IndexWriter) state);
        }

        public static void CloseSplitter(object state)
        {
            ByteSearch.CloseFileStream((Splitter) state);
        }

        public static void CloseJoiner(object state)
        {
            ByteSearch.ReleaseImageStream((Joiner) state);
        }

        public static void CloseArchive(object state)
        {
            ByteSearch.ReleaseSession((ArchiveState) state);
        }

        public static void CloseLoader(object state)
        {
            ByteSearch.ReleaseReaderState((Loader) state);
        }

        public static void CloseSaver(object state)
        {
            ByteSearch.CloseContext((Saver) state);
        }

        /// <summary>
        /// Each geometry handler fills the caller's geometry through the ref parameter. The state
        /// is cast the same way as in the close handler of the same kind.
        /// </summary>
        public static void GetWriterGeometry(object state, ref DiskGeometry2 geometry)
        {
            ByteSearch.GetLoaderGeometry((Writer) state, ref geometry);
        }

        public static void GetPackerGeometry(object state, ref DiskGeometry2 geometry)
        {
            ByteSearch.GetGeometry((Packer) state, ref geometry);
        }

        public static void GetSlotGeometry(object state, ref DiskGeometry2 geometry)
        {
            ByteSearch.GetContextGeometry((Slot) state, ref geometry);
        }

        public static void GetReaderGeometry(object state, ref DiskGeometry2 geometry)
        {
            // For kind 14, the geometry comes from GetHeader on the FileContext.
            ByteSearch.GetHeader((FileContext) state, ref geometry);
        }

        public static void GetScannerGeometry(object state, ref DiskGeometry2 geometry)
        {
            ByteSearch.GetGeometry((Scanner) state, ref geometry);
        }

        public static void GetPageWriterGeometry(object state, ref DiskGeometry2 geometry)
        {
            ByteSearch.GetRedoGeometry((PageWriter) state, ref geometry);
        }

        public static void GetTableWriterGeometry(object state, ref DiskGeometry2 geometry)
        {
            ByteSearch.GetGrowingGeometry((TableWriter) state, ref geometry);
        }

        public static void GetEncryptorGeometry(object state, ref DiskGeometry2 geometry)
        {
            ByteSearch.GetImageGeometry((Encryptor) state, ref geometry);
        }

        public static void GetDecoderGeometry(object state, ref DiskGeometry2 geometry)
        {
            ByteSearch.GetLayerGeometry((Decoder) state, ref geometry);
        }

        public static void GetFileHostGeometry(object state, ref DiskGeometry2 geometry)
        {
            ByteSearch.GetDiskGeometry((FileHost) state, ref geometry);
        }

        public static void GetIndexWriterGeometry(object state, ref DiskGeometry2 geometry)
        {
            ByteSearch.GetSnapshotGeometry((IndexWriter) state, ref geometry);
        }

        public static void GetSplitterGeometry(object state, ref DiskGeometry2 geometry)
        {
            ByteSearch.GetFileGeometry((Splitter) state, ref geometry);
        }

        public static void GetJoinerGeometry(object state, ref DiskGeometry2 geometry)
        {
            ByteSearch.ReadImageGeometry((Joiner) state, ref geometry);
        }

        public static void GetArchiveGeometry(object state, ref DiskGeometry2 geometry)
        {
            ByteSearch.GetGeometry((ArchiveState) state, ref geometry);
        }

        public static void GetLoaderGeometry(object state, ref DiskGeometry2 geometry)
        {
            ByteSearch.GetReaderParams((Loader) state, ref geometry);
        }

        public static void GetSaverGeometry(object state, ref DiskGeometry2 geometry)
        {
            ByteSearch.GetGeometry((Saver) state, ref geometry);
        }

        public static int ReadFromWriter(object state, long offset, uint count, BufferPointer buffer)
        {
            // Each read handler forwards offset, count and buffer unchanged and returns the int
            // that ByteSearch's reader gives. This layer adds no checks on offset or count.
            int result = ByteSearch.ReadBytes((Writer) state, offset, count, buffer);
            return result;
        }

        public static int ReadFromPacker(object state, long offset, uint count, BufferPointer buffer)
        {
            int result = ByteSearch.ReadRange((Packer) state, offset, count, buffer);
            return result;
        }

        public static int ReadFromSlot(object state, long offset, uint count, BufferPointer buffer)
        {
            int result = ByteSearch.ReadFromContext((Slot) state, offset, count, buffer);
            return result;
        }

        public static int ReadFromReader(object state, long offset, uint count, BufferPointer buffer)
        {
            // Overload chosen by FileContext. It shares the ReadBytes name with the Writer handler
            // but takes a different state class.
            int result = ByteSearch.ReadBytes((FileContext) state, offset, count, buffer);
            return result;
        }

        public static int ReadFromScanner(object state, long offset, uint count, BufferPointer buffer)
        {
            int result = ByteSearch.ReadSectors((Scanner) state, offset, count, buffer);
            return result;
        }

        public static int ReadFromPageWriter(object state, long offset, uint count, BufferPointer buffer)
        {
            int result = ByteSearch.ReadRedoData((PageWriter) state, offset, count, buffer);
            return result;
        }

        public static int ReadFromTableWriter(object state, long offset, uint count, BufferPointer buffer)
        {
            int result = ByteSearch.ReadGrowingData((TableWriter) state, offset, count, buffer);
            return result;
        }

        public static int ReadFromEncryptor(object state, long offset, uint count, BufferPointer buffer)
        {
            int result = ByteSearch.ReadImageBytes((Encryptor) state, offset, count, buffer);
            return result;
        }

        public static int ReadFromDecoder(object state, long offset, uint count, BufferPointer buffer)
        {
            int result = ByteSearch.ReadLayerBytes((Decoder) state, offset, count, buffer);
            return result;
        }

        public static int ReadFromFileHost(object state, long offset, uint count, BufferPointer buffer)
        {
            int result = ByteSearch.ReadDiskBlock((FileHost) state, offset, count, buffer);
            return result;
        }

        public static int ReadFromIndexWriter(object state, long offset, uint count, BufferPointer buffer)
        {
            int result = ByteSearch.ReadExtent((IndexWriter) state, offset, count, buffer);
            return result;
        }

        public static int ReadFromSplitter(object state, long offset, uint count, BufferPointer buffer)
        {
            int result = ByteSearch.ReadFileSectors((Splitter) state, offset, count, buffer);
            return result;
        }

        public static int ReadFromJoiner(object state, long offset, uint count, BufferPointer buffer)
        {
            int result = ByteSearch.ReadImageBytes((Joiner) state, offset, count, buffer);
            return result;
        }

        public static int ReadFromArchive(object state, long offset, uint count, BufferPointer buffer)
        {
            // Shares the ReadExtent name with the kind 27 handler, with the overload chosen by the
            // ArchiveState type.
            int result = ByteSearch.ReadExtent((ArchiveState) state, offset, count, buffer);
            return result;
        }

        public static int ReadFromLoader(object state, long offset, uint count, BufferPointer buffer)
        {
            int result = ByteSearch.ReadRangeInto((Loader) state, offset, count, buffer);
            return result;
        }

        public static int ReadFromSaver(object state, long offset, uint count, BufferPointer buffer)
        {
            int result = ByteSearch.ReadFromContext((Saver) state, offset, count, buffer);
            return result;
        }
    }

    /// <summary>
    /// Same cursor model as ElementCursor, over an array of BytePointer. Equality is by array
    /// identity and index, and Skip moves by whole elements.
    /// </summary>
    internal struct ElementSpan
    {
        public BytePointer[] Items;
        public int Index;

        // Methods
        public ElementSpan(BytePointer[] items)
        {
            this.Items = items;
            this.Index = 0;
        }

        public ElementSpan(BytePointer[] items, int index)
        {
            this.Items = items;
            this.Index = index;
        }

        public ElementSpan(uint count)
        {
            try
            {
                // An exception during allocation is caught and leaves Items null with Index 0.
                // Callers must check Items before indexing.
                this.Items = new BytePointer[count];
            }
            catch (Exception)
            {
                this.Items = null;
            }
            this.Index = 0;
        }

        [SpecialName]
        public static ElementSpan Unbox(System.ValueType boxed)
        {
            if (object.ReferenceEquals(boxed, null))
            {
                ElementSpan empty = new ElementSpan();
                return empty;
            }
            ElementSpan span = new ElementSpan(((ElementSpan) boxed).Items, ((ElementSpan) boxed).Index);
            ElementSpan result = span;
            return result;
        }

        [SpecialName]
        public static ref BytePointer FirstItem(ref ElementSpan span)
        {
            // Returns a reference to item 0 whatever Index is. A null or empty array throws.
            return ref span.Items[0];
        }

        [return: MarshalAs(UnmanagedType.U1)] [SpecialName]
        public static bool IsSameSpan(System.ValueType left, System.ValueType right)
        {
            bool result;
            if (object.ReferenceEquals(left, null) && object.ReferenceEquals(right, null))
            {
                result = true;
            }
            else if (object.ReferenceEquals(left, null))
            {
                // A null box equals a span only when that span's Items array is null. Otherwise
                // the array reference and Index must both match.
                result = object.ReferenceEquals(((ElementSpan) right).Items, null);
            }
            else if (object.ReferenceEquals(right, null))
            {
                result = object.ReferenceEquals(((ElementSpan) left).Items, null);
            }
            else
            {
                int matches;
                if (object.ReferenceEquals(((ElementSpan) left).Items, ((ElementSpan) right).Items) && (((ElementSpan) left).Index == ((ElementSpan) right).Index))
                {
                    matches = 1;
                }
                else
                {
                    matches = 0;
                }
                result = matches != 0;
            }
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)] [SpecialName]
        public static bool IsSameSpanRef(ref ElementSpan left, ref ElementSpan right)
        {
            return object.ReferenceEquals(left.Items, right.Items) && (left.Index == right.Index);
        }

        [return: MarshalAs(UnmanagedType.U1)] [SpecialName]
        public static bool Differs(System.ValueType left, System.ValueType right)
        {
            return !IsSameSpan(left, right);
        }

        [return: MarshalAs(UnmanagedType.U1)] [SpecialName]
        public static bool DiffersRef(ref ElementSpan left, ref ElementSpan right)
        {
            return !IsSameSpanRef(ref left, ref right);
        }

        [SpecialName]
        public static ElementSpan Skip(ref ElementSpan span, int count)
        {
            // Adds count to Index with no bounds check, so the new index may lie outside the
            // array.
            ElementSpan moved = new ElementSpan(span.Items, span.Index + count);
            ElementSpan result = moved;
            return result;
        }
    }

    /// <summary>
    /// Plain data holder with no methods. It pairs a Tag, a flag byte and a geometry with an Index.
    /// </summary>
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
        public static Cursor Self(Cursor source)
        {
            // Returns its argument unchanged; CopyFrom passes it as the source.
            Cursor result = source;
            return result;
        }

        [SpecialName]
        public Cursor CopyFrom(Cursor source)
        {
            ByteSearch.CopyFieldValues(Self(source), this);
            Cursor self = this;
            return self;
        }
    }
}

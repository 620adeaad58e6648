/*
 * Gives typed, fixed-offset access to records laid out in byte buffers. Record64, Record16 and
 * Record44 are classes that hold a BufferPointer and read or write unsigned fields at constant
 * byte offsets from it, with GetRecordSize returning 64, 16 and 296. Each of these classes has an
 * Array struct and a Span struct. These structs wrap one record as element 0 and reach element i
 * by advancing its pointer by i times that size; only the Span indexers can store an element, by
 * copying its bytes over the slot. RecordArray2 follows the Array shape over PairView, stepping by
 * PairView.Size. Constructors and conversions only pass positions and record references along, and
 * bytes are moved only by CopyFrom and the Span setters.
 */
using System;
using System.Runtime.InteropServices;
using App.Bytes;

namespace Buffers
{
    partial struct Record64Array
    {
        /// <summary>
        /// Element 0, from which every indexed element is derived. In a default Record64Array this
        /// is null. IsEqual handles that case, but the indexer and ToStorage both read Record.Bytes
        /// and so need a non-null record.
        /// </summary>
        public Record64 Record;

        /// <summary>
        /// Turns the BytePointer into a BufferPointer and views element 0 there, allocating no
        /// record bytes. Storage is a by-value parameter, so passing it by ref to FromBytePointer
        /// cannot reassign the caller's own variable.
        /// </summary>
        public Record64Array(BytePointer storage)
        {
            BufferPointer bytes = BufferPointer.FromBytePointer(ref storage);
            this.Record = new Record64(bytes);
        }

        /// <summary>
        /// Views element 0 at the given position. Only a Record64 object is created; the buffer
        /// behind bytes is neither copied nor sized here.
        /// </summary>
        public Record64Array(BufferPointer bytes)
        {
            this.Record = new Record64(bytes);
        }

        /// <summary>
        /// Keeps the caller's Record64 object itself. The array and the caller then share that
        /// reference, so a later reassignment of its public Bytes field is seen through both.
        /// </summary>
        public Record64Array(Record64 record)
        {
            this.Record = record;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static Record64Array FromSpan(Record64Span span)
        {
            Record64Array array = new Record64Array(span.GetRecord());
            Record64Array result = array;
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static Record64Array FromRecord(Record64 record)
        {
            Record64Array array = new Record64Array(record);
            Record64Array result = array;
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static Record64Array FromStorage(BytePointer storage)
        {
            BufferPointer bytes = BufferPointer.FromBytePointer(ref storage);
            Record64Array array = new Record64Array(bytes);
            Record64Array result = array;
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static Record64Array FromBytes(BufferPointer bytes)
        {
            Record64Span span = new Record64Span(bytes);
            Record64Array result = Record64Array.FromSpan(span);
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static BytePointer ToStorage(Record64Array array)
        {
            BytePointer storage = Record64.ToStorage(array.Record);
            return storage;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Record64 GetRecord()
        {
            Record64 record = this.Record;
            return record;
        }

        /// <summary>
        /// Equal when both arrays have no record, or when both records start at the same buffer
        /// position; a missing record stands for a null pointer.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsEqual(Record64Array left, Record64Array right)
        {
            // Handles the both-null case before any BufferPointer is built, so FromValue and
            // AreEqual are skipped entirely.
            if (left.Record == null && right.Record == null)
            {
                return true;
            }
            // A missing side becomes BufferPointer.FromValue(null) so that AreEqual always
            // receives two pointers. Right is built before left, but AreEqual still gets them in
            // left, right order. The record fields themselves are never read.
            BufferPointer rightBytes = (right.Record == null) ? BufferPointer.FromValue(null) : Record64.ToBytes(right.Record);
            BufferPointer leftBytes = (left.Record == null) ? BufferPointer.FromValue(null) : Record64.ToBytes(left.Record);
            bool result = BufferPointer.AreEqual(ref leftBytes, ref rightBytes);
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool NotEquals(Record64Array left, Record64Array right)
        {
            int flag;
            if (!Record64Array.IsEqual(left, right))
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

        [System.Runtime.CompilerServices.SpecialName]
        public static Record64 ExtractRecord(Record64Array array)
        {
            Record64 record = array.Record;
            return record;
        }

        [System.Runtime.CompilerServices.IndexerName("Element")]
        public Record64 this[int index]
        {
            get
            {
                // Record.Bytes is passed to Add by ref, and the new view takes Add's result. Each
                // call creates a fresh Record64 object, so two reads of the same index give
                // different objects over one position.
                Record64 record = new Record64(BufferPointer.Add(ref this.Record.Bytes, (int)Record64.GetRecordSize() * index));
                // The view is passed to ByteSearch.PassThrough, and that call's result is cast
                // back to Record64 before being returned.
                Record64 result = (Record64)ByteSearch.PassThrough(record);
                return result;
            }
        }
    }

    /// <summary>
    /// Struct holding one Record64 as element 0. Unlike Record64Array, it keeps the record private
    /// and its indexer has a setter that copies whole 64-byte records into place.
    /// </summary>
    struct Record64Span
    {
        /// <summary>
        /// Element 0 and base of every indexed slot. It is null in a default Record64Span, which
        /// IsEqual treats as its own case.
        /// </summary>
        private Record64 record;

        /// <summary>
        /// Creates a new Record64 view at bytes; no record bytes are copied.
        /// </summary>
        public Record64Span(BufferPointer bytes)
        {
            this.record = new Record64(bytes);
        }

        /// <summary>
        /// Stores the given reference, so the span and the caller share the same Record64 object.
        /// </summary>
        public Record64Span(Record64 record)
        {
            this.record = record;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static Record64Span FromRecord(Record64 record)
        {
            Record64Span span = new Record64Span(record);
            Record64Span result = span;
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static Record64Span FromBytes(BufferPointer bytes)
        {
            Record64Span span = new Record64Span(bytes);
            Record64Span result = span;
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static BufferPointer ToBytes(Record64Span span)
        {
            BufferPointer bytes = Record64.ToBytes(span.record);
            return bytes;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Record64 GetRecordCopy()
        {
            Record64 result = this.record;
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Record64 GetRecord()
        {
            Record64 result = this.record;
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsEqual(Record64Span left, Record64Span right)
        {
            bool equal;
            if (left.record == null && right.record == null)
            {
                equal = true;
            }
            else if (left.record == null)
            {
                BufferPointer rightBytes = Record64Span.ToBytes(right);
                // Casting to ValueType gives the null literal a static type, which fixes how the
                // FromValue call is bound.
                BufferPointer nullBytes = BufferPointer.FromValue((ValueType)null);
                equal = BufferPointer.AreEqual(ref nullBytes, ref rightBytes);
            }
            else if (right.record == null)
            {
                BufferPointer nullBytes = BufferPointer.FromValue((ValueType)null);
                BufferPointer leftBytes = Record64Span.ToBytes(left);
                equal = BufferPointer.AreEqual(ref leftBytes, ref nullBytes);
            }
            else
            {
                BufferPointer rightBytes = Record64Span.ToBytes(right);
                BufferPointer leftBytes = Record64Span.ToBytes(left);
                // Both records are present, so this compares their BufferPointers with AreEqual.
                equal = BufferPointer.AreEqual(ref leftBytes, ref rightBytes);
            }
            return equal;
        }

        [System.Runtime.CompilerServices.SpecialName]
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool NotEquals(Record64Span left, Record64Span right)
        {
            int flag;
            if (!Record64Span.IsEqual(left, right))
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

        [System.Runtime.CompilerServices.SpecialName]
        public static Record64 ExtractRecord(Record64Span span)
        {
            Record64 result = span.record;
            return result;
        }

        [System.Runtime.CompilerServices.IndexerName("Element")]
        public Record64 this[int index]
        {
            get
            {
                // This builds a new Record64 at record.Bytes advanced by 64 * index, so repeated
                // reads give distinct objects over one position.
                Record64 entry = new Record64(BufferPointer.Add(ref this.record.Bytes, (int)Record64.GetRecordSize() * index));
                Record64 result = (Record64)ByteSearch.PassThrough(entry);
                return result;
            }
            set
            {
                // The target slot is computed first, and then value's position is turned into a
                // BytePointer source. For index 2, bytes 128 through 191 past record.Bytes receive
                // a copy of value's first 64 bytes. A null value throws NullReferenceException
                // when value.Bytes is read.
                BufferPointer target = BufferPointer.Add(ref this.record.Bytes, (int)Record64.GetRecordSize() * index);
                BytePointer source = BufferPointer.ToBytePointer(ref value.Bytes);
                // The copy length comes from GetRecordSize, so it stays equal to the stride used
                // to compute the target.
                BufferPointer.CopyFromBytes(ref source, ref target, (int)Record64.GetRecordSize());
            }
        }
    }

    /// <summary>
    /// Fixed 64-byte record view. Bytes marks where the record starts, and every property works at
    /// a constant offset from it. Nothing is cached, so each get reads the buffer again and each
    /// set writes to it directly.
    /// </summary>
    class Record64
    {
        /// <summary>
        /// Start of this record in its buffer. The field is public and can be reassigned; every
        /// property recomputes its offset from the current value, so reassigning it moves every
        /// field at once.
        /// </summary>
        public BufferPointer Bytes;

        /// <summary>
        /// Unsigned field at offset 0. The getter and setter each rebuild the field pointer through
        /// Add, FromBufferPointer and ToUIntReader, and the next field starts at offset 4.
        /// </summary>
        public uint Word0
        {
            get
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 0);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                uint result = (uint)UIntPointer.ToUIntReader(ref field).ReadUInt();
                return result;
            }
            // The setter follows the same offset path as the getter. The write lands in the memory
            // at Bytes, which any other view of that position will then read back.
            set
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 0);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }

        /// <summary>
        /// Unsigned field at offset 4, lying between Word0 and Word8.
        /// </summary>
        public uint Word4
        {
            get
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 4);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                uint result = (uint)UIntPointer.ToUIntReader(ref field).ReadUInt();
                return result;
            }
            set
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 4);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }

        /// <summary>
        /// Unsigned field at offset 8, read and written through the same pointer path as Word0.
        /// </summary>
        public uint Word8
        {
            get
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 8);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                uint result = (uint)UIntPointer.ToUIntReader(ref field).ReadUInt();
                return result;
            }
            set
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 8);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }

        /// <summary>
        /// Unsigned field at offset 12, the last plain field before Segment16.
        /// </summary>
        public uint Word12
        {
            get
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 12);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                uint result = (uint)UIntPointer.ToUIntReader(ref field).ReadUInt();
                return result;
            }
            set
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 12);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }

        /// <summary>
        /// Returns the UIntPointer at offset 16 instead of a value, so callers read or write
        /// through it themselves. Word24 is the next accessor, so bytes 16 through 23 are reached
        /// only through this pointer or Bytes directly.
        /// </summary>
        public UIntPointer Segment16
        {
            get
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 16);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                return field;
            }
        }

        /// <summary>
        /// Unsigned field at offset 24, directly after the eight bytes exposed by Segment16.
        /// </summary>
        public uint Word24
        {
            get
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 24);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                uint result = (uint)UIntPointer.ToUIntReader(ref field).ReadUInt();
                return result;
            }
            set
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 24);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }

        /// <summary>
        /// Returns the UIntPointer at offset 28 without reading it. The next accessor, Word36,
        /// begins 8 bytes later, so bytes 28 through 35 are covered only through this pointer.
        /// </summary>
        public UIntPointer Segment28
        {
            get
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 28);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                return field;
            }
        }

        /// <summary>
        /// First of seven consecutive four-byte fields at offsets 36, 40, 44, 48, 52, 56 and 60.
        /// Together they fill the record up to its 64-byte size.
        /// </summary>
        public uint Word36
        {
            get
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 36);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                uint result = (uint)UIntPointer.ToUIntReader(ref field).ReadUInt();
                return result;
            }
            set
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 36);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }

        /// <summary>
        /// Unsigned field at offset 40.
        /// </summary>
        public uint Word40
        {
            get
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 40);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                uint result = (uint)UIntPointer.ToUIntReader(ref field).ReadUInt();
                return result;
            }
            set
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 40);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }

        /// <summary>
        /// Unsigned field at offset 44.
        /// </summary>
        public uint Word44
        {
            get
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 44);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                uint result = (uint)UIntPointer.ToUIntReader(ref field).ReadUInt();
                return result;
            }
            set
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 44);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }

        /// <summary>
        /// Unsigned field at offset 48.
        /// </summary>
        public uint Word48
        {
            get
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 48);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                uint result = (uint)UIntPointer.ToUIntReader(ref field).ReadUInt();
                return result;
            }
            set
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 48);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }

        /// <summary>
        /// Unsigned field at offset 52.
        /// </summary>
        public uint Word52
        {
            get
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 52);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                uint result = (uint)UIntPointer.ToUIntReader(ref field).ReadUInt();
                return result;
            }
            set
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 52);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }

        /// <summary>
        /// Unsigned field at offset 56.
        /// </summary>
        public uint Word56
        {
            get
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 56);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                uint result = (uint)UIntPointer.ToUIntReader(ref field).ReadUInt();
                return result;
            }
            set
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 56);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }

        /// <summary>
        /// Last field of the record, at offset 60. Its four bytes end exactly at GetRecordSize, 64.
        /// </summary>
        public uint Word60
        {
            get
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 60);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                uint result = (uint)UIntPointer.ToUIntReader(ref field).ReadUInt();
                return result;
            }
            set
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 60);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }

        /// <summary>
        /// Takes other's Bytes value through a ref local into this object's field, so the new
        /// record views the position other viewed. Unlike CopyFrom, it moves no record bytes. A
        /// null other throws NullReferenceException.
        /// </summary>
        public Record64(Record64 other)
        {
            ref BufferPointer target = ref this.Bytes;
            target = other.Bytes;
        }

        /// <summary>
        /// Views an existing position. Nothing is allocated, and the caller's buffer is what every
        /// field reads and writes.
        /// </summary>
        public Record64(BufferPointer bytes)
        {
            this.Bytes = bytes;
        }

        /// <summary>
        /// Allocates a new zero-filled array of GetRecordSize bytes, wraps it in ByteArrayMemory
        /// and starts at position 0. The record therefore owns bytes that no other view shares
        /// until its Bytes is handed out.
        /// </summary>
        public Record64()
        {
            BufferPointer bytes = new BufferPointer(new ByteArrayMemory(new byte[(int)Record64.GetRecordSize()]), 0);
            this.Bytes = bytes;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static Record64 Identity(Record64 record)
        {
            Record64 result = record;
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static BytePointer ToStorage(Record64 record)
        {
            BytePointer storage = BufferPointer.ToBytePointer(ref record.Bytes);
            return storage;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static BufferPointer ToBytes(Record64 record)
        {
            BufferPointer bytes = record.Bytes;
            return bytes;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Record64 CopyFrom(Record64 source)
        {
            BytePointer sourceBytes = BufferPointer.ToBytePointer(ref source.Bytes);
            BufferPointer.CopyFromBytes(ref sourceBytes, ref this.Bytes, (int)Record64.GetRecordSize());
            Record64 result = this;
            return result;
        }

        /// <summary>
        /// Holds the single 64 used for indexer strides, copy lengths and the default constructor's
        /// allocation. The field offsets stop at 60 to match it.
        /// </summary>
        public static uint GetRecordSize()
        {
            uint size = 64u;
            return size;
        }
    }

    /// <summary>
    /// Array wrapper over Record16 with the same shape as Record64Array, but with a 16-byte stride
    /// and no null branch in IsEqual.
    /// </summary>
    struct Record16Array
    {
        /// <summary>
        /// Element 0 and base of every indexed element. It is null in a default Record16Array, and
        /// IsEqual, ToStorage and the indexer all dereference it.
        /// </summary>
        public Record16 Record;

        /// <summary>
        /// Converts storage with FromBytePointer and views a new Record16 there; the caller's
        /// variable cannot be reassigned through the by-value parameter.
        /// </summary>
        public Record16Array(BytePointer storage)
        {
            BufferPointer bytes = BufferPointer.FromBytePointer(ref storage);
            this.Record = new Record16(bytes);
        }

        /// <summary>
        /// Views element 0 at bytes, creating only the Record16 object.
        /// </summary>
        public Record16Array(BufferPointer bytes)
        {
            this.Record = new Record16(bytes);
        }

        /// <summary>
        /// Shares the caller's Record16 reference rather than copying it.
        /// </summary>
        public Record16Array(Record16 record)
        {
            this.Record = record;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static Record16Array FromSpan(Record16Span span)
        {
            Record16Array array = new Record16Array(span.GetRecordCopy());
            Record16Array result = array;
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static Record16Array FromRecord(Record16 record)
        {
            Record16Array array = new Record16Array(record);
            Record16Array result = array;
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static Record16Array FromStorage(BytePointer storage)
        {
            BufferPointer bytes = BufferPointer.FromBytePointer(ref storage);
            Record16Array array = new Record16Array(bytes);
            Record16Array result = array;
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static Record16Array FromBytes(BufferPointer bytes)
        {
            Record16Span span = new Record16Span(bytes);
            Record16Array result = Record16Array.FromSpan(span);
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static BytePointer ToStorage(Record16Array array)
        {
            BytePointer storage = Record16.ToStorage(array.Record);
            return storage;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Record16 GetRecord()
        {
            Record16 record = this.Record;
            return record;
        }

        [System.Runtime.CompilerServices.SpecialName]
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsEqual(Record16Array left, Record16Array right)
        {
            BufferPointer rightBytes = Record16.ToBytes(right.Record);
            BufferPointer leftBytes = Record16.ToBytes(left.Record);
            bool equal = BufferPointer.AreEqual(ref leftBytes, ref rightBytes);
            return equal;
        }

        [System.Runtime.CompilerServices.SpecialName]
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool NotEquals(Record16Array left, Record16Array right)
        {
            int flag;
            if (!Record16Array.IsEqual(left, right))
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

        [System.Runtime.CompilerServices.SpecialName]
        public static Record16 ExtractRecord(Record16Array array)
        {
            Record16 record = array.Record;
            return record;
        }

        [System.Runtime.CompilerServices.IndexerName("Element")]
        public Record16 this[int index]
        {
            get
            {
                Record16 record = new Record16(BufferPointer.Add(ref this.Record.Bytes, (int)Record16.GetRecordSize() * index));
                // The new view is handed to ByteSearch.PassThrough, and the result is cast back to
                // Record16.
                Record16 result = (Record16)ByteSearch.PassThrough(record);
                return result;
            }
        }
    }

    /// <summary>
    /// Span over Record16 with the same null-aware IsEqual as Record64Span and a settable indexer
    /// that copies 16-byte records.
    /// </summary>
    struct Record16Span
    {
        /// <summary>
        /// Element 0; null in a default span.
        /// </summary>
        private Record16 record;

        /// <summary>
        /// Creates a new Record16 view at bytes.
        /// </summary>
        public Record16Span(BufferPointer bytes)
        {
            this.record = new Record16(bytes);
        }

        /// <summary>
        /// Stores the caller's reference, so it is shared with the caller.
        /// </summary>
        public Record16Span(Record16 record)
        {
            this.record = record;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static Record16Span FromRecord(Record16 record)
        {
            Record16Span span = new Record16Span(record);
            Record16Span result = span;
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static Record16Span FromBytes(BufferPointer bytes)
        {
            Record16Span span = new Record16Span(bytes);
            Record16Span result = span;
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static BufferPointer ToBytes(Record16Span span)
        {
            BufferPointer bytes = Record16.ToBytes(span.record);
            return bytes;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Record16 GetRecord()
        {
            Record16 result = this.record;
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Record16 GetRecordCopy()
        {
            Record16 result = this.record;
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsEqual(Record16Span left, Record16Span right)
        {
            bool equal;
            if (left.record == null && right.record == null)
            {
                equal = true;
            }
            else if (left.record == null)
            {
                BufferPointer rightBytes = Record16Span.ToBytes(right);
                // The ValueType cast gives the null literal a static type for binding the
                // FromValue call.
                BufferPointer nullBytes = BufferPointer.FromValue((ValueType)null);
                equal = BufferPointer.AreEqual(ref nullBytes, ref rightBytes);
            }
            else if (right.record == null)
            {
                BufferPointer nullBytes = BufferPointer.FromValue((ValueType)null);
                BufferPointer leftBytes = Record16Span.ToBytes(left);
                equal = BufferPointer.AreEqual(ref leftBytes, ref nullBytes);
            }
            else
            {
                BufferPointer rightBytes = Record16Span.ToBytes(right);
                BufferPointer leftBytes = Record16Span.ToBytes(left);
                // Compares the two records' positions only; no bytes are read.
                equal = BufferPointer.AreEqual(ref leftBytes, ref rightBytes);
            }
            return equal;
        }

        [System.Runtime.CompilerServices.SpecialName]
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool NotEquals(Record16Span left, Record16Span right)
        {
            int flag;
            if (!Record16Span.IsEqual(left, right))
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

        [System.Runtime.CompilerServices.SpecialName]
        public static Record16 ExtractRecord(Record16Span span)
        {
            Record16 result = span.record;
            return result;
        }

        [System.Runtime.CompilerServices.IndexerName("Element")]
        public Record16 this[int index]
        {
            get
            {
                // Each read builds a new Record16, so callers comparing elements should compare
                // positions rather than object references.
                Record16 entry = new Record16(BufferPointer.Add(ref this.record.Bytes, (int)Record16.GetRecordSize() * index));
                Record16 result = (Record16)ByteSearch.PassThrough(entry);
                return result;
            }
            set
            {
                // The target is computed first, then the source pointer from value.Bytes, and
                // exactly GetRecordSize (16) bytes are moved. A null value throws
                // NullReferenceException.
                BufferPointer target = BufferPointer.Add(ref this.record.Bytes, (int)Record16.GetRecordSize() * index);
                BytePointer source = BufferPointer.ToBytePointer(ref value.Bytes);
                BufferPointer.CopyFromBytes(ref source, ref target, (int)Record16.GetRecordSize());
            }
        }
    }

    /// <summary>
    /// 16-byte record view. It holds Word0, the two-byte fields Half4 and Half6, then Word8 and
    /// Word12, filling offsets 0 through 15 with no gap between accessors.
    /// </summary>
    class Record16
    {
        /// <summary>
        /// Start of the record; every property recomputes its offset from the current value.
        /// </summary>
        public BufferPointer Bytes;

        /// <summary>
        /// Unsigned field at offset 0, covering bytes 0 through 3 before Half4.
        /// </summary>
        public uint Word0
        {
            get
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 0);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                uint result = (uint)UIntPointer.ToUIntReader(ref field).ReadUInt();
                return result;
            }
            set
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 0);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }

        /// <summary>
        /// Two-byte field at offset 4, read through ShortCursor and its reader rather than
        /// UIntPointer. It covers bytes 4 and 5.
        /// </summary>
        public ushort Half4
        {
            get
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 4);
                ShortCursor field = ShortCursor.FromBuffer(ref offset);
                ushort result = ShortCursor.ToReader(ref field).Read();
                return result;
            }
            set
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 4);
                ShortCursor field = ShortCursor.FromBuffer(ref offset);
                // The (ushort) cast leaves the value unchanged, since value is already a ushort.
                ShortCursor.ToReader(ref field).Write((ushort)value);
            }
        }

        /// <summary>
        /// Two-byte field at offset 6, covering bytes 6 and 7 so that Word8 follows without a gap.
        /// </summary>
        public ushort Half6
        {
            get
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 6);
                ShortCursor field = ShortCursor.FromBuffer(ref offset);
                ushort result = ShortCursor.ToReader(ref field).Read();
                return result;
            }
            set
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 6);
                ShortCursor field = ShortCursor.FromBuffer(ref offset);
                ShortCursor.ToReader(ref field).Write((ushort)value);
            }
        }

        /// <summary>
        /// Unsigned field at offset 8.
        /// </summary>
        public uint Word8
        {
            get
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 8);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                uint result = (uint)UIntPointer.ToUIntReader(ref field).ReadUInt();
                return result;
            }
            set
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 8);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }

        /// <summary>
        /// Last field at offset 12; its four bytes end at GetRecordSize, 16.
        /// </summary>
        public uint Word12
        {
            get
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 12);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                uint result = (uint)UIntPointer.ToUIntReader(ref field).ReadUInt();
                return result;
            }
            set
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 12);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }

        /// <summary>
        /// Takes other's Bytes value through a ref local, so no bytes are copied. A null other
        /// throws NullReferenceException.
        /// </summary>
        public Record16(Record16 other)
        {
            ref BufferPointer target = ref this.Bytes;
            target = other.Bytes;
        }

        /// <summary>
        /// Views an existing position without allocating.
        /// </summary>
        public Record16(BufferPointer bytes)
        {
            this.Bytes = bytes;
        }

        /// <summary>
        /// Allocates its own zero-filled 16-byte array in ByteArrayMemory, starting at position 0.
        /// </summary>
        public Record16()
        {
            BufferPointer bytes = new BufferPointer(new ByteArrayMemory(new byte[(int)Record16.GetRecordSize()]), 0);
            this.Bytes = bytes;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static Record16 Identity(Record16 record)
        {
            Record16 result = record;
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static BytePointer ToStorage(Record16 record)
        {
            BytePointer storage = BufferPointer.ToBytePointer(ref record.Bytes);
            return storage;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static BufferPointer ToBytes(Record16 record)
        {
            BufferPointer bytes = record.Bytes;
            return bytes;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Record16 CopyFrom(Record16 source)
        {
            BytePointer sourceBytes = BufferPointer.ToBytePointer(ref source.Bytes);
            BufferPointer.CopyFromBytes(ref sourceBytes, ref this.Bytes, (int)Record16.GetRecordSize());
            Record16 result = this;
            return result;
        }

        /// <summary>
        /// Holds the single 16 used for strides, copy lengths and allocation. It matches the last
        /// field, Word12, which ends at 16.
        /// </summary>
        public static uint GetRecordSize()
        {
            uint size = 16u;
            return size;
        }
    }

    /// <summary>
    /// Array wrapper over Record44 with the same shape as Record16Array, stepping by
    /// Record44.GetRecordSize.
    /// </summary>
    struct Record44Array
    {
        /// <summary>
        /// Element 0; null in a default array, which IsEqual, ToStorage and the indexer all
        /// dereference.
        /// </summary>
        public Record44 Record;

        /// <summary>
        /// Converts storage with FromBytePointer and views a new Record44 there.
        /// </summary>
        public Record44Array(BytePointer storage)
        {
            BufferPointer bytes = BufferPointer.FromBytePointer(ref storage);
            this.Record = new Record44(bytes);
        }

        /// <summary>
        /// Views element 0 at bytes without copying.
        /// </summary>
        public Record44Array(BufferPointer bytes)
        {
            this.Record = new Record44(bytes);
        }

        /// <summary>
        /// Shares the caller's Record44 reference.
        /// </summary>
        public Record44Array(Record44 record)
        {
            this.Record = record;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static Record44Array FromSpan(Record44Span span)
        {
            Record44Array array = new Record44Array(span.GetRecordCopy());
            Record44Array result = array;
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static Record44Array FromRecord(Record44 record)
        {
            Record44Array array = new Record44Array(record);
            Record44Array result = array;
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static Record44Array FromStorage(BytePointer storage)
        {
            BufferPointer bytes = BufferPointer.FromBytePointer(ref storage);
            Record44Array array = new Record44Array(bytes);
            Record44Array result = array;
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static Record44Array FromBytes(BufferPointer bytes)
        {
            Record44Span span = new Record44Span(bytes);
            Record44Array result = Record44Array.FromSpan(span);
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static BytePointer ToStorage(Record44Array array)
        {
            BytePointer storage = Record44.ToStorage(array.Record);
            return storage;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Record44 GetRecord()
        {
            Record44 record = this.Record;
            return record;
        }

        [System.Runtime.CompilerServices.SpecialName]
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsEqual(Record44Array left, Record44Array right)
        {
            BufferPointer rightBytes = Record44.ToBytes(right.Record);
            BufferPointer leftBytes = Record44.ToBytes(left.Record);
            bool equal = BufferPointer.AreEqual(ref leftBytes, ref rightBytes);
            return equal;
        }

        [System.Runtime.CompilerServices.SpecialName]
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool NotEquals(Record44Array left, Record44Array right)
        {
            int flag;
            if (!Record44Array.IsEqual(left, right))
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

        [System.Runtime.CompilerServices.SpecialName]
        public static Record44 ExtractRecord(Record44Array array)
        {
            Record44 record = array.Record;
            return record;
        }

        [System.Runtime.CompilerServices.IndexerName("Element")]
        public Record44 this[int index]
        {
            get
            {
                Record44 record = new Record44(BufferPointer.Add(ref this.Record.Bytes, (int)Record44.GetRecordSize() * index));
                // The view passes through ByteSearch.PassThrough and is cast back to Record44.
                Record44 result = (Record44)ByteSearch.PassThrough(record);
                return result;
            }
        }
    }

    /// <summary>
    /// Span over Record44 with null-aware equality and a setter that copies whole records of
    /// GetRecordSize bytes.
    /// </summary>
    struct Record44Span
    {
        /// <summary>
        /// Element 0; null in a default span.
        /// </summary>
        private Record44 record;

        /// <summary>
        /// Creates a new Record44 view at bytes.
        /// </summary>
        public Record44Span(BufferPointer bytes)
        {
            this.record = new Record44(bytes);
        }

        /// <summary>
        /// Stores and shares the caller's reference.
        /// </summary>
        public Record44Span(Record44 record)
        {
            this.record = record;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static Record44Span FromRecord(Record44 record)
        {
            Record44Span span = new Record44Span(record);
            Record44Span result = span;
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static Record44Span FromBytes(BufferPointer bytes)
        {
            Record44Span span = new Record44Span(bytes);
            Record44Span result = span;
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static BufferPointer ToBytes(Record44Span span)
        {
            BufferPointer bytes = Record44.ToBytes(span.record);
            return bytes;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Record44 GetRecord()
        {
            Record44 result = this.record;
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Record44 GetRecordCopy()
        {
            Record44 result = this.record;
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsEqual(Record44Span left, Record44Span right)
        {
            bool equal;
            if (left.record == null && right.record == null)
            {
                equal = true;
            }
            else if (left.record == null)
            {
                BufferPointer rightBytes = Record44Span.ToBytes(right);
                // The ValueType cast gives the null literal a static type for binding FromValue.
                BufferPointer nullBytes = BufferPointer.FromValue((ValueType)null);
                equal = BufferPointer.AreEqual(ref nullBytes, ref rightBytes);
            }
            else if (right.record == null)
            {
                BufferPointer nullBytes = BufferPointer.FromValue((ValueType)null);
                BufferPointer leftBytes = Record44Span.ToBytes(left);
                equal = BufferPointer.AreEqual(ref leftBytes, ref nullBytes);
            }
            else
            {
                BufferPointer rightBytes = Record44Span.ToBytes(right);
                BufferPointer leftBytes = Record44Span.ToBytes(left);
                // Both records are present here, so only their positions are compared.
                equal = BufferPointer.AreEqual(ref leftBytes, ref rightBytes);
            }
            return equal;
        }

        [System.Runtime.CompilerServices.SpecialName]
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool NotEquals(Record44Span left, Record44Span right)
        {
            int flag;
            if (!Record44Span.IsEqual(left, right))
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

        [System.Runtime.CompilerServices.SpecialName]
        public static Record44 ExtractRecord(Record44Span span)
        {
            Record44 result = span.record;
            return result;
        }

        [System.Runtime.CompilerServices.IndexerName("Element")]
        public Record44 this[int index]
        {
            get
            {
                Record44 entry = new Record44(BufferPointer.Add(ref this.record.Bytes, (int)Record44.GetRecordSize() * index));
                Record44 result = (Record44)ByteSearch.PassThrough(entry);
                return result;
            }
            set
            {
                // The target is computed first, then the source from value.Bytes; a null value
                // throws NullReferenceException. The copy length matches the stride, so adjacent
                // slots are left untouched.
                BufferPointer target = BufferPointer.Add(ref this.record.Bytes, (int)Record44.GetRecordSize() * index);
                BytePointer source = BufferPointer.ToBytePointer(ref value.Bytes);
                BufferPointer.CopyFromBytes(ref source, ref target, (int)Record44.GetRecordSize());
            }
        }
    }

    partial class Record44
    {
        /// <summary>
        /// Start of the record. All ten Word properties and Segment40 recompute their offsets from
        /// this field on every access.
        /// </summary>
        public BufferPointer Bytes;

        /// <summary>
        /// First of ten consecutive unsigned fields at offsets 0, 4, 8 and so on through 36. All of
        /// them use the same Add, FromBufferPointer and ToUIntReader path.
        /// </summary>
        public uint Word0
        {
            get
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 0);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                uint result = (uint)UIntPointer.ToUIntReader(ref field).ReadUInt();
                return result;
            }
            set
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 0);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }

        /// <summary>
        /// Unsigned field at offset 4.
        /// </summary>
        public uint Word4
        {
            get
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 4);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                uint result = (uint)UIntPointer.ToUIntReader(ref field).ReadUInt();
                return result;
            }
            set
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 4);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }

        /// <summary>
        /// Unsigned field at offset 8.
        /// </summary>
        public uint Word8
        {
            get
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 8);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                uint result = (uint)UIntPointer.ToUIntReader(ref field).ReadUInt();
                return result;
            }
            set
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 8);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }

        /// <summary>
        /// Unsigned field at offset 12.
        /// </summary>
        public uint Word12
        {
            get
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 12);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                uint result = (uint)UIntPointer.ToUIntReader(ref field).ReadUInt();
                return result;
            }
            set
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 12);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }

        /// <summary>
        /// Unsigned field at offset 16.
        /// </summary>
        public uint Word16
        {
            get
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 16);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                uint result = (uint)UIntPointer.ToUIntReader(ref field).ReadUInt();
                return result;
            }
            set
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 16);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }

        /// <summary>
        /// Unsigned field at offset 20.
        /// </summary>
        public uint Word20
        {
            get
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 20);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                uint result = (uint)UIntPointer.ToUIntReader(ref field).ReadUInt();
                return result;
            }
            set
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 20);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }

        /// <summary>
        /// Unsigned field at offset 24.
        /// </summary>
        public uint Word24
        {
            get
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 24);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                uint result = (uint)UIntPointer.ToUIntReader(ref field).ReadUInt();
                return result;
            }
            set
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 24);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }

        /// <summary>
        /// Unsigned field at offset 28.
        /// </summary>
        public uint Word28
        {
            get
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 28);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                uint result = (uint)UIntPointer.ToUIntReader(ref field).ReadUInt();
                return result;
            }
            set
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 28);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }

        /// <summary>
        /// Unsigned field at offset 32.
        /// </summary>
        public uint Word32
        {
            get
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 32);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                uint result = (uint)UIntPointer.ToUIntReader(ref field).ReadUInt();
                return result;
            }
            set
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 32);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }

        /// <summary>
        /// Last plain field, at offset 36; its four bytes end where Segment40 begins.
        /// </summary>
        public uint Word36
        {
            get
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 36);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                uint result = (uint)UIntPointer.ToUIntReader(ref field).ReadUInt();
                return result;
            }
            set
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 36);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }

        /// <summary>
        /// Returns the UIntPointer at offset 40 without reading it. From offset 40 up to
        /// GetRecordSize, bytes are reached only through this pointer, and it carries no length of
        /// its own.
        /// </summary>
        public UIntPointer Segment40
        {
            get
            {
                BufferPointer offset = BufferPointer.Add(ref this.Bytes, 40);
                UIntPointer field = UIntPointer.FromBufferPointer(ref offset);
                return field;
            }
        }

        /// <summary>
        /// Takes other's Bytes value through a ref local without copying record bytes. A null other
        /// throws NullReferenceException.
        /// </summary>
        public Record44(Record44 other)
        {
            ref BufferPointer target = ref this.Bytes;
            target = other.Bytes;
        }

        /// <summary>
        /// Views an existing position without allocating.
        /// </summary>
        public Record44(BufferPointer bytes)
        {
            this.Bytes = bytes;
        }

        /// <summary>
        /// Allocates its own zero-filled array of GetRecordSize (296) bytes, starting at position
        /// 0.
        /// </summary>
        public Record44()
        {
            BufferPointer bytes = new BufferPointer(new ByteArrayMemory(new byte[(int)Record44.GetRecordSize()]), 0);
            this.Bytes = bytes;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static Record44 Identity(Record44 record)
        {
            Record44 result = record;
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static BytePointer ToStorage(Record44 record)
        {
            BytePointer storage = BufferPointer.ToBytePointer(ref record.Bytes);
            return storage;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static BufferPointer ToBytes(Record44 record)
        {
            BufferPointer bytes = record.Bytes;
            return bytes;
        }

        /// <summary>
        /// Read by the indexers, the Span setter, CopyFrom and the default constructor. Changing it
        /// changes every Record44 stride, copy length and allocation together.
        /// </summary>
        public static uint GetRecordSize()
        {
            // Record44 stride and copy length: the XFS AGI header, whose last field, Segment40, is
            // the 64-entry unlinked table, so the record ends at byte 40 + 64 * 4 = 296.
            uint size = 296u;
            return size;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public Record44 CopyFrom(Record44 source)
        {
            BytePointer sourceBytes = BufferPointer.ToBytePointer(ref source.Bytes);
            BufferPointer.CopyFromBytes(ref sourceBytes, ref this.Bytes, (int)Record44.GetRecordSize());
            Record44 result = this;
            return result;
        }
    }

    /// <summary>
    /// Array wrapper over PairView. It has the Array shape, but it is reached from a PairHandle2
    /// instead of a Span, and it steps by PairView.Size over the view's Buffer field.
    /// </summary>
    struct RecordArray2
    {
        /// <summary>
        /// Element 0, whose Buffer is the base for every indexed element.
        /// </summary>
        public PairView Record;

        /// <summary>
        /// Converts storage with FromBytePointer and views a new PairView there.
        /// </summary>
        public RecordArray2(BytePointer storage)
        {
            BufferPointer bytes = BufferPointer.FromBytePointer(ref storage);
            this.Record = new PairView(bytes);
        }

        /// <summary>
        /// Views element 0 at bytes through a new PairView.
        /// </summary>
        public RecordArray2(BufferPointer bytes)
        {
            this.Record = new PairView(bytes);
        }

        /// <summary>
        /// Keeps the given PairView as element 0.
        /// </summary>
        public RecordArray2(PairView record)
        {
            this.Record = record;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static RecordArray2 FromHandle(PairHandle2 handle)
        {
            RecordArray2 array = new RecordArray2(handle.ReadPair());
            RecordArray2 result = array;
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static RecordArray2 FromRecord(PairView record)
        {
            RecordArray2 array = new RecordArray2(record);
            RecordArray2 result = array;
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static RecordArray2 FromStorage(BytePointer storage)
        {
            BufferPointer bytes = BufferPointer.FromBytePointer(ref storage);
            RecordArray2 array = new RecordArray2(bytes);
            RecordArray2 result = array;
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static RecordArray2 FromBytes(BufferPointer bytes)
        {
            PairHandle2 handle = new PairHandle2(bytes);
            RecordArray2 result = RecordArray2.FromHandle(handle);
            return result;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public static BytePointer ToStorage(RecordArray2 array)
        {
            BytePointer storage = PairView.ToBytePointer(array.Record);
            return storage;
        }

        [System.Runtime.CompilerServices.SpecialName]
        public PairView GetRecord()
        {
            PairView record = this.Record;
            return record;
        }

        [System.Runtime.CompilerServices.SpecialName]
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool IsEqual(RecordArray2 left, RecordArray2 right)
        {
            BufferPointer rightBytes = PairView.ToBuffer(right.Record);
            BufferPointer leftBytes = PairView.ToBuffer(left.Record);
            bool equal = BufferPointer.AreEqual(ref leftBytes, ref rightBytes);
            return equal;
        }

        [System.Runtime.CompilerServices.SpecialName]
        [return: MarshalAs(UnmanagedType.U1)]
        public static bool NotEquals(RecordArray2 left, RecordArray2 right)
        {
            int flag;
            if (!RecordArray2.IsEqual(left, right))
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

        [System.Runtime.CompilerServices.SpecialName]
        public static PairView ExtractRecord(RecordArray2 array)
        {
            PairView record = array.Record;
            return record;
        }

        [System.Runtime.CompilerServices.IndexerName("Element")]
        public PairView this[int index]
        {
            get
            {
                PairView record = new PairView(BufferPointer.Add(ref this.Record.Buffer, (int)PairView.Size() * index));
                // The view passes through ByteSearch.PassThrough and is cast back to PairView
                // before being returned.
                PairView result = (PairView)ByteSearch.PassThrough(record);
                return result;
            }
        }
    }
}

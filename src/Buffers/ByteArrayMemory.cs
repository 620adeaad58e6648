/*
 * Provides typed, offset-based views over byte storage, plus a few small holder types.
 * ByteArrayMemory is the array-backed store: it reads and writes 16-, 32- and 64-bit values low
 * byte first, and it copies blocks or stream data straight into its array. BlockBuffer and
 * HeaderRecord2 each hold a BufferPointer into such a store. They compute every field position
 * from a fixed offset on each access, so reads and writes go to the shared bytes and nothing is
 * cached. Their parameterless constructors allocate a zeroed array of exactly the record size,
 * while the pointer constructors only wrap memory owned elsewhere.
 */
using System;

namespace Buffers
{

    partial class Segment4
    {
        public uint Start;
        public uint End;
        public uint Length;
        public ArraySlice Items;
        public uint Count;
        [System.Runtime.CompilerServices.SpecialName]
        public Segment4 Link(Segment4 other)
        {
            // Passes other, through Identity, together with this to CopyFieldValues, then returns
            // this so the call can be chained on the receiving instance.
            App.Bytes.ByteSearch.CopyFieldValues(Identity(other), this);
            Segment4 result = this;
            return result;
        }
    }

    class FileEntry
    {
        public DiskGeometry2 Owner;
        public System.IO.FileStream File;
        public uint Size;
        [System.Runtime.CompilerServices.SpecialName]
        public static FileEntry Same(FileEntry entry)
        {
            // Returns its argument unchanged, so CopyFrom below hands CopyFieldValues the very
            // object it was given.
            FileEntry result = entry;
            return result;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public FileEntry CopyFrom(FileEntry entry)
        {
            // Works like Segment4.Link: it hands the source entry and this to CopyFieldValues and
            // returns this for chaining.
            App.Bytes.ByteSearch.CopyFieldValues(Same(entry), this);
            FileEntry result = this;
            return result;
        }
    }

    /// <summary>
    /// A window into a Workspace array that starts at Offset, so element i of the slice is
    /// Items[Offset + i]. The slice has no length of its own and its bounds come only from the
    /// underlying array. With 10 items and Offset 7, index 2 reads Items[9] and index 3 throws
    /// IndexOutOfRangeException.
    /// </summary>
    struct ArraySlice
    {
        public Workspace[] Items;
        public int Offset;
        public ArraySlice(Workspace[] items, int offset)
        {
            Items = items;
            Offset = offset;
        }
        /// <summary>
        /// Builds a slice of count fresh Workspace objects starting at offset 0. A count of zero
        /// gives an empty array, not null. In an unchecked context a count above int.MaxValue turns
        /// negative when cast, so the allocation throws and ends up in the catch below.
        /// </summary>
        public ArraySlice(uint count)
        {
            try
            {
                Items = new Workspace[(int)count];
                for (uint index = 0u; index < count; index = index + 1u)
                {
                    Items[(int)index] = new Workspace();
                }
            }
            catch (System.Exception)
            {
                // If allocation or any Workspace constructor throws, Items becomes null rather
                // than a half-filled array. The exception is discarded, so callers can detect the
                // failure only by checking Items for null.
                Items = null;
            }
            Offset = 0;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public static ArraySlice Clone(System.ValueType value)
        {
            ArraySlice empty, result;
            // A null boxed value yields the default slice, with null Items and Offset 0. Any other
            // value must be a boxed ArraySlice, or the casts below throw InvalidCastException. The
            // copy refers to the same Items array as the original.
            if (object.ReferenceEquals(value, null))
            {
                empty = default(ArraySlice);
                result = empty;
            }
            else
            {
                ArraySlice copy = new ArraySlice(((ArraySlice)value).Items, ((ArraySlice)value).Offset);
                result = copy;
            }
            return result;
        }
        [System.Runtime.CompilerServices.SpecialName]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreEqual(System.ValueType left, System.ValueType right)
        {
            bool result;
            // Two slices are equal only when they refer to the same array object and have the same
            // Offset; arrays with equal contents do not count. A null on one side matches a slice
            // whose Items is null, whatever its Offset, so default(ArraySlice) equals null.
            if (object.ReferenceEquals(left, null) && object.ReferenceEquals(right, null))
            {
                result = true;
            }
            else        
            if (object.ReferenceEquals(right, null))
            {
                result = object.ReferenceEquals(((ArraySlice)left).Items, null);
            }
            else        
            if (object.ReferenceEquals(left, null))
            {
                result = object.ReferenceEquals(((ArraySlice)right).Items, null);
            }
            else
            {
                int same;
                // For example, Advance(ref s, 0) is equal to s because it keeps the same array and
                // offset, while Advance(ref s, 1) is not equal to s.
                if (object.ReferenceEquals(((ArraySlice)left).Items, ((ArraySlice)right).Items) && ((ArraySlice)left).Offset == ((ArraySlice)right).Offset)
                {
                    same = 1;
                }
                else
                {
                    same = 0;
                }
                result = same != 0;
            }
            return result;
        }
        [System.Runtime.CompilerServices.SpecialName]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreRefEqual(ref ArraySlice left, ref ArraySlice right)
        {
            int same;
            // Applies the same rule as the last branch of AreEqual, without boxing or null
            // handling: the Items arrays must be the same object and the Offsets must match.
            if (object.ReferenceEquals(left.Items, right.Items) && left.Offset == right.Offset)
            {
                same = 1;
            }
            else
            {
                same = 0;
            }
            bool result = same != 0;
            return result;
        }
        [System.Runtime.CompilerServices.SpecialName]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool NotEqual(System.ValueType left, System.ValueType right)
        {
            int different;
            // This is the exact negation of AreEqual, so the null rules described there apply here
            // too.
            if (!AreEqual(left, right))
            {
                different = 1;
            }
            else
            {
                different = 0;
            }
            bool result = different != 0;
            return result;
        }
        [System.Runtime.CompilerServices.SpecialName]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool NotRefEqual(ref ArraySlice left, ref ArraySlice right)
        {
            int different;
            // This is the exact negation of AreRefEqual.
            if (!AreRefEqual(ref left, ref right))
            {
                different = 1;
            }
            else
            {
                different = 0;
            }
            bool result = different != 0;
            return result;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public static ArraySlice Advance(ref ArraySlice slice, int count)
        {
            // Moves the start by count and leaves the original slice untouched. Nothing checks
            // bounds: a negative count moves backwards, and an offset past the end fails only when
            // an element is later read.
            ArraySlice advanced = new ArraySlice(slice.Items, slice.Offset + count);
            ArraySlice result = advanced;
            return result;
        }
        [System.Runtime.CompilerServices.IndexerName("Item")]
        public Workspace this[int index]
        {
            get
            {
                // Returns the stored Workspace reference itself, so changes made through it are
                // visible to every slice over the same array.
                Workspace item = Items[Offset + index];
                return item;
            }
            set
            {
                // Calls CopyFrom on the Workspace already held at that position instead of
                // replacing the array entry, so the array keeps the same object. If that entry is
                // null, the call throws NullReferenceException.
                Items[Offset + index].CopyFrom(value);
            }
        }
    }

    /// <summary>
    /// A 512-byte block view with three regions: a header region from byte 0, a table of fixed-size
    /// FileHeader records starting at byte 446, and a trailer at byte 510. Every accessor is an
    /// offset into Buffer, so several views over one store see each other's writes.
    /// </summary>
    class BlockBuffer
    {
        public BufferPointer Buffer;
        public BufferPointer Header
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 0);
                return pointer;
            }
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void ReadRecord(ref FileHeader header, int index)
        {
            // Record index maps to byte 446 + index * FileHeader.RecordSize(); for example, index
            // 2 starts at 446 + 2 * RecordSize(). Nothing here limits the index, and the span from
            // 446 up to the trailer is 64 bytes. The returned FileHeader is a view over this
            // block, not a detached record.
            BufferPointer table = BufferPointer.Add(ref Buffer, 446);
            BufferPointer entry = BufferPointer.Add(ref table, (int)FileHeader.RecordSize() * index);
            header = new FileHeader(entry);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void WriteRecord(int index, FileHeader header)
        {
            BufferPointer table = BufferPointer.Add(ref Buffer, 446);
            // Builds a FileHeader view over the target slot and lets its CopyFrom bring in
            // header's contents, so header may live in a separate buffer.
            FileHeader entry = new FileHeader(BufferPointer.Add(ref table, (int)FileHeader.RecordSize() * index));
            entry.CopyFrom(header);
        }
        public BufferPointer Trailer
        {
            get
            {
                // The trailer at 510 leaves exactly 2 bytes before the end of the 512-byte block.
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 510);
                return pointer;
            }
        }
        public BlockBuffer(BlockBuffer source)
        {
            // Takes over source's Buffer value. This constructor copies no bytes itself, unlike
            // CopyFrom.
            Buffer = source.Buffer;
        }
        public BlockBuffer(BufferPointer buffer)
        {
            Buffer = buffer;
        }
        public BlockBuffer()
        {
            // Owns a new zero-filled array of BufferSize() bytes, so a block built this way starts
            // blank and independent of other blocks.
            BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)BufferSize()]), 0);
            Buffer = buffer;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public static BlockBuffer Identity(BlockBuffer block)
        {
            BlockBuffer result = block;
            return result;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public static BytePointer GetBytePointer(BlockBuffer block)
        {
            BytePointer bytes = BufferPointer.ToBytePointer(ref block.Buffer);
            return bytes;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public static BufferPointer GetBuffer(BlockBuffer block)
        {
            BufferPointer buffer = block.Buffer;
            return buffer;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public BlockBuffer CopyFrom(BlockBuffer source)
        {
            // Passes source's bytes, this block's Buffer and BufferSize() to CopyFromBytes so the
            // whole 512-byte block is transferred. Both buffers need at least 512 bytes from their
            // start. The method returns this so calls can be chained.
            BytePointer bytes = BufferPointer.ToBytePointer(ref source.Buffer);
            BufferPointer.CopyFromBytes(ref bytes, ref Buffer, (int)BufferSize());
            BlockBuffer result = this;
            return result;
        }
        public static uint BufferSize()
        {
            // The default constructor's allocation and the length that CopyFrom transfers both
            // come from this value. The record table offset (446) and the trailer offset (510) fit
            // inside it only while it stays 512.
            uint size = 512u;
            return size;
        }
    }

    class EntryComparer: System.Collections.IComparer
    {
        /// <summary>
        /// Orders FileHeader objects by DWord8, ascending: 3 against 7 gives -1, 7 against 3 gives
        /// 1, and equal values give 0. The as casts turn null or any other type into null, so such
        /// an argument makes the DWord8 access throw NullReferenceException.
        /// </summary>
        public virtual int Compare(object first, object second)
        {
            FileHeader left = first as FileHeader;
            FileHeader right = second as FileHeader;
            int result;
            if (left.DWord8 < right.DWord8)
            {
                result = -1;
            }
            else        
            if (left.DWord8 > right.DWord8)
            {
                result = 1;
            }
            else
            {
                result = 0;
            }
            return result;
        }
    }

    class Binding
    {
        public DiskGeometry2 Owner;
        public TypeHolder Holder;
        public object Value;
    }

    class TypeHolder
    {
        public System.Type Type;
    }

    /// <summary>
    /// Backs a MemoryStore with a single byte array. Every index is an absolute position in Bytes,
    /// and an out-of-range index surfaces as IndexOutOfRangeException from the array access.
    /// </summary>
    class ByteArrayMemory : MemoryStore, IArrayMemory
    {
        public byte[] Bytes;
        public ByteArrayMemory(byte[] bytes)
        {
            Bytes = bytes;
        }
        public override byte GetByte(int index)
        {
            byte value = Bytes[index];
            return value;
        }
        public override void SetByte(int index, byte value)
        {
            Bytes[index] = value;
        }
        /// <summary>
        /// Reads two bytes, low byte first: bytes 0x34, 0x12 give 0x1234. The index + 1 element
        /// must exist.
        /// </summary>
        public override ushort GetUInt16(int index)
        {
            ushort value = (ushort)(Bytes[index] + ((uint)Bytes[index + 1] << 8));
            return value;
        }
        public override void SetUInt16(int index, ushort value)
        {
            // This is the inverse of GetUInt16: the value 0x1234 stores 0x34 at index and 0x12 at
            // index + 1.
            Bytes[index] = (byte)(value & 255u);
            Bytes[index + 1] = (byte)(value >> 8 & 255);
        }
        public override uint GetUInt32(int index)
        {
            // Each byte is cast to uint before shifting, so a top byte of 0x80 or more cannot land
            // in the sign bit of an int. Bytes 78 56 34 12 give 0x12345678. Adding the parts works
            // like OR because the shifted bytes never overlap.
            uint value = Bytes[index] + ((uint)Bytes[index + 1] << 8) + ((uint)Bytes[index + 2] << 16) + ((uint)Bytes[index + 3] << 24);
            return value;
        }
        public override void SetUInt32(int index, uint value)
        {
            // Writes the value low byte first: 0xAABBCCDD becomes DD, CC, BB, AA at index through
            // index + 3.
            Bytes[index] = (byte)(value & 255u);
            Bytes[index + 1] = (byte)(value >> 8 & 255u);
            Bytes[index + 2] = (byte)(value >> 16 & 255u);
            Bytes[index + 3] = (byte)(value >> 24 & 255u);
        }
        public override ulong GetUInt64(int index)
        {
            // Each byte is cast to ulong before shifting because C# masks an int or uint shift
            // count to five bits. Without the cast, shifts by 32 and above would wrap and lose the
            // upper four bytes.
            ulong value = Bytes[index] + ((ulong)Bytes[index + 1] << 8) + ((ulong)Bytes[index + 2] << 16) + ((ulong)Bytes[index + 3] << 24) + ((ulong)Bytes[index + 4] << 32) + ((ulong)Bytes[index + 5] << 40) + ((ulong)Bytes[index + 6] << 48) + ((ulong)Bytes[index + 7] << 56);
            return value;
        }
        public override void SetUInt64(int index, ulong value)
        {
            // All eight positions from index to index + 7 must exist. If the last ones are out of
            // range, the bytes written before the throw stay changed.
            Bytes[index] = (byte)(value & 255ul);
            Bytes[index + 1] = (byte)(value >> 8 & 255ul);
            Bytes[index + 2] = (byte)(value >> 16 & 255ul);
            Bytes[index + 3] = (byte)(value >> 24 & 255ul);
            Bytes[index + 4] = (byte)(value >> 32 & 255ul);
            Bytes[index + 5] = (byte)(value >> 40 & 255ul);
            Bytes[index + 6] = (byte)(value >> 48 & 255ul);
            Bytes[index + 7] = (byte)(value >> 56 & 255ul);
        }
        public override void CopyBytes(int index, ByteSource source, int sourceIndex, int count)
        {
            // When source also exposes its array, System.Buffer.BlockCopy moves count bytes in one
            // call. It treats both indexes as byte offsets and throws ArgumentException if either
            // range runs past its array. Any other ByteSource goes through the base class's
            // general copy.
            IArrayMemory buffer = source as IArrayMemory;
            if (buffer == null)
            {
                base.CopyBytes(index, source, sourceIndex, count);
            }
            else
            {
                System.Buffer.BlockCopy(buffer.ToArray(), sourceIndex, Bytes, index, count);
            }
        }
        public override void WriteBytes(System.IO.Stream stream, int offset, int count)
        {
            // Writes count bytes starting at offset. This class keeps no stream position of its
            // own.
            stream.Write(Bytes, offset, count);
        }
        public override int ReadFrom(System.IO.Stream stream, int offset, int count)
        {
            // Stream.Read may return fewer than count bytes, and it returns 0 at end of stream.
            // Callers must use the returned count and loop if they need exactly count bytes.
            int read = stream.Read(Bytes, offset, count);
            return read;
        }
        public virtual System.Array ToArray()
        {
            // Returns the live Bytes array, not a copy, so writing to it changes this store.
            // CopyBytes relies on this to read another store's bytes directly.
            System.Array array = Bytes;
            return array;
        }
    }

    partial class HeaderRecord2
    {
        /// <summary>
        /// Start of the 48-byte record, and every property below adds a fixed offset to it on each
        /// access. The layout is Version 0–3, Flags 4–7, Stamp 8–15, Checksum 16–19, Value20 20–23,
        /// Size 24–31, four single bytes Kind, Mode, Level and Tag at 32–35, Count 36–39 and Offset
        /// 40–47.
        /// </summary>
        public BufferPointer Memory;
        public uint Version
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref Memory, 0);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                uint value = UIntPointer.ToUIntReader(ref field).ReadUInt();
                return value;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref Memory, 0);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }
        public uint Flags
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref Memory, 4);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                uint value = UIntPointer.ToUIntReader(ref field).ReadUInt();
                return value;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref Memory, 4);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }
        public ulong Stamp
        {
            get
            {
                // Eight-byte fields such as Stamp go through BufferCursor instead of UIntPointer.
                // Stamp covers bytes 8 to 15, directly after Flags.
                BufferPointer pointer = BufferPointer.Add(ref Memory, 8);
                BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
                ulong value = BufferCursor.ToReader(ref cursor).ReadValue();
                return value;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref Memory, 8);
                BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
                BufferCursor.ToReader(ref cursor).WriteValue(value);
            }
        }
        public uint Checksum
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref Memory, 16);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                uint value = UIntPointer.ToUIntReader(ref field).ReadUInt();
                return value;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref Memory, 16);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }
        public uint Value20
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref Memory, 20);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                uint value = UIntPointer.ToUIntReader(ref field).ReadUInt();
                return value;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref Memory, 20);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }
        public ulong Size
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref Memory, 24);
                BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
                ulong value = BufferCursor.ToReader(ref cursor).ReadValue();
                return value;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref Memory, 24);
                BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
                BufferCursor.ToReader(ref cursor).WriteValue(value);
            }
        }
        public byte Kind
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref Memory, 32);
                // Single-byte fields are read directly through the BufferPointer reader. The four
                // of them fill bytes 32–35, so Count starts at 36.
                byte value = BufferPointer.ToReader(ref pointer).ReadByte();
                return value;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref Memory, 32);
                BufferPointer.ToReader(ref pointer).WriteByte(value);
            }
        }
        public byte Mode
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref Memory, 33);
                byte value = BufferPointer.ToReader(ref pointer).ReadByte();
                return value;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref Memory, 33);
                BufferPointer.ToReader(ref pointer).WriteByte(value);
            }
        }
        public byte Level
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref Memory, 34);
                byte value = BufferPointer.ToReader(ref pointer).ReadByte();
                return value;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref Memory, 34);
                BufferPointer.ToReader(ref pointer).WriteByte(value);
            }
        }
        public byte Tag
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref Memory, 35);
                byte value = BufferPointer.ToReader(ref pointer).ReadByte();
                return value;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref Memory, 35);
                BufferPointer.ToReader(ref pointer).WriteByte(value);
            }
        }
        public uint Count
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref Memory, 36);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                uint value = UIntPointer.ToUIntReader(ref field).ReadUInt();
                return value;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref Memory, 36);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }
        public ulong Offset
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref Memory, 40);
                BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
                ulong value = BufferCursor.ToReader(ref cursor).ReadValue();
                return value;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref Memory, 40);
                BufferCursor cursor = BufferCursor.FromPointer(ref pointer);
                BufferCursor.ToReader(ref cursor).WriteValue(value);
            }
        }
        /// <summary>
        /// Wraps the same memory as source without copying any bytes, so writes through either
        /// record reach the same store.
        /// </summary>
        public HeaderRecord2(HeaderRecord2 source)
        {
            Memory = source.Memory;
        }
        public HeaderRecord2(BufferPointer memory)
        {
            Memory = memory;
        }
        public HeaderRecord2()
        {
            // Allocates a fresh zero-filled array of RecordSize() bytes, so every field of a new
            // record starts at 0.
            BufferPointer memory = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)RecordSize()]), 0);
            Memory = memory;
        }
        /// <summary>
        /// 48 bytes: the last field, Offset, ends at byte 47.
        /// </summary>
        public static uint RecordSize()
        {
            return 48U;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public static HeaderRecord2 Identity(HeaderRecord2 record)
        {
            HeaderRecord2 result = record;
            return result;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public static BytePointer GetBytePointer(HeaderRecord2 record)
        {
            BytePointer bytes = BufferPointer.ToBytePointer(ref record.Memory);
            return bytes;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public static BufferPointer GetBuffer(HeaderRecord2 record)
        {
            BufferPointer memory = record.Memory;
            return memory;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public HeaderRecord2 CopyFrom(HeaderRecord2 source)
        {
            // Transfers RecordSize() bytes from source's memory into this record. Both records
            // must have 48 bytes available from their start. The method returns this for chaining.
            BytePointer bytes = BufferPointer.ToBytePointer(ref source.Memory);
            BufferPointer.CopyFromBytes(ref bytes, ref Memory, (int)RecordSize());
            HeaderRecord2 result = this;
            return result;
        }
    }
}

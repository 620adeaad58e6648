/*
 * Defines fixed-layout record views over BufferPointer memory in three sizes, plus RecordView4,
 * which treats a buffer as an array of the largest record. Each record class holds only a
 * BufferPointer and computes every field position from a fixed offset on each access, so several
 * views over one store see each other's writes and nothing is cached. LargeRecord2 and
 * MediumRecord use the same offsets for their first 288 bytes and differ after that. SmallRecord2
 * has a 16-byte head region followed by twelve four-byte values. Parameterless constructors
 * allocate exactly RecordSize() zeroed bytes, other constructors only wrap existing memory, and
 * CopyFrom is the member that moves bytes between records.
 */
using System;

namespace Buffers
{
    /// <summary>
    /// A value-type handle around one LargeRecord2 whose buffer is read as consecutive LargeRecord2
    /// slots of RecordSize() bytes each. A default RecordView4 has a null state. Equality accepts a
    /// null state, but the indexer then throws NullReferenceException when it reads state.Buffer.
    /// </summary>
    struct RecordView4
    {
        private LargeRecord2 state;
        public RecordView4(BufferPointer buffer)
        {
            // Wraps the given buffer in a new LargeRecord2 view without allocating record memory,
            // so the caller's buffer must hold at least one full record.
            state = new LargeRecord2(buffer);
        }
        public RecordView4(LargeRecord2 record)
        {
            state = record;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public static RecordView4 Wrap(LargeRecord2 record)
        {
            RecordView4 view = new RecordView4(record);
            RecordView4 result = view;
            return result;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public static RecordView4 WrapBuffer(BufferPointer buffer)
        {
            RecordView4 view = new RecordView4(buffer);
            RecordView4 result = view;
            return result;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public static BufferPointer UnwrapBuffer(RecordView4 view)
        {
            // Reads state.Buffer through GetBuffer, so it throws NullReferenceException for a view
            // whose state is null. AreEqual therefore calls it only for sides whose state is set.
            BufferPointer buffer = LargeRecord2.GetBuffer(view.state);
            return buffer;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public LargeRecord2 TakeState()
        {
            // TakeState and PeekState both return the same LargeRecord2 reference. Neither clears
            // the view's state nor copies the record.
            LargeRecord2 record = state;
            return record;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public LargeRecord2 PeekState()
        {
            LargeRecord2 record = state;
            return record;
        }
        [System.Runtime.CompilerServices.SpecialName]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool AreEqual(RecordView4 left, RecordView4 right)
        {
            bool result;
            // Views compare by the BufferPointer their records wrap, not by record identity, so
            // two distinct LargeRecord2 objects over the same position are equal. A side with null
            // state is compared as a pointer built from null, so whether it matches a real view is
            // decided by BufferPointer.AreEqual.
            if (left.state == null && right.state == null)
            {
                result = true;
            }
            else        
            if (left.state == null)
            {
                BufferPointer rightBuffer = UnwrapBuffer(right);
                BufferPointer empty = BufferPointer.FromValue(null);
                result = BufferPointer.AreEqual(ref empty, ref rightBuffer);
            }
            else        
            if (right.state == null)
            {
                BufferPointer empty = BufferPointer.FromValue(null);
                BufferPointer leftBuffer = UnwrapBuffer(left);
                result = BufferPointer.AreEqual(ref leftBuffer, ref empty);
            }
            else
            {
                BufferPointer rightBuffer = UnwrapBuffer(right);
                BufferPointer leftBuffer = UnwrapBuffer(left);
                result = BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
            }
            return result;
        }
        [System.Runtime.CompilerServices.SpecialName]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public static bool NotEqual(RecordView4 left, RecordView4 right)
        {
            int different;
            // This is the negation of AreEqual, with the same handling of null states.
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
        public static LargeRecord2 UnwrapState(RecordView4 view)
        {
            // Static form of TakeState: it returns the wrapped record reference, which may be null
            // for a default view.
            LargeRecord2 record = view.state;
            return record;
        }
        [System.Runtime.CompilerServices.IndexerName("Item")]
        public LargeRecord2 this[int index]
        {
            get
            {
                // Slot index maps to index * 68112 bytes from the start of state's buffer: index 2
                // starts at byte 136224, and a negative index points before the buffer start. The
                // result is a fresh view over that slot. The value from PassThrough is cast back
                // to LargeRecord2, which throws InvalidCastException if it is of any other type.
                LargeRecord2 record = new LargeRecord2(BufferPointer.Add(ref state.Buffer, (int)LargeRecord2.RecordSize() * index));
                LargeRecord2 result = (LargeRecord2)App.Bytes.ByteSearch.PassThrough(record);
                return result;
            }
            set
            {
                // Transfers a full RecordSize() block from value's buffer into the slot, so value
                // must provide 68112 bytes from its start. The slot keeps its own memory, and
                // value itself is not stored in the view.
                BufferPointer target = BufferPointer.Add(ref state.Buffer, (int)LargeRecord2.RecordSize() * index);
                BytePointer bytes = BufferPointer.ToBytePointer(ref value.Buffer);
                BufferPointer.CopyFromBytes(ref bytes, ref target, (int)LargeRecord2.RecordSize());
            }
        }
    }

    /// <summary>
    /// The 68112-byte record has these parts: pointers Header, Block15 and Block16 into its start,
    /// Count at 272–275, Mode at 276, Kind at 277, Payload 278–287, a slot table from 288 and a
    /// 16-byte trailer at 68096. Only Count, Mode and Kind are typed values; the other members
    /// return bare positions with no length attached.
    /// </summary>
    class LargeRecord2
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
        public BufferPointer Block15
        {
            get
            {
                // Block15 sits one byte before Block16, so anything written through Block15 that
                // is longer than one byte runs into Block16's area.
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 15);
                return pointer;
            }
        }
        public BufferPointer Block16
        {
            get
            {
                // From Block16 to Count at 272 there are 256 bytes. That is the room available
                // before a write through this pointer starts changing Count.
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 16);
                return pointer;
            }
        }
        public uint Count
        {
            get
            {
                // Count is a four-byte value at bytes 272–275, directly after the Block16 area.
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 272);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                uint value = UIntPointer.ToUIntReader(ref field).ReadUInt();
                return value;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 272);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }
        public byte Mode
        {
            get
            {
                // Mode and Kind are adjacent single bytes at 276 and 277.
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 276);
                byte value = BufferPointer.ToReader(ref pointer).ReadByte();
                return value;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 276);
                BufferPointer.ToReader(ref pointer).WriteByte(value);
            }
        }
        public byte Kind
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 277);
                byte value = BufferPointer.ToReader(ref pointer).ReadByte();
                return value;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 277);
                BufferPointer.ToReader(ref pointer).WriteByte(value);
            }
        }
        public BufferPointer Payload
        {
            get
            {
                // Payload is the position of bytes 278–287, the 10 bytes before the slot table.
                // The pointer itself carries no length.
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 278);
                return pointer;
            }
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void GetSlot(ref SlotRecord slot, int row, int column)
        {
            // Rows are 26 slots wide, so cell (row, column) starts at 288 +
            // SlotRecord.RecordSize() * (26 * row + column). For example, row 2, column 3 starts
            // at 288 + 55 * SlotRecord.RecordSize(). Neither index is checked, so a column of 26
            // or more lands in the next row. The slot comes back through the ref parameter as a
            // view over this buffer.
            BufferPointer table = BufferPointer.Add(ref Buffer, 288);
            BufferPointer rowStart = BufferPointer.Add(ref table, (int)SlotRecord.RecordSize() * 26 * row);
            BufferPointer cell = BufferPointer.Add(ref rowStart, (int)SlotRecord.RecordSize() * column);
            slot = new SlotRecord(cell);
        }
        public BufferPointer Trailer
        {
            get
            {
                // The trailer starts 16 bytes before the end of the 68112-byte record. This leaves
                // 67808 bytes between the slot table start at 288 and the trailer.
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 68096);
                return pointer;
            }
        }
        public LargeRecord2(LargeRecord2 source)
        {
            // Shares source's Buffer value without copying bytes, so both records read and write
            // the same memory.
            Buffer = source.Buffer;
        }
        public LargeRecord2(BufferPointer buffer)
        {
            Buffer = buffer;
        }
        public LargeRecord2()
        {
            // Each call allocates a fresh zero-filled array of 68112 bytes, enough for exactly one
            // record.
            BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)RecordSize()]), 0);
            Buffer = buffer;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public static LargeRecord2 Identity(LargeRecord2 record)
        {
            LargeRecord2 result = record;
            return result;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public static BytePointer GetBytePointer(LargeRecord2 record)
        {
            BytePointer bytes = BufferPointer.ToBytePointer(ref record.Buffer);
            return bytes;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public static BufferPointer GetBuffer(LargeRecord2 record)
        {
            BufferPointer buffer = record.Buffer;
            return buffer;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public LargeRecord2 CopyFrom(LargeRecord2 source)
        {
            // Transfers RecordSize() bytes from source's buffer into this one, so both need 68112
            // bytes available. The method returns this for chaining.
            BytePointer bytes = BufferPointer.ToBytePointer(ref source.Buffer);
            BufferPointer.CopyFromBytes(ref bytes, ref Buffer, (int)RecordSize());
            LargeRecord2 result = this;
            return result;
        }
        public static uint RecordSize()
        {
            // The default constructor's allocation, CopyFrom's length and RecordView4's slot
            // stride all come from this value. The trailer offset 68096 and the 16-byte trailer
            // after it assume it stays 68112.
            uint size = 68112u;
            return size;
        }
    }

    /// <summary>
    /// Offsets through byte 287 match LargeRecord2, so Count, Mode, Kind and Payload mean the same
    /// bytes in both classes. After that, this 960-byte record has a four-byte value table at 288,
    /// Total at 944–947 and a 12-byte trailer at 948.
    /// </summary>
    class MediumRecord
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
        public BufferPointer Block15
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 15);
                return pointer;
            }
        }
        public BufferPointer Block16
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 16);
                return pointer;
            }
        }
        public uint Count
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 272);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                uint value = UIntPointer.ToUIntReader(ref field).ReadUInt();
                return value;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 272);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }
        public byte Mode
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 276);
                byte value = BufferPointer.ToReader(ref pointer).ReadByte();
                return value;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 276);
                BufferPointer.ToReader(ref pointer).WriteByte(value);
            }
        }
        public byte Kind
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 277);
                byte value = BufferPointer.ToReader(ref pointer).ReadByte();
                return value;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 277);
                BufferPointer.ToReader(ref pointer).WriteByte(value);
            }
        }
        public BufferPointer Payload
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 278);
                return pointer;
            }
        }
        public UIntPointer Table
        {
            get
            {
                // Returns a pointer to the first four-byte table entry, not a value. The span up
                // to Total at 944 is 656 bytes, room for 164 entries, and nothing here stops an
                // entry from being read or written past that.
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 288);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                return field;
            }
        }
        public uint Total
        {
            get
            {
                // Total is a four-byte value at 944–947, directly after the table area.
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 944);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                uint value = UIntPointer.ToUIntReader(ref field).ReadUInt();
                return value;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 944);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }
        public BufferPointer Trailer
        {
            get
            {
                // The trailer covers bytes 948–959, the last 12 bytes of the record.
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 948);
                return pointer;
            }
        }
        public MediumRecord(MediumRecord source)
        {
            // Shares source's Buffer value without copying bytes.
            Buffer = source.Buffer;
        }
        public MediumRecord(BufferPointer buffer)
        {
            Buffer = buffer;
        }
        public MediumRecord()
        {
            // Allocates a fresh zero-filled array of 960 bytes for one record.
            BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)RecordSize()]), 0);
            Buffer = buffer;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public static MediumRecord Identity(MediumRecord record)
        {
            MediumRecord result = record;
            return result;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public static BytePointer GetBytePointer(MediumRecord record)
        {
            BytePointer bytes = BufferPointer.ToBytePointer(ref record.Buffer);
            return bytes;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public static BufferPointer GetBuffer(MediumRecord record)
        {
            BufferPointer buffer = record.Buffer;
            return buffer;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public MediumRecord CopyFrom(MediumRecord source)
        {
            // Transfers all 960 bytes from source's buffer and returns this. Both records need the
            // full size available from their start.
            BytePointer bytes = BufferPointer.ToBytePointer(ref source.Buffer);
            BufferPointer.CopyFromBytes(ref bytes, ref Buffer, (int)RecordSize());
            MediumRecord result = this;
            return result;
        }
        public static uint RecordSize()
        {
            // The default constructor's allocation and CopyFrom's length come from this value.
            // Total at 944 and the trailer at 948 fit inside it only while it stays 960.
            uint size = 960u;
            return size;
        }
    }

    /// <summary>
    /// In the 64-byte record, bytes 0–15 are reached only through Header. Value0 to Value11 are
    /// consecutive four-byte fields, with Value n at 16 + 4n: Value5 is at 36, and Value11 fills
    /// the last bytes, 60–63.
    /// </summary>
    class SmallRecord2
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
        public uint Value0
        {
            get
            {
                // Value0 starts right after the 16-byte head region.
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 16);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                uint value = UIntPointer.ToUIntReader(ref field).ReadUInt();
                return value;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 16);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }
        public uint Value1
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 20);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                uint value = UIntPointer.ToUIntReader(ref field).ReadUInt();
                return value;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 20);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }
        public uint Value2
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 24);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                uint value = UIntPointer.ToUIntReader(ref field).ReadUInt();
                return value;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 24);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }
        public uint Value3
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 28);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                uint value = UIntPointer.ToUIntReader(ref field).ReadUInt();
                return value;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 28);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }
        public uint Value4
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 32);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                uint value = UIntPointer.ToUIntReader(ref field).ReadUInt();
                return value;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 32);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }
        public uint Value5
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 36);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                uint value = UIntPointer.ToUIntReader(ref field).ReadUInt();
                return value;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 36);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }
        public uint Value6
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 40);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                uint value = UIntPointer.ToUIntReader(ref field).ReadUInt();
                return value;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 40);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }
        public uint Value7
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 44);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                uint value = UIntPointer.ToUIntReader(ref field).ReadUInt();
                return value;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 44);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }
        public uint Value8
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 48);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                uint value = UIntPointer.ToUIntReader(ref field).ReadUInt();
                return value;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 48);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }
        public uint Value9
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 52);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                uint value = UIntPointer.ToUIntReader(ref field).ReadUInt();
                return value;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 52);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }
        public uint Value10
        {
            get
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 56);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                uint value = UIntPointer.ToUIntReader(ref field).ReadUInt();
                return value;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 56);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }
        public uint Value11
        {
            get
            {
                // Value11 ends exactly at RecordSize(), so there is no trailing space after it.
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 60);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                uint value = UIntPointer.ToUIntReader(ref field).ReadUInt();
                return value;
            }
            set
            {
                BufferPointer pointer = BufferPointer.Add(ref Buffer, 60);
                UIntPointer field = UIntPointer.FromBufferPointer(ref pointer);
                UIntPointer.ToUIntReader(ref field).WriteUInt(value);
            }
        }
        public SmallRecord2(SmallRecord2 source)
        {
            // Shares source's Buffer value without copying bytes.
            Buffer = source.Buffer;
        }
        public SmallRecord2(BufferPointer buffer)
        {
            Buffer = buffer;
        }
        public SmallRecord2()
        {
            // Allocates 64 zero-filled bytes, so all twelve values start at 0.
            BufferPointer buffer = new BufferPointer((MemoryStore)new ByteArrayMemory(new byte[(int)RecordSize()]), 0);
            Buffer = buffer;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public static SmallRecord2 Identity(SmallRecord2 record)
        {
            SmallRecord2 result = record;
            return result;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public static BytePointer GetBytePointer(SmallRecord2 record)
        {
            BytePointer bytes = BufferPointer.ToBytePointer(ref record.Buffer);
            return bytes;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public static BufferPointer GetBuffer(SmallRecord2 record)
        {
            BufferPointer buffer = record.Buffer;
            return buffer;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public SmallRecord2 CopyFrom(SmallRecord2 source)
        {
            // Transfers all 64 bytes from source's buffer and returns this.
            BytePointer bytes = BufferPointer.ToBytePointer(ref source.Buffer);
            BufferPointer.CopyFromBytes(ref bytes, ref Buffer, (int)RecordSize());
            SmallRecord2 result = this;
            return result;
        }
        public static uint RecordSize()
        {
            // Value11's offset of 60 plus its 4 bytes must equal this size.
            uint size = 64u;
            return size;
        }
    }
}

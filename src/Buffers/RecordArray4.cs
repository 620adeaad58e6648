/*
 * Treats one RecordCell as the first of a run of 32-byte records packed into a buffer. It gives
 * indexed read and write access plus conversions to and from RecordCell and BufferPointer. Reading
 * wraps the address index × 32 bytes past the start, and writing copies 32 bytes from the given
 * cell into that slot.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using App.Bytes;

namespace Buffers {
internal partial struct RecordArray4
{
    /// <summary>
    /// This is null in a default value. IsEqual treats a missing record as the pointer that
    /// BufferPointer.FromValue gives for null.
    /// </summary>
    private RecordCell record;
    
    public RecordArray4(BufferPointer value) {
        record = new RecordCell(value);
    }
    
    public RecordArray4(RecordCell value) {
        record = value;
    }
    
    [SpecialName()]
    public static RecordArray4 FromRecord(RecordCell value) {
        RecordArray4 temp0 = new RecordArray4(value);
        RecordArray4 _ = temp0;
        return _;
    }
    
    [SpecialName()]
    public static RecordArray4 FromBuffer(BufferPointer value) {
        RecordArray4 temp1 = new RecordArray4(value);
        RecordArray4 _ = temp1;
        return _;
    }
    
    [SpecialName()]
    public static BufferPointer ToBuffer(RecordArray4 arg) {
        BufferPointer temp2 = RecordCell.ToBuffer(arg.record);
        return temp2;
    }
    
    [SpecialName()]
    public RecordCell GetRecord() {
        RecordCell _ = this.record;
        return _;
    }
    
    [SpecialName()]
    public RecordCell Record() {
        RecordCell _ = this.record;
        return _;
    }
    
    /// <summary>
    /// Equal when both arrays have no record, or when both records start at the same buffer
    /// position.
    /// </summary>
    [SpecialName()]
    [return: System.Runtime.InteropServices.MarshalAs(UnmanagedType.U1)]
    public static bool IsEqual(RecordArray4 left, RecordArray4 right) {
        if (left.record == null && right.record == null) {
            return true;
        }
        // Each side without a record is swapped for that null-derived pointer, so one AreEqual
        // call covers the mixed case.
        BufferPointer rightBuffer = (right.record == null) ? BufferPointer.FromValue(null) : ToBuffer(right);
        BufferPointer leftBuffer = (left.record == null) ? BufferPointer.FromValue(null) : ToBuffer(left);
        return BufferPointer.AreEqual(ref leftBuffer, ref rightBuffer);
    }
    
    [SpecialName()]
    [return: System.Runtime.InteropServices.MarshalAs(UnmanagedType.U1)]
    public static bool IsNotEqual(RecordArray4 left, RecordArray4 right) {
        int temp0;
        if (!RecordArray4.IsEqual(left, right)) {
            temp0 = 1;
        }
        else {
            temp0 = 0;
        }
        bool _ = temp0 != 0;
        return _;
    }
    
    [SpecialName()]
    public static RecordCell ToRecord(RecordArray4 arg) {
        RecordCell _ = arg.record;
        return _;
    }
    
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public RecordCell this[int index] {
        get
        {
            uint temp0 = RecordCell.RecordSize();
            // The offset is RecordCell.RecordSize() × index, so index 2 gives 64 bytes. The
            // product is formed in int, so the casts round-trip and a negative index points before
            // the first record.
            uint temp1 = (uint)((int) temp0 * index);
            BufferPointer temp2 = BufferPointer.Add(ref this.record.Buffer, (int)temp1);
            RecordCell temp3 = new RecordCell(temp2);
            RecordCell tmp0 = (RecordCell)ByteSearch.PassThrough(temp3);
            return tmp0;
        }
        set
        {
            uint temp0 = RecordCell.RecordSize();
            uint temp4 = (uint)((int) temp0 * index);
            BufferPointer temp5 = BufferPointer.Add(ref this.record.Buffer, (int)temp4);
            BytePointer temp6 = BufferPointer.ToBytePointer(ref ((RecordCell) value).Buffer);
            // Copies the whole 32-byte cell, covering Flag, Header, Length and Identifier, from
            // value's buffer into the slot. Only the bytes are kept, not value itself.
            BufferPointer.CopyFromBytes(ref temp6, ref temp5, (int)RecordCell.RecordSize());
        }
    }
}
}

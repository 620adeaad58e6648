/*
 * Gives read-only access to a run of 32-byte records, keeping the first RecordCell in the public
 * Records field and offsetting from its buffer for each index. Its constructors and From methods
 * accept a raw BytePointer, a BufferPointer, a RecordCell or a RecordArray4. ToRaw converts back
 * through RecordCell.ToRaw. Equality compares the buffer positions of the first records.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using App.Bytes;

namespace Buffers {
internal struct RecordReader
{
    public RecordCell Records;
    
    public RecordReader(BytePointer arg) {
        // A raw pointer is turned into a BufferPointer before wrapping, just as FromRaw does.
        BufferPointer temp0 = BufferPointer.FromBytePointer(ref arg);
        Records = new RecordCell(temp0);
    }
    
    public RecordReader(BufferPointer value) {
        Records = new RecordCell(value);
    }
    
    public RecordReader(RecordCell value) {
        Records = value;
    }
    
    [SpecialName()]
    public static RecordReader FromArray(RecordArray4 arg) {
        RecordReader temp0 = new RecordReader(arg.Record());
        RecordReader _ = temp0;
        return _;
    }
    
    [SpecialName()]
    public static RecordReader FromRecord(RecordCell value) {
        RecordReader temp1 = new RecordReader(value);
        RecordReader _ = temp1;
        return _;
    }
    
    [SpecialName()]
    public static RecordReader FromRaw(BytePointer value) {
        BufferPointer temp2 = BufferPointer.FromBytePointer(ref value);
        RecordReader temp3 = new RecordReader(temp2);
        RecordReader tmp0 = temp3;
        return tmp0;
    }

    [SpecialName()]
    public static RecordReader FromBuffer(BufferPointer value) {
        // Routes through RecordArray4, so the reader starts from the same RecordCell that the
        // array view built around value.
        RecordArray4 temp4 = new RecordArray4(value);
        RecordReader temp5 = RecordReader.FromArray(temp4);
        return temp5;
    }
    
    [SpecialName()]
    public static BytePointer ToRaw(RecordReader arg) {
        BytePointer temp6 = RecordCell.ToRaw(arg.Records);
        return temp6;
    }
    
    [SpecialName()]
    public RecordCell GetRecord() {
        RecordCell _ = this.Records;
        return _;
    }
    
    [SpecialName()]
    [return: System.Runtime.InteropServices.MarshalAs(UnmanagedType.U1)]
    public static bool IsEqual(RecordReader arg1, RecordReader arg2) {
        // Records is not checked for null, so both readers need a record. Only positions are
        // compared, not the 32 bytes held there.
        BufferPointer temp0 = RecordCell.ToBuffer(arg2.Records);
        BufferPointer temp1 = RecordCell.ToBuffer(arg1.Records);
        bool _ = BufferPointer.AreEqual(ref temp1, ref temp0);
        return _;
    }
    
    [SpecialName()]
    [return: System.Runtime.InteropServices.MarshalAs(UnmanagedType.U1)]
    public static bool IsNotEqual(RecordReader left, RecordReader right) {
        int temp0;
        if (!RecordReader.IsEqual(left, right)) {
            temp0 = 1;
        }
        else {
            temp0 = 0;
        }
        bool _ = temp0 != 0;
        return _;
    }
    
    [SpecialName()]
    public static RecordCell ToRecord(RecordReader arg) {
        RecordCell _ = arg.Records;
        return _;
    }
    
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public RecordCell this[int index] {
        get
        {
            uint temp0 = RecordCell.RecordSize();
            // Index 1 reads the record 32 bytes after Records. There is no setter, so changes go
            // through the returned RecordCell's own properties.
            uint temp1 = (uint)((int) temp0 * index);
            BufferPointer temp2 = BufferPointer.Add(ref this.Records.Buffer, (int)temp1);
            RecordCell temp3 = new RecordCell(temp2);
            RecordCell tmp0 = (RecordCell)ByteSearch.PassThrough(temp3);
            return tmp0;
        }
    }
}
}

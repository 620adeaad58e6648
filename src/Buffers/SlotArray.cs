/*
 * Wraps one SmallRecord as the first of a series of equally sized records stored contiguously in a
 * buffer. It converts between that record, its BufferPointer and this view. The indexer moves in
 * steps of SmallRecord.DefaultSize(), wrapping the address on read and copying DefaultSize() bytes
 * on write. Equality compares where the first records sit in the buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using App.Bytes;

namespace Buffers {
internal struct SlotArray
{
    /// <summary>
    /// This is null in a default value. IsEqual handles that case with its own branches before
    /// touching the pointer.
    /// </summary>
    private SmallRecord slot;
    
    public SlotArray(BufferPointer value) {
        slot = new SmallRecord(value);
    }
    
    public SlotArray(SmallRecord value) {
        slot = value;
    }
    
    [SpecialName()]
    public static SlotArray FromSlot(SmallRecord value) {
        SlotArray temp0 = new SlotArray(value);
        SlotArray _ = temp0;
        return _;
    }
    
    [SpecialName()]
    public static SlotArray FromBuffer(BufferPointer value) {
        SlotArray temp1 = new SlotArray(value);
        SlotArray _ = temp1;
        return _;
    }
    
    [SpecialName()]
    public static BufferPointer ToBuffer(SlotArray arg) {
        BufferPointer temp2 = SmallRecord.ToBufferPointer(arg.slot);
        return temp2;
    }
    
    [SpecialName()]
    public SmallRecord GetSlot() {
        SmallRecord _ = this.slot;
        return _;
    }
    
    [SpecialName()]
    public SmallRecord Slot() {
        SmallRecord _ = this.slot;
        return _;
    }
    
    [SpecialName()]
    [return: System.Runtime.InteropServices.MarshalAs(UnmanagedType.U1)]
    public static bool IsEqual(SlotArray arg1, SlotArray arg2) {
        bool _;
        // Two empty arrays are equal. With only one empty, the other's pointer is compared with
        // what BufferPointer.FromValue returns for null.
        if (arg1.slot == null && arg2.slot == null) {
            _ = true;
        }
        else if (arg1.slot == null) {
            BufferPointer temp0 = SlotArray.ToBuffer(arg2);
            BufferPointer temp1 = BufferPointer.FromValue((System.ValueType) null);
            _ = BufferPointer.AreEqual(ref temp1, ref temp0);
        }
        else if (arg2.slot == null) {
            BufferPointer temp2 = BufferPointer.FromValue((System.ValueType) null);
            BufferPointer temp3 = SlotArray.ToBuffer(arg1);
            _ = BufferPointer.AreEqual(ref temp3, ref temp2);
        }
        else {
            BufferPointer temp4 = SlotArray.ToBuffer(arg2);
            BufferPointer temp5 = SlotArray.ToBuffer(arg1);
            _ = BufferPointer.AreEqual(ref temp5, ref temp4);
        }
        return _;
    }
    
    [SpecialName()]
    [return: System.Runtime.InteropServices.MarshalAs(UnmanagedType.U1)]
    public static bool IsNotEqual(SlotArray left, SlotArray right) {
        int temp0;
        if (!SlotArray.IsEqual(left, right)) {
            temp0 = 1;
        }
        else {
            temp0 = 0;
        }
        bool _ = temp0 != 0;
        return _;
    }
    
    [SpecialName()]
    public static SmallRecord ToSlot(SlotArray arg) {
        SmallRecord _ = arg.slot;
        return _;
    }
    
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public SmallRecord this[int index] {
        get
        {
            uint temp0 = SmallRecord.DefaultSize();
            // The offset is SmallRecord.DefaultSize() × index, computed in int, so index 4 starts
            // four record sizes past the first slot and the uint casts round-trip.
            uint temp1 = (uint)((int) temp0 * index);
            BufferPointer temp2 = BufferPointer.Add(ref this.slot.Buffer, (int)temp1);
            SmallRecord temp3 = new SmallRecord(temp2);
            SmallRecord tmp0 = (SmallRecord)ByteSearch.PassThrough(temp3);
            return tmp0;
        }
        set
        {
            uint temp0 = SmallRecord.DefaultSize();
            uint temp4 = (uint)((int) temp0 * index);
            BufferPointer temp5 = BufferPointer.Add(ref this.slot.Buffer, (int)temp4);
            BytePointer temp6 = BufferPointer.ToBytePointer(ref ((SmallRecord) value).Buffer);
            // Copies DefaultSize() bytes out of value's buffer into the computed slot. value is
            // only read, and its bytes, not the object, end up in the array.
            BufferPointer.CopyFromBytes(ref temp6, ref temp5, (int)SmallRecord.DefaultSize());
        }
    }
}
}

/*
 * Gives read-only indexed access to contiguous SmallRecord entries, holding the first in the
 * public Slots field. It can be built from a raw BytePointer, a BufferPointer, a SmallRecord or a
 * SlotArray, and ToRaw unwraps it back to a BytePointer. Equality is by buffer position through
 * SmallRecord.ToBufferPointer.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using App.Bytes;

namespace Buffers {
internal struct SlotReader
{
    public SmallRecord Slots;
    
    public SlotReader(BytePointer arg) {
        // Converts the raw pointer to a BufferPointer before wrapping it as the first slot.
        BufferPointer temp0 = BufferPointer.FromBytePointer(ref arg);
        Slots = new SmallRecord(temp0);
    }
    
    public SlotReader(BufferPointer value) {
        Slots = new SmallRecord(value);
    }
    
    public SlotReader(SmallRecord value) {
        Slots = value;
    }
    
    [SpecialName()]
    public static SlotReader FromArray(SlotArray arg) {
        SlotReader temp0 = new SlotReader(arg.Slot());
        SlotReader _ = temp0;
        return _;
    }
    
    [SpecialName()]
    public static SlotReader FromSlot(SmallRecord value) {
        SlotReader temp1 = new SlotReader(value);
        SlotReader _ = temp1;
        return _;
    }
    
    [SpecialName()]
    public static SlotReader FromRaw(BytePointer value) {
        BufferPointer temp2 = BufferPointer.FromBytePointer(ref value);
        SlotReader temp3 = new SlotReader(temp2);
        SlotReader tmp0 = temp3;
        return tmp0;
    }

    [SpecialName()]
    public static SlotReader FromBuffer(BufferPointer value) {
        // Built via SlotArray, so the reader takes the same SmallRecord the array view created
        // around value.
        SlotArray temp4 = new SlotArray(value);
        SlotReader temp5 = SlotReader.FromArray(temp4);
        return temp5;
    }
    
    [SpecialName()]
    public static BytePointer ToRaw(SlotReader arg) {
        // Unwraps in two steps, first to a BufferPointer and then to a BytePointer, reversing
        // FromRaw.
        BufferPointer temp6Buffer = SmallRecord.ToBufferPointer(arg.Slots);
        BytePointer temp6 = BufferPointer.ToBytePointer(ref temp6Buffer);
        return temp6;
    }
    
    [SpecialName()]
    public SmallRecord GetSlot() {
        SmallRecord _ = this.Slots;
        return _;
    }
    
    [SpecialName()]
    [return: System.Runtime.InteropServices.MarshalAs(UnmanagedType.U1)]
    public static bool IsEqual(SlotReader arg1, SlotReader arg2) {
        // Has no null branches, unlike SlotArray.IsEqual. Slots goes directly to
        // SmallRecord.ToBufferPointer.
        BufferPointer temp0 = SmallRecord.ToBufferPointer(arg2.Slots);
        BufferPointer temp1 = SmallRecord.ToBufferPointer(arg1.Slots);
        bool _ = BufferPointer.AreEqual(ref temp1, ref temp0);
        return _;
    }
    
    [SpecialName()]
    [return: System.Runtime.InteropServices.MarshalAs(UnmanagedType.U1)]
    public static bool IsNotEqual(SlotReader left, SlotReader right) {
        int temp0;
        if (!SlotReader.IsEqual(left, right)) {
            temp0 = 1;
        }
        else {
            temp0 = 0;
        }
        bool _ = temp0 != 0;
        return _;
    }
    
    [SpecialName()]
    public static SmallRecord ToSlot(SlotReader arg) {
        SmallRecord _ = arg.Slots;
        return _;
    }
    
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public SmallRecord this[int index] {
        get
        {
            uint temp0 = SmallRecord.DefaultSize();
            // Matches SlotArray's stride, so index 1 is DefaultSize() bytes after Slots and both
            // views address the same entries.
            uint temp1 = (uint)((int) temp0 * index);
            BufferPointer temp2 = BufferPointer.Add(ref this.Slots.Buffer, (int)temp1);
            SmallRecord temp3 = new SmallRecord(temp2);
            SmallRecord tmp0 = (SmallRecord)ByteSearch.PassThrough(temp3);
            return tmp0;
        }
    }
}
}

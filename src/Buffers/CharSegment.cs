/*
 * Pairs an array of Entry2 objects with a start offset, so a segment acts as a movable view into a
 * shared array. Advance makes new views over the same array without copying it. Equality compares
 * array identity and offset, in both boxed and by-ref forms, and a null box stands for a segment
 * with no array.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using App.Bytes;

namespace Buffers {
internal struct CharSegment
{
    /// <summary>
    /// This array is shared, not copied: every segment produced by Advance or by the first
    /// constructor refers to the same array object.
    /// </summary>
    public Entry2[] Items;
    
    public int Offset;
    
    public CharSegment(Entry2[] arg1, int arg2) {
        Items = arg1;
        Offset = arg2;
    }
    
    /// <summary>
    /// Allocates arg slots and fills each with its own new Entry2, so arg 3 gives three distinct
    /// instances at offset 0. If anything in the try block throws, such as an arg above
    /// int.MaxValue that becomes a negative length, Items is left null instead.
    /// </summary>
    public CharSegment(uint arg) {
        try {
            Entry2[] temp0 = new Entry2[(int)arg];
            this.Items = temp0;
            for (uint temp1 = (uint)0; temp1 < arg; temp1++) {
                Entry2 temp3 = new Entry2();
                this.Items[(int)temp1] = temp3;
            }
        }
        catch (System.Exception) {
            this.Items = null;
        }
        this.Offset = 0;
    }
    
    [SpecialName()]
    public static CharSegment FromValue(System.ValueType arg) {
        CharSegment _;
        // A null box maps to the default segment, with Items null and Offset 0. Any other box is
        // unboxed and its two fields are copied into a new value.
        if (object.ReferenceEquals((object) arg, (object) null)) {
            _ = default(CharSegment);
        }
        else {
            CharSegment temp0 = new CharSegment(((CharSegment) ((object) arg)).Items, ((CharSegment) ((object) arg)).Offset);
            _ = temp0;
        }
        return _;
    }
    
    [SpecialName()]
    [return: System.Runtime.InteropServices.MarshalAs(UnmanagedType.U1)]
    public static bool IsEqual(System.ValueType arg1, System.ValueType arg2) {
        bool _;
        // A null box counts as a segment with no array, so null equals any segment whose Items is
        // null, whatever that segment's Offset is.
        if (object.ReferenceEquals((object) arg1, (object) null) && object.ReferenceEquals((object) arg2, (object) null)) {
            _ = true;
        }
        else if (object.ReferenceEquals((object) arg2, (object) null)) {
            _ = object.ReferenceEquals((object) ((CharSegment) ((object) arg1)).Items, (object) null);
        }
        else if (object.ReferenceEquals((object) arg1, (object) null)) {
            _ = object.ReferenceEquals((object) ((CharSegment) ((object) arg2)).Items, (object) null);
        }
        else {
            int temp0;
            // Both sides must hold the same array object and the same Offset. Element contents are
            // never compared.
            if (object.ReferenceEquals((object) ((CharSegment) ((object) arg1)).Items, (object) ((CharSegment) ((object) arg2)).Items) && ((CharSegment) ((object) arg1)).Offset == ((CharSegment) ((object) arg2)).Offset) {
                temp0 = 1;
            }
            else {
                temp0 = 0;
            }
            _ = temp0 != 0;
        }
        return _;
    }
    
    [SpecialName()]
    [return: System.Runtime.InteropServices.MarshalAs(UnmanagedType.U1)]
    public static bool IsEqualRef(ref CharSegment arg1, ref CharSegment arg2) {
        int temp0;
        if (object.ReferenceEquals((object) arg1.Items, (object) arg2.Items) && arg1.Offset == arg2.Offset) {
            temp0 = 1;
        }
        else {
            temp0 = 0;
        }
        bool _ = temp0 != 0;
        return _;
    }
    
    [SpecialName()]
    [return: System.Runtime.InteropServices.MarshalAs(UnmanagedType.U1)]
    public static bool IsNotEqual(System.ValueType left, System.ValueType right) {
        int temp0;
        if (!CharSegment.IsEqual(left, right)) {
            temp0 = 1;
        }
        else {
            temp0 = 0;
        }
        bool _ = temp0 != 0;
        return _;
    }
    
    [SpecialName()]
    [return: System.Runtime.InteropServices.MarshalAs(UnmanagedType.U1)]
    public static bool IsNotEqualRef(ref CharSegment left, ref CharSegment right) {
        int temp0;
        if (!CharSegment.IsEqualRef(ref left, ref right)) {
            temp0 = 1;
        }
        else {
            temp0 = 0;
        }
        bool _ = temp0 != 0;
        return _;
    }
    
    [SpecialName()]
    public static CharSegment Advance(ref CharSegment arg, int offset) {
        // Nothing checks bounds here, so the new Offset can run past the array and only fails when
        // indexed. For example, Offset 2 advanced by 3 gives Offset 5, and index 1 then reads
        // Items[6].
        CharSegment temp0 = new CharSegment(arg.Items, arg.Offset + offset);
        CharSegment _ = temp0;
        return _;
    }
    
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public Entry2 this[int index] {
        get
        {
            Entry2 _ = this.Items[this.Offset + index];
            return _;
        }
        set
        {
            // The setter does not replace the array slot. It calls Link on the Entry2 already
            // stored there, so the slot keeps the same object.
            this.Items[this.Offset + index].Link(value);
        }
    }
}
}

/*
 * Pairs an array of Node objects with a start offset, so several segments can view one shared
 * array from different starting points. The size constructor allocates and fills a fresh array,
 * and Advance shifts the offset without copying. Equality checks array identity plus offset in
 * boxed and by-ref forms, and indexing adds Offset to every index.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using App.Bytes;

namespace Buffers {
internal struct ObjectSegment5
{
    /// <summary>
    /// This array is shared, not copied: segments made from it or advanced from it all reach the
    /// same Node instances.
    /// </summary>
    public Node[] Items;
    
    public int Offset;
    
    public ObjectSegment5(Node[] arg1, int arg2) {
        Items = arg1;
        Offset = arg2;
    }
    
    /// <summary>
    /// Allocates arg slots and fills each with its own new Node, so arg 2 yields two separate
    /// instances starting at offset 0. If the try block throws, for example because an arg above
    /// int.MaxValue casts to a negative length, Items becomes null and Offset still ends at 0.
    /// </summary>
    public ObjectSegment5(uint arg) {
        try {
            Node[] temp0 = new Node[(int)arg];
            this.Items = temp0;
            for (uint temp1 = (uint)0; temp1 < arg; temp1++) {
                Node temp3 = new Node();
                this.Items[(int)temp1] = temp3;
            }
        }
        catch (System.Exception) {
            this.Items = null;
        }
        this.Offset = 0;
    }
    
    [SpecialName()]
    public static ObjectSegment5 FromValue(System.ValueType arg) {
        ObjectSegment5 _;
        // A null box gives the default segment, with no array and offset 0. Any other box is
        // unboxed and rebuilt field by field.
        if (object.ReferenceEquals((object) arg, (object) null)) {
            _ = default(ObjectSegment5);
        }
        else {
            ObjectSegment5 temp0 = new ObjectSegment5(((ObjectSegment5) ((object) arg)).Items, ((ObjectSegment5) ((object) arg)).Offset);
            _ = temp0;
        }
        return _;
    }
    
    [SpecialName()]
    [return: System.Runtime.InteropServices.MarshalAs(UnmanagedType.U1)]
    public static bool IsEqual(System.ValueType arg1, System.ValueType arg2) {
        bool _;
        // Treats a null box as a segment with no array. So null equals a segment whose Items is
        // null even if its Offset is nonzero.
        if (object.ReferenceEquals((object) arg1, (object) null) && object.ReferenceEquals((object) arg2, (object) null)) {
            _ = true;
        }
        else if (object.ReferenceEquals((object) arg2, (object) null)) {
            _ = object.ReferenceEquals((object) ((ObjectSegment5) ((object) arg1)).Items, (object) null);
        }
        else if (object.ReferenceEquals((object) arg1, (object) null)) {
            _ = object.ReferenceEquals((object) ((ObjectSegment5) ((object) arg2)).Items, (object) null);
        }
        else {
            int temp0;
            // Equal only when both refer to the same array object at the same Offset. The Node
            // contents are not inspected.
            if (object.ReferenceEquals((object) ((ObjectSegment5) ((object) arg1)).Items, (object) ((ObjectSegment5) ((object) arg2)).Items) && ((ObjectSegment5) ((object) arg1)).Offset == ((ObjectSegment5) ((object) arg2)).Offset) {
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
    public static bool IsEqualRef(ref ObjectSegment5 arg1, ref ObjectSegment5 arg2) {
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
        if (!ObjectSegment5.IsEqual(left, right)) {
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
    public static bool IsNotEqualRef(ref ObjectSegment5 left, ref ObjectSegment5 right) {
        int temp0;
        if (!ObjectSegment5.IsEqualRef(ref left, ref right)) {
            temp0 = 1;
        }
        else {
            temp0 = 0;
        }
        bool _ = temp0 != 0;
        return _;
    }
    
    [SpecialName()]
    public static ObjectSegment5 Advance(ref ObjectSegment5 arg, int offset) {
        // Offset is not range-checked. Starting at 4 and advancing by -4 gives 0, while advancing
        // past the end only fails once an element is read.
        ObjectSegment5 temp0 = new ObjectSegment5(arg.Items, arg.Offset + offset);
        ObjectSegment5 _ = temp0;
        return _;
    }
    
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public Node this[int index] {
        get
        {
            Node _ = this.Items[this.Offset + index];
            return _;
        }
        set
        {
            // Keeps the existing Node in the slot and calls its Link with value. The array entry
            // itself is never reassigned.
            this.Items[this.Offset + index].Link(value);
        }
    }
}
}

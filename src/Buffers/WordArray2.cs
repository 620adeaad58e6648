using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using App.Bytes;

namespace Buffers {
/// <summary>
/// Treats one WordCell as the first of a sequence of 32-byte cells packed in a buffer, with
/// conversions to and from WordCell and BufferPointer. Reading index i wraps the address i × 32
/// bytes past the first cell's Data. Writing copies 32 bytes from the given cell into that
/// position. Equality compares positions, not contents.
/// </summary>
internal struct WordArray2
{
    /// <summary>
    /// This is null in a default value. IsEqual then compares the other side against the pointer
    /// that BufferPointer.FromValue yields for null.
    /// </summary>
    private WordCell cell;
    
    public WordArray2(BufferPointer value) {
        cell = new WordCell(value);
    }
    
    public WordArray2(WordCell value) {
        cell = value;
    }
    
    [SpecialName()]
    public static WordArray2 FromCell(WordCell value) {
        WordArray2 temp0 = new WordArray2(value);
        WordArray2 _ = temp0;
        return _;
    }
    
    [SpecialName()]
    public static WordArray2 FromBuffer(BufferPointer value) {
        WordArray2 temp1 = new WordArray2(value);
        WordArray2 _ = temp1;
        return _;
    }
    
    [SpecialName()]
    public static BufferPointer ToBuffer(WordArray2 arg) {
        BufferPointer temp2 = WordCell.ToBuffer(arg.cell);
        return temp2;
    }
    
    [SpecialName()]
    public WordCell GetCell() {
        WordCell _ = this.cell;
        return _;
    }
    
    [SpecialName()]
    public WordCell Cell() {
        WordCell _ = this.cell;
        return _;
    }
    
    [SpecialName()]
    [return: System.Runtime.InteropServices.MarshalAs(UnmanagedType.U1)]
    public static bool IsEqual(WordArray2 arg1, WordArray2 arg2) {
        bool _;
        // Both null means equal. With one null, the non-null side's pointer is checked against the
        // null-derived pointer.
        if (arg1.cell == null && arg2.cell == null) {
            _ = true;
        }
        else if (arg1.cell == null) {
            BufferPointer temp0 = WordArray2.ToBuffer(arg2);
            BufferPointer temp1 = BufferPointer.FromValue((System.ValueType) null);
            _ = BufferPointer.AreEqual(ref temp1, ref temp0);
        }
        else if (arg2.cell == null) {
            BufferPointer temp2 = BufferPointer.FromValue((System.ValueType) null);
            BufferPointer temp3 = WordArray2.ToBuffer(arg1);
            _ = BufferPointer.AreEqual(ref temp3, ref temp2);
        }
        else {
            BufferPointer temp4 = WordArray2.ToBuffer(arg2);
            BufferPointer temp5 = WordArray2.ToBuffer(arg1);
            _ = BufferPointer.AreEqual(ref temp5, ref temp4);
        }
        return _;
    }
    
    [SpecialName()]
    [return: System.Runtime.InteropServices.MarshalAs(UnmanagedType.U1)]
    public static bool IsNotEqual(WordArray2 left, WordArray2 right) {
        int temp0;
        if (!WordArray2.IsEqual(left, right)) {
            temp0 = 1;
        }
        else {
            temp0 = 0;
        }
        bool _ = temp0 != 0;
        return _;
    }
    
    [SpecialName()]
    public static WordCell ToCell(WordArray2 arg) {
        WordCell _ = arg.cell;
        return _;
    }
    
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public WordCell this[int index] {
        get
        {
            uint temp0 = WordCell.WordSize();
            // Uses a stride of WordCell.WordSize(), 32, so index 3 starts 96 bytes into the
            // buffer. The multiplication is done in int before the casts.
            uint temp1 = (uint)((int) temp0 * index);
            BufferPointer temp2 = BufferPointer.Add(ref this.cell.Data, (int)temp1);
            WordCell temp3 = new WordCell(temp2);
            WordCell tmp0 = (WordCell)ByteSearch.PassThrough(temp3);
            return tmp0;
        }
        set
        {
            uint temp0 = WordCell.WordSize();
            uint temp4 = (uint)((int) temp0 * index);
            BufferPointer temp5 = BufferPointer.Add(ref this.cell.Data, (int)temp4);
            BytePointer temp6 = BufferPointer.ToBytePointer(ref ((WordCell) value).Data);
            // Copies the full 32 bytes, covering flag, kind, header and body, from value's Data
            // into the slot. value itself is not retained.
            BufferPointer.CopyFromBytes(ref temp6, ref temp5, (int)WordCell.WordSize());
        }
    }
}
}

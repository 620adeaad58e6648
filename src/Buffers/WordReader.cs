/*
 * Gives read-only indexed access to contiguous 32-byte WordCell entries, keeping the first in the
 * public Cells field. It can be built from a raw BytePointer, a BufferPointer, a WordCell or a
 * WordArray2, and ToRaw converts back through WordCell.ToRaw. Equality compares the first cells'
 * buffer positions.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using App.Bytes;

namespace Buffers {
internal struct WordReader
{
    public WordCell Cells;
    
    public WordReader(BytePointer arg) {
        // The raw pointer becomes a BufferPointer first and is then wrapped as the first cell.
        BufferPointer temp0 = BufferPointer.FromBytePointer(ref arg);
        Cells = new WordCell(temp0);
    }
    
    public WordReader(BufferPointer value) {
        Cells = new WordCell(value);
    }
    
    public WordReader(WordCell value) {
        Cells = value;
    }
    
    [SpecialName()]
    public static WordReader FromArray(WordArray2 arg) {
        WordReader temp0 = new WordReader(arg.Cell());
        WordReader _ = temp0;
        return _;
    }
    
    [SpecialName()]
    public static WordReader FromCell(WordCell value) {
        WordReader temp1 = new WordReader(value);
        WordReader _ = temp1;
        return _;
    }
    
    [SpecialName()]
    public static WordReader FromRaw(BytePointer value) {
        BufferPointer temp2 = BufferPointer.FromBytePointer(ref value);
        WordReader temp3 = new WordReader(temp2);
        WordReader tmp0 = temp3;
        return tmp0;
    }

    [SpecialName()]
    public static WordReader FromBuffer(BufferPointer value) {
        // Goes through WordArray2, so the reader holds the same WordCell that view created around
        // value.
        WordArray2 temp4 = new WordArray2(value);
        WordReader temp5 = WordReader.FromArray(temp4);
        return temp5;
    }
    
    [SpecialName()]
    public static BytePointer ToRaw(WordReader arg) {
        BytePointer temp6 = WordCell.ToRaw(arg.Cells);
        return temp6;
    }
    
    [SpecialName()]
    public WordCell GetCell() {
        WordCell _ = this.Cells;
        return _;
    }
    
    [SpecialName()]
    [return: System.Runtime.InteropServices.MarshalAs(UnmanagedType.U1)]
    public static bool IsEqual(WordReader arg1, WordReader arg2) {
        // Cells is not null-checked here. Two readers are equal when their first cells sit at the
        // same buffer position.
        BufferPointer temp0 = WordCell.ToBuffer(arg2.Cells);
        BufferPointer temp1 = WordCell.ToBuffer(arg1.Cells);
        bool _ = BufferPointer.AreEqual(ref temp1, ref temp0);
        return _;
    }
    
    [SpecialName()]
    [return: System.Runtime.InteropServices.MarshalAs(UnmanagedType.U1)]
    public static bool IsNotEqual(WordReader left, WordReader right) {
        int temp0;
        if (!WordReader.IsEqual(left, right)) {
            temp0 = 1;
        }
        else {
            temp0 = 0;
        }
        bool _ = temp0 != 0;
        return _;
    }
    
    [SpecialName()]
    public static WordCell ToCell(WordReader arg) {
        WordCell _ = arg.Cells;
        return _;
    }
    
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public WordCell this[int index] {
        get
        {
            uint temp0 = WordCell.WordSize();
            // Index 2 reads the cell 64 bytes after Cells. There is no setter, so edits go through
            // the returned cell's Flag and Kind setters or its Header and Body positions.
            uint temp1 = (uint)((int) temp0 * index);
            BufferPointer temp2 = BufferPointer.Add(ref this.Cells.Data, (int)temp1);
            WordCell temp3 = new WordCell(temp2);
            WordCell tmp0 = (WordCell)ByteSearch.PassThrough(temp3);
            return tmp0;
        }
    }
}
}

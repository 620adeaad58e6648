/*
 * Wraps one BufferRecord as the first of a run of fixed-size records laid back to back in a
 * buffer, and converts between that record, its BufferPointer and this array view. The indexer
 * steps through the run in multiples of BufferRecord.DefaultSize(). Reading wraps the computed
 * address, and writing copies DefaultSize() bytes into place. Equality compares buffer positions,
 * not record contents.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using App.Bytes;

namespace Buffers {
internal struct ChunkArray
{
    /// <summary>
    /// This is null in a default-constructed value. IsEqual has its own branches for that case.
    /// </summary>
    private BufferRecord chunk;
    
    public ChunkArray(BufferPointer value) {
        chunk = new BufferRecord(value);
    }
    
    public ChunkArray(BufferRecord value) {
        chunk = value;
    }
    
    [SpecialName()]
    public static ChunkArray FromChunk(BufferRecord value) {
        ChunkArray temp0 = new ChunkArray(value);
        ChunkArray _ = temp0;
        return _;
    }
    
    [SpecialName()]
    public static ChunkArray FromBuffer(BufferPointer value) {
        ChunkArray temp1 = new ChunkArray(value);
        ChunkArray _ = temp1;
        return _;
    }
    
    [SpecialName()]
    public static BufferPointer ToBuffer(ChunkArray arg) {
        BufferPointer temp2 = BufferRecord.ToBufferPointer(arg.chunk);
        return temp2;
    }
    
    [SpecialName()]
    public BufferRecord GetChunk() {
        BufferRecord _ = this.chunk;
        return _;
    }
    
    [SpecialName()]
    public BufferRecord Chunk() {
        BufferRecord _ = this.chunk;
        return _;
    }
    
    [SpecialName()]
    [return: System.Runtime.InteropServices.MarshalAs(UnmanagedType.U1)]
    public static bool IsEqual(ChunkArray arg1, ChunkArray arg2) {
        bool _;
        // Two null chunks are equal outright. If only one is null, the other's pointer is compared
        // with what BufferPointer.FromValue gives for null, so a chunk at that pointer equals an
        // empty array.
        if (arg1.chunk == null && arg2.chunk == null) {
            _ = true;
        }
        else if (arg1.chunk == null) {
            BufferPointer temp0 = ChunkArray.ToBuffer(arg2);
            BufferPointer temp1 = BufferPointer.FromValue((System.ValueType) null);
            _ = BufferPointer.AreEqual(ref temp1, ref temp0);
        }
        else if (arg2.chunk == null) {
            BufferPointer temp2 = BufferPointer.FromValue((System.ValueType) null);
            BufferPointer temp3 = ChunkArray.ToBuffer(arg1);
            _ = BufferPointer.AreEqual(ref temp3, ref temp2);
        }
        else {
            BufferPointer temp4 = ChunkArray.ToBuffer(arg2);
            BufferPointer temp5 = ChunkArray.ToBuffer(arg1);
            _ = BufferPointer.AreEqual(ref temp5, ref temp4);
        }
        return _;
    }
    
    [SpecialName()]
    [return: System.Runtime.InteropServices.MarshalAs(UnmanagedType.U1)]
    public static bool IsNotEqual(ChunkArray left, ChunkArray right) {
        int temp0;
        if (!ChunkArray.IsEqual(left, right)) {
            temp0 = 1;
        }
        else {
            temp0 = 0;
        }
        bool _ = temp0 != 0;
        return _;
    }
    
    [SpecialName()]
    public static BufferRecord ToChunk(ChunkArray arg) {
        BufferRecord _ = arg.chunk;
        return _;
    }
    
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public BufferRecord this[int index] {
        get
        {
            uint temp0 = BufferRecord.DefaultSize();
            // The byte offset is DefaultSize() times index, computed in int, so the uint casts
            // round-trip. Index 3 lands 3 × DefaultSize() bytes past the chunk's start, and a
            // negative index moves before it.
            uint temp1 = (uint)((int) temp0 * index);
            BufferPointer temp2 = BufferPointer.Add(ref this.chunk.Buffer, (int)temp1);
            BufferRecord temp3 = new BufferRecord(temp2);
            BufferRecord tmp0 = (BufferRecord)ByteSearch.PassThrough(temp3);
            return tmp0;
        }
        set
        {
            uint temp0 = BufferRecord.DefaultSize();
            uint temp4 = (uint)((int) temp0 * index);
            BufferPointer temp5 = BufferPointer.Add(ref this.chunk.Buffer, (int)temp4);
            // Copies exactly DefaultSize() bytes from value's buffer into the computed slot. Only
            // the bytes are kept, not value itself, and the chunk's buffer needs room for index +
            // 1 records.
            BytePointer temp6 = BufferPointer.ToBytePointer(ref ((BufferRecord) value).Buffer);
            BufferPointer.CopyFromBytes(ref temp6, ref temp5, (int)BufferRecord.DefaultSize());
        }
    }
}
}

/*
 * Gives read-only access to the same back-to-back record layout that ChunkArray writes, keeping
 * the first BufferRecord in the public Chunks field. It can be built from a raw BytePointer, a
 * BufferPointer, a BufferRecord or a ChunkArray, and it converts back to a BytePointer. The
 * indexer has only a getter. Equality compares buffer positions through
 * BufferRecord.ToBufferPointer.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using App.Bytes;

namespace Buffers {
internal struct ChunkReader
{
    public BufferRecord Chunks;
    
    public ChunkReader(BytePointer arg) {
        // A raw byte pointer is first turned into a BufferPointer and then wrapped as the first
        // record.
        BufferPointer temp0 = BufferPointer.FromBytePointer(ref arg);
        Chunks = new BufferRecord(temp0);
    }
    
    public ChunkReader(BufferPointer value) {
        Chunks = new BufferRecord(value);
    }
    
    public ChunkReader(BufferRecord value) {
        Chunks = value;
    }
    
    [SpecialName()]
    public static ChunkReader FromArray(ChunkArray arg) {
        ChunkReader temp0 = new ChunkReader(arg.Chunk());
        ChunkReader _ = temp0;
        return _;
    }
    
    [SpecialName()]
    public static ChunkReader FromChunk(BufferRecord value) {
        ChunkReader temp1 = new ChunkReader(value);
        ChunkReader _ = temp1;
        return _;
    }
    
    [SpecialName()]
    public static ChunkReader FromRaw(BytePointer value) {
        BufferPointer temp2 = BufferPointer.FromBytePointer(ref value);
        ChunkReader temp3 = new ChunkReader(temp2);
        ChunkReader tmp0 = temp3;
        return tmp0;
    }

    [SpecialName()]
    public static ChunkReader FromBuffer(BufferPointer value) {
        // Goes through ChunkArray, so the reader starts from the very BufferRecord that the array
        // view built around value.
        ChunkArray temp4 = new ChunkArray(value);
        ChunkReader temp5 = ChunkReader.FromArray(temp4);
        return temp5;
    }
    
    [SpecialName()]
    public static BytePointer ToRaw(ChunkReader arg) {
        // Unwraps the record to a BufferPointer and then to a BytePointer, the reverse of FromRaw.
        BufferPointer temp6Buffer = BufferRecord.ToBufferPointer(arg.Chunks);
        BytePointer temp6 = BufferPointer.ToBytePointer(ref temp6Buffer);
        return temp6;
    }
    
    [SpecialName()]
    public BufferRecord GetChunk() {
        BufferRecord _ = this.Chunks;
        return _;
    }
    
    [SpecialName()]
    [return: System.Runtime.InteropServices.MarshalAs(UnmanagedType.U1)]
    public static bool IsEqual(ChunkReader arg1, ChunkReader arg2) {
        // Unlike ChunkArray.IsEqual, there are no null branches here. Chunks is passed straight to
        // BufferRecord.ToBufferPointer.
        BufferPointer temp0 = BufferRecord.ToBufferPointer(arg2.Chunks);
        BufferPointer temp1 = BufferRecord.ToBufferPointer(arg1.Chunks);
        bool _ = BufferPointer.AreEqual(ref temp1, ref temp0);
        return _;
    }
    
    [SpecialName()]
    [return: System.Runtime.InteropServices.MarshalAs(UnmanagedType.U1)]
    public static bool IsNotEqual(ChunkReader left, ChunkReader right) {
        int temp0;
        if (!ChunkReader.IsEqual(left, right)) {
            temp0 = 1;
        }
        else {
            temp0 = 0;
        }
        bool _ = temp0 != 0;
        return _;
    }
    
    [SpecialName()]
    public static BufferRecord ToChunk(ChunkReader arg) {
        BufferRecord _ = arg.Chunks;
        return _;
    }
    
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public BufferRecord this[int index] {
        get
        {
            uint temp0 = BufferRecord.DefaultSize();
            // Uses the same stride as ChunkArray. Index 2 starts 2 × BufferRecord.DefaultSize()
            // bytes after Chunks, so both types agree on where each record lives.
            uint temp1 = (uint)((int) temp0 * index);
            BufferPointer temp2 = BufferPointer.Add(ref this.Chunks.Buffer, (int)temp1);
            BufferRecord temp3 = new BufferRecord(temp2);
            BufferRecord tmp0 = (BufferRecord)ByteSearch.PassThrough(temp3);
            return tmp0;
        }
    }
}
}

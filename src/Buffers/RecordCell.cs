/*
 * Gives named, typed access to a 32-byte record held at a BufferPointer. The layout is a flag byte
 * at 0, a header region from 1, a uint Length at 20 and a ulong Identifier at 24, which ends
 * exactly at RecordSize(). Each property re-derives its address from Buffer on every access, so
 * reassigning Buffer moves all fields at once. RecordArray4 and RecordReader step through buffers
 * by RecordSize() to reach neighbouring records.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using App.Bytes;

namespace Buffers {
internal class RecordCell
{
    public BufferPointer Buffer;
    
    public byte Flag {
        get
        {
            BufferPointer pointer = BufferPointer.Add(ref Buffer, 0);
            byte _ = BufferPointer.ToReader(ref pointer).ReadByte();
            return _;
        }
        set
        {
            BufferPointer pointer = BufferPointer.Add(ref Buffer, 0);
            BufferPointer.ToReader(ref pointer).WriteByte(value);
        }
    }
    
    public BufferPointer Header {
        get
        {
            // Header is a position, not a value. The caller reads the bytes from offset 1 up to
            // 20, 19 in all.
            BufferPointer pointer = BufferPointer.Add(ref Buffer, 1);
            return pointer;
        }
    }
    
    public uint Length {
        get
        {
            // Offset 20 leaves four bytes for the uint before Identifier begins at 24.
            BufferPointer pointer = BufferPointer.Add(ref Buffer, 20);
            UIntPointer temp0 = UIntPointer.FromBufferPointer(ref pointer);
            uint _ = UIntPointer.ToUIntReader(ref temp0).ReadUInt();
            return _;
        }
        set
        {
            BufferPointer pointer = BufferPointer.Add(ref Buffer, 20);
            UIntPointer temp0 = UIntPointer.FromBufferPointer(ref pointer);
            UIntPointer.ToUIntReader(ref temp0).WriteUInt(value);
        }
    }
    
    public ulong Identifier {
        get
        {
            BufferPointer pointer = BufferPointer.Add(ref Buffer, 24);
            BufferCursor temp0 = BufferCursor.FromPointer(ref pointer);
            ulong _ = BufferCursor.ToReader(ref temp0).ReadValue();
            return _;
        }
        set
        {
            BufferPointer pointer = BufferPointer.Add(ref Buffer, 24);
            BufferCursor temp0 = BufferCursor.FromPointer(ref pointer);
            BufferCursor.ToReader(ref temp0).WriteValue(value);
        }
    }
    
    public RecordCell(RecordCell arg) {
        // Takes arg's Buffer value, so the new cell addresses the same position without copying
        // any bytes. Use CopyFrom to copy the contents.
        ref BufferPointer tmp1 = ref this.Buffer;
        tmp1 = (BufferPointer)(arg.Buffer);
    }
    
    public RecordCell(BufferPointer arg) {
        Buffer = arg;
    }
    
    /// <summary>
    /// Allocates its own zeroed buffer of RecordSize() bytes.
    /// </summary>
    public RecordCell() {
        byte[] arg1 = new byte[(int)RecordSize()];
        BufferPointer pointer = new BufferPointer((MemoryStore) new ByteArrayMemory(arg1), 0);
        Buffer = pointer;
    }
    
    [SpecialName()]
    public static RecordCell Passthrough(RecordCell arg) {
        RecordCell _ = arg;
        return _;
    }
    
    [SpecialName()]
    public static BytePointer ToRaw(RecordCell arg) {
        BytePointer temp0 = BufferPointer.ToBytePointer(ref arg.Buffer);
        return temp0;
    }
    
    [SpecialName()]
    public static BufferPointer ToBuffer(RecordCell arg) {
        BufferPointer _ = arg.Buffer;
        return _;
    }
    
    [SpecialName()]
    public RecordCell CopyFrom(RecordCell arg) {
        BytePointer temp1 = BufferPointer.ToBytePointer(ref arg.Buffer);
        // Overwrites RecordSize() bytes at this cell's position with arg's bytes, then returns
        // this so calls can be chained.
        BufferPointer.CopyFromBytes(ref temp1, ref this.Buffer, (int)RecordSize());
        RecordCell _ = this;
        return _;
    }
    
    public static uint RecordSize() {
        uint _ = (uint)32;
        return _;
    }
}
}

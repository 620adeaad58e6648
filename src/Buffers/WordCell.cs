/*
 * Gives named access to a 32-byte cell stored at a BufferPointer. The layout is a flag byte at 0,
 * a kind byte at 1, a header region from 2 and a body region from 24 to the end. Each property
 * recomputes its address from Data, so pointing Data elsewhere moves every field. CopyFrom moves
 * WordSize() bytes between cells.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using App.Bytes;

namespace Buffers {
internal class WordCell
{
    public BufferPointer Data;
    
    public byte Flag {
        get
        {
            BufferPointer pointer = BufferPointer.Add(ref Data, 0);
            byte _ = BufferPointer.ToReader(ref pointer).ReadByte();
            return _;
        }
        set
        {
            BufferPointer pointer = BufferPointer.Add(ref Data, 0);
            BufferPointer.ToReader(ref pointer).WriteByte(value);
        }
    }
    
    public byte Kind {
        get
        {
            BufferPointer pointer = BufferPointer.Add(ref Data, 1);
            byte _ = BufferPointer.ToReader(ref pointer).ReadByte();
            return _;
        }
        set
        {
            BufferPointer pointer = BufferPointer.Add(ref Data, 1);
            BufferPointer.ToReader(ref pointer).WriteByte(value);
        }
    }
    
    public BufferPointer Header {
        get
        {
            // Header spans bytes 2 to 23, 22 in all. Only its start is returned, and its end is
            // where Body begins.
            BufferPointer pointer = BufferPointer.Add(ref Data, 2);
            return pointer;
        }
    }
    
    public BufferPointer Body {
        get
        {
            // Body covers the last 8 bytes, 24 to 31, of the 32-byte cell.
            BufferPointer pointer = BufferPointer.Add(ref Data, 24);
            return pointer;
        }
    }
    
    public WordCell(WordCell arg) {
        // Shares arg's position instead of copying its bytes.
        ref BufferPointer tmp0 = ref this.Data;
        tmp0 = (BufferPointer)(arg.Data);
    }
    
    public WordCell(BufferPointer arg) {
        Data = arg;
    }
    
    public WordCell() {
        // Allocates a fresh zeroed 32-byte array and points Data at its offset 0.
        byte[] arg1 = new byte[(int)WordSize()];
        BufferPointer pointer = new BufferPointer((MemoryStore) new ByteArrayMemory(arg1), 0);
        Data = pointer;
    }
    
    [SpecialName()]
    public static WordCell Passthrough(WordCell arg) {
        WordCell _ = arg;
        return _;
    }
    
    [SpecialName()]
    public static BytePointer ToRaw(WordCell arg) {
        BytePointer temp0 = BufferPointer.ToBytePointer(ref arg.Data);
        return temp0;
    }
    
    [SpecialName()]
    public static BufferPointer ToBuffer(WordCell arg) {
        BufferPointer _ = arg.Data;
        return _;
    }
    
    [SpecialName()]
    public WordCell CopyFrom(WordCell arg) {
        BytePointer temp1 = BufferPointer.ToBytePointer(ref arg.Data);
        // Overwrites WordSize() bytes at this cell with arg's bytes and returns this for chaining.
        BufferPointer.CopyFromBytes(ref temp1, ref this.Data, (int)WordSize());
        WordCell _ = this;
        return _;
    }
    
    /// <summary>
    /// The cell size in bytes; every stride and copy length relies on it.
    /// </summary>
    public static uint WordSize() {
        uint _ = (uint)32;
        return _;
    }
}
}

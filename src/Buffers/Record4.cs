using System;
using App.Bytes;

namespace Buffers
{
    /// <summary>
    /// HFS+ catalog key with its length field: key length, parent id, name length and up to 255 UTF-16 units (518 bytes).
    /// </summary>
    internal class Record4
    {
        public BufferPointer Buffer;

        public Record4()
        {
            this.Buffer = new BufferPointer(new ByteArrayMemory(new byte[(int)Record4.RecordSize()]), 0);
        }

        public static Record4 Identity(Record4 value)
        {
            return value;
        }

        public static BufferPointer ToAddress(Record4 value)
        {
            return value.Buffer;
        }

        public static uint RecordSize()
        {
            return 518u;
        }
    }
}

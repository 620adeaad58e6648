namespace Buffers
{
    /// <summary>
    /// Read-only pointer to 32-bit little-endian words in a ByteSource. Offset is in bytes;
    /// element i sits at Offset + 4*i.
    /// </summary>
    internal struct BufferCursor2
    {
        public ByteSource Source;
        public int Offset;

        public BufferCursor2(ByteSource source, int offset)
        {
            this.Source = source;
            this.Offset = offset;
        }

        public uint this[int index]
        {
            get
            {
                uint num = this.Source.GetUInt32(this.Offset + index * 4);
                return num;
            }
        }

        /// <summary>
        /// The same position as a byte pointer; nothing is copied.
        /// </summary>
        public static BytePointer ToSpan(ref BufferCursor2 cursor)
        {
            BytePointer pointer = new BytePointer(cursor.Source, cursor.Offset);
            return pointer;
        }
    }
}

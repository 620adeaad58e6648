namespace Buffers
{
    /// <summary>
    /// Read-only pointer to 32-bit little-endian words in a NibbleSource. Offset is in bytes;
    /// element i sits at Offset + 4*i.
    /// </summary>
    internal struct BufferCursor2
    {
        public NibbleSource Source;
        public int Offset;

        public BufferCursor2(NibbleSource source, int offset)
        {
            this.Source = source;
            this.Offset = offset;
        }

        public uint this[int index]
        {
            get
            {
                uint num = this.Source.GetWord(this.Offset + index * 4);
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

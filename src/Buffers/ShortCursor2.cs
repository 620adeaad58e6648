namespace Buffers
{
    /// <summary>
    /// Read-only pointer to 16-bit little-endian values in a ByteSource. Offset is in bytes;
    /// element i sits at Offset + 2*i.
    /// </summary>
    internal struct ShortCursor2
    {
        public ByteSource Source;
        public int Offset;

        public ShortCursor2(ByteSource source, int offset)
        {
            this.Source = source;
            this.Offset = offset;
        }

        public static ShortCursor2 FromRaw(ref BytePointer pointer)
        {
            ShortCursor2 cursor = new ShortCursor2(pointer.Buffer, pointer.Offset);
            return cursor;
        }

        public ushort this[int index]
        {
            get
            {
                ushort num = this.Source.GetUInt16(this.Offset + index * 2);
                return num;
            }
        }
    }
}

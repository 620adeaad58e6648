namespace Buffers
{
    /// <summary>
    /// Read-only twin of BufferCursor: a byte position in a ByteSource.
    /// </summary>
    internal struct Cursor2
    {
        public ByteSource Page;
        public int Offset;

        public Cursor2(ByteSource page, int offset)
        {
            this.Page = page;
            this.Offset = offset;
        }
    }
}

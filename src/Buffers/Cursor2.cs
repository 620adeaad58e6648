namespace Buffers
{
    /// <summary>
    /// Read-only twin of BufferCursor: a byte position in a NibbleSource.
    /// </summary>
    internal struct Cursor2
    {
        public NibbleSource Page;
        public int Offset;

        public Cursor2(NibbleSource page, int offset)
        {
            this.Page = page;
            this.Offset = offset;
        }
    }
}

namespace Buffers
{
    /// <summary>
    /// Read-only twin of BufferCursor3: a byte position in a ByteSource plus the row stride.
    /// </summary>
    internal struct StridedView
    {
        public ByteSource Origin;
        public int Offset;
        public int Stride;

        public StridedView(ByteSource origin, int offset, int stride)
        {
            this.Origin = origin;
            this.Offset = offset;
            this.Stride = stride;
        }
    }
}

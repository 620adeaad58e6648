namespace Buffers
{
    /// <summary>
    /// One line of a split text: Label points at its first byte.
    /// </summary>
    internal struct ElementItem
    {
        public BufferPointer Label;
    }
}

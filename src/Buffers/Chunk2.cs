namespace Buffers
{
    /// <summary>
    /// Element of ChunkCursor2; it carries no data of its own.
    /// </summary>
    internal struct Chunk2
    {
    }
}

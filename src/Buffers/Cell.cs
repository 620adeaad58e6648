namespace Buffers
{
    /// <summary>
    /// Element of NodeCursor; it carries no data of its own.
    /// </summary>
    internal struct Cell
    {
    }
}
